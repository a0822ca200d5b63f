using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Gives the scene's state machines their turns in Index order, leaving out those with a negative
/// Index, and passes each turn's result on. A whole round without a change is an endless loop.
/// </summary>
public class GlobalStateMachine : StateMachine {

    public event Action<StateMachine> OnEndlessLoop;

    private List<StateMachine> machines;

    private int current;

    private int unchangedTurns;

    private void Machine_OnNextState(StateMachine sender, bool stateWasChanged) {

        unchangedTurns = stateWasChanged ? 0 : unchangedTurns + 1;

        if (unchangedTurns >= machines.Count) {

            OnEndlessLoop?.Invoke(this);

            return;
        }

        DoNextState(stateWasChanged);
    }

    /// <summary>
    /// Runs at every level load; the machines that outlive a level are subscribed only once.
    /// </summary>
    public override void Init() {

        var all = FindObjectsOfType<StateMachine>().Where(m => m != this).ToList();

        foreach (var machine in all) {

            machine.OnNextState -= Machine_OnNextState;
            machine.OnNextState += Machine_OnNextState;
        }

        foreach (var scenario in all.OfType<ScenarioBasedStateMachine>()) {

            scenario.Init();
        }

        machines = all.Where(m => m.Index >= 0).OrderBy(m => m.Index).ToList();

        current = -1;
        unchangedTurns = 0;

        DoInitialized();
    }

    public override void NextState() {

        current = current + 1 < machines.Count ? current + 1 : 0;

        machines[current].NextState();
    }
}
