/*
 * Plays a list of scripted tasks: NextState steps tempIndex on from taskIndex, wrapping when
 * looped, and runs that task. A task moves a block through its state resolver, or connects or
 * disconnects two blocks through ShapeManager. On completion, handlers unsubscribe, copy tempIndex
 * into taskIndex and raise OnNextState with whether state changed. If a task reports without
 * copying, taskIndex stays put and the next NextState retries the same task. Init must run first,
 * since connect tasks search the blocks it gathers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioBasedStateMachine : StateMachine {

    [SerializeField]
    private bool walkthrough;

    [SerializeField]
    private string help;

    public bool Walkthrough {

        get {

            return walkthrough;
        }
    }

    [SerializeField]
    private bool looped;

    [SerializeField]
    private List<Task> tasks;

    private List<Block> blocks;

    private int tempIndex;

    private float startDate;

    private float endDate;

    /// <summary>
    /// True if block lies about one unit from any member of master's group. For example, a distance
    /// of 1.005 passes and 1.02 fails with the 0.01 tolerance.
    /// </summary>
    private bool CanConnect(Block master, Block block) {

        for (int i = 0; i < master.Components.Blocks.Count; i++) {

            var distance = Vector3.Distance(block.transform.position, master.Components.Blocks[i].transform.position);

            if (Utils.Approximately(distance, 1f, 0.01f)) {

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A block with no shape, or in a shape led by another master, cannot be disconnected.
    /// </summary>
    private bool CanDisconnect(Block master, Block block) {

        var shape = MainComponentsCache.Instance.ShapeManager.FindShapeByBlock(block);

        if (shape == null) {

            return false;
        }

        return shape.Master == master;
    }

    private void ExecuteTask(Task task) {

        var block = task.Block;

        // A task whose block is already connected counts as done and reports no change, without
        // running.
        if (block != null && block.IsConnected) {

            taskIndex = tempIndex;

            DoNextState(false);

        } else {

            ExecuteTask_Internal(task);
        }
    }

    private void ExecuteTask_Internal(Task task) {

        // Timing starts only when the first task runs.
        if (tempIndex == 0) {

            startDate = Time.realtimeSinceStartup;
        }

        var block = task.Block;

        if (task.Type == Task.TaskType.Move) {

            var moves = block.Components.Navigator.GetMoves();

            // A Quad target is looked up by quad and a Point target by destination; if no move
            // matches, the step reports unchanged without advancing.
            Move move = task.Target == Task.TargetType.Quad ? moves.GetMoveByQuad(task.Quad) : moves.GetMoveByDestination(task.Point);

            if (move != null) {

                block.Components.StateResolver.OnResolved += StateResolver_OnResolved;

                block.Components.StateResolver.Resolve(move);

            } else {

                DoNextState(false);
            }
        }

        if (task.Type == Task.TaskType.Connect) {

            // The Position is turned into a block index and matched against the blocks gathered in
            // Init.
            var targetIndex = task.Position.GetIndex();

            var targetBlock = blocks.Find(b => b.Index == targetIndex);

            var available = false;

            if (targetBlock != null) {

                if (task.Connect) {

                    // The pair is already connected, so the task is done with no change.
                    if (targetBlock.Connected == block) {

                        taskIndex = tempIndex;

                        DoNextState(false);

                        return;
                    }

                    if (CanConnect(block, targetBlock)) {

                        available = true;

                        MainComponentsCache.Instance.ShapeManager.OnConnectionComplete += ShapeManager_OnConnectionComplete;

                        MainComponentsCache.Instance.ShapeManager.Connect(block, targetBlock, ShapeManager.VisualizationType.Full);
                    }

                } else {

                    if (CanDisconnect(block, targetBlock)) {

                        available = true;

                        MainComponentsCache.Instance.ShapeManager.OnDisconnectionComplete += ShapeManager_OnDisconnectionComplete;

                        MainComponentsCache.Instance.ShapeManager.Disconnect(targetBlock, ShapeManager.VisualizationType.Full);
                    }
                }
            }

            // Also reached when the target block is missing. Skippable tasks commit and run the
            // next task at once; others report unchanged and will be retried.
            if (!available) {

                if (task.CanSkip) {

                    SkipTask();

                } else {

                    DoNextState(false);
                }
            }
        }

        if (task.Type == Task.TaskType.Skip) {

            taskIndex = tempIndex;

            DoNextState(false);
        }
    }

    private void ShapeManager_OnDisconnectionComplete(ShapeManager sender) {

        LogDuration();

        MainComponentsCache.Instance.ShapeManager.OnDisconnectionComplete -= ShapeManager_OnDisconnectionComplete;

        taskIndex = tempIndex;

        DoNextState(true);
    }

    private void ShapeManager_OnConnectionComplete(ShapeManager sender) {

        LogDuration();

        MainComponentsCache.Instance.ShapeManager.OnConnectionComplete -= ShapeManager_OnConnectionComplete;

        taskIndex = tempIndex;

        DoNextState(true);
    }

    private void SkipTask() {

        taskIndex = tempIndex;

        NextState();
    }

    private void StateResolver_OnResolved(IStateResolver sender) {

        LogDuration();

        sender.OnResolved -= StateResolver_OnResolved;

        taskIndex = tempIndex;

        // The resolver's flag says whether any animation ran during this task.
        DoNextState(sender.StateWasChanged);
    }

    private void LogDuration() {

        // Logs only after the last task and only in walkthrough mode.
        if (tempIndex == tasks.Count - 1) {

            endDate = Time.realtimeSinceStartup;

            if (walkthrough) {

                Debug.Log("Scenario Complete: " + (endDate - startDate));
            }
        }
    }

    public override void NextState() {

        tempIndex = taskIndex;

        if (looped) {

            // With 3 tasks and taskIndex 2, tempIndex wraps to 0.
            tempIndex = tempIndex + 1 < tasks.Count ? tempIndex + 1 : 0;

            ExecuteTask(tasks[tempIndex]);

        } else {

            if (tempIndex < tasks.Count - 1) {

                tempIndex++;

                ExecuteTask(tasks[tempIndex]);

            } else {

                // After the last task in a non-looped list, only an unchanged step is reported.
                DoNextState(false);
            }
        }
    }

    /// <summary>
    /// Starts at -1 so the first NextState selects task 0.
    /// </summary>
    private int taskIndex = -1;

    public override void Init() {

        // All blocks in the scene are collected once, for the target lookup in connect tasks.
        blocks = FindObjectsOfType<Block>().ToList();

        DoInitialized();
    }
}
