/*
 * Resolves a block group's state after a move or on request: a move reparents the other blocks to
 * Components.Block and rotates, and each finished animation waits one frame, then runs a fixed
 * chain of quad checks. The chain runs in this order: slippy launcher, teleport, exit, then
 * ordinary or impassable. A slide or teleport starts another animation whose completion re-enters
 * the chain, so one Resolve can take several passes before OnResolved fires. StateWasChanged is
 * cleared by each Resolve call and set after every finished animation. Each completion handler
 * unsubscribes itself, so one animation leads to one continuation.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlockStateResolver : BaseBlockComponent, IStateResolver, IBlocksUpdateRequester {

    public event Action<IStateResolver> OnResolveStarted;

    public event Action<IStateResolver> OnResolved;

    public event Action<IBlocksUpdateRequester> OnSendRequest;

    /// <summary>
    /// True once any animation has finished during the current resolve.
    /// </summary>
    private bool stateWasChanged;

    public bool StateWasChanged {

        get {

            return stateWasChanged;
        }

        // Setting true also flags every block in the group as Changed; setting false leaves those
        // flags alone.
        private set {

            stateWasChanged = value;

            if (stateWasChanged) {

                foreach (var item in Components.Blocks) {

                    item.Changed = true;
                }
            }
        }
    }

    /// <summary>
    /// Index 0 is skipped; the rest keep their world positions and turn with Components.Block, and
    /// the handler is attached before Rotate so a completion raised during the call is still
    /// caught.
    /// </summary>
    private void MakeMove(Move move) {

        for (int i = 1; i < Components.Blocks.Count; i++) {

            Components.Blocks[i].transform.SetParent(Components.Block.transform, true);
        }

        Components.Rotator.OnComplete += Rotator_OnComplete;

        Components.Rotator.Rotate(move.Rotation);
    }

    private void Rotator_OnComplete(RotationCompleteEventArgs e) {

        // Detaches through the block in the event args so repeated moves don't stack handlers.
        e.Block.Components.Rotator.OnComplete -= Rotator_OnComplete;

        StateWasChanged = true;

        // The next pass runs one frame later through the coroutine, outside this callback.
        StartCoroutine(ResetState_Cor());
    }

    private void Translator_OnComplete(Block block) {

        block.Components.Translator.OnComplete -= Translator_OnComplete;

        StateWasChanged = true;

        StartCoroutine(ResetState_Cor());
    }

    /// <summary>
    /// The first call follows the fade-out: it places blocks at their destinations and starts a
    /// fade-in with the same data. The second call follows the fade-in: it restores connection
    /// visuals, splits off unreachable blocks and resolves again.
    /// </summary>
    private void FadersQueue_OnComplete(FadersQueue<Dictionary<Block, TeleportQuad>> sender) {

        sender.OnComplete -= FadersQueue_OnComplete;

        if (sender.Type == Fader.FadeType.In) {

            OnSendRequest?.Invoke(this);

            foreach (var item in Components.Blocks) {

                item.Components.ConnectionVisualizer.Restore();
            }

            // Blocks the graph can no longer reach from Components.Block are disconnected with
            // end-point visualization; an empty result skips the call.
            var unreachableBlocks = Graph.GetUnreachableBlocks(Components.Block, Components.Blocks);

            if (unreachableBlocks.Count > 0) {

                MainComponentsCache.Instance.ShapeManager.Disconnect(unreachableBlocks, ShapeManager.VisualizationType.EndPoint);
            }

            StateWasChanged = true;

            StartCoroutine(ResetState_Cor());

        } else {

            foreach (var item in Components.Blocks) {

                item.Changed = true;
                item.transform.position = sender.Data[item].Destination.SpecialPoint;
                sender.Data[item].Destination.Occupy(item);
                // Marking the destination as JustTeleported excludes it on the next pass, so the
                // blocks standing on it are not sent straight back.
                sender.Data[item].Destination.JustTeleported = true;
            }

            var queue = new FadersQueue<Dictionary<Block, TeleportQuad>>(Components.Blocks, sender.Data);

            queue.OnComplete += FadersQueue_OnComplete;

            queue.Fade(Fader.FadeType.In, Constants.TELEPORT_DURATION);
        }
    }

    /// <summary>
    /// Each stage either starts an animation, whose handler later restarts from SlippyQuad, or
    /// recurses into the next type. A type outside the chain does nothing and raises no event.
    /// </summary>
    private void NextState(Type quadType, Dictionary<Type, List<Quad>> quadsUnderBlocks) {

        if (quadType == typeof(SlippyQuad)) {

            if (!quadsUnderBlocks.ContainsKey(typeof(SlippyQuad))) {

                NextState(typeof(TeleportQuad), quadsUnderBlocks);

                return;
            }

            // Only launcher quads count, and the first in the list decides the slide.
            var quads = quadsUnderBlocks[typeof(SlippyQuad)].Cast<SlippyQuad>().Where(sq => sq.IsLauncher).ToList();

            if (quads.Count == 0) {

                NextState(typeof(TeleportQuad), quadsUnderBlocks);

                return;
            }

            // A zero offset means the group cannot slide here, so the teleport stage runs instead.
            var delta = Components.Navigator.GetOffsetAlongSlippyQuad(quads[0]);

            if (delta != Vector3.zero) {

                // For a slide, the followers attach to Blocks.Master, and moving the master by
                // delta carries the group.
                for (int i = 1; i < Components.Blocks.Count; i++) {

                    Components.Blocks[i].transform.SetParent(Components.Blocks.Master.transform, true);
                }

                Components.Translator.OnComplete += Translator_OnComplete;

                Components.Translator.Translate(Components.Blocks.Master.transform.position + delta);

            } else {

                NextState(typeof(TeleportQuad), quadsUnderBlocks);
            }

        } else if (quadType == typeof(TeleportQuad)) {

            if (!quadsUnderBlocks.ContainsKey(typeof(TeleportQuad))) {

                NextState(typeof(ExitQuad), quadsUnderBlocks);

                return;
            }

            var occupiedTeleports = quadsUnderBlocks[typeof(TeleportQuad)].Cast<TeleportQuad>().ToList();

            // A teleport is usable only if it was not just arrived on, has a destination, and that
            // destination is free.
            var avilableTeleports = occupiedTeleports.Where(tq => !tq.JustTeleported && tq.Destination != null && !tq.Destination.Occupied).ToList();

            // Used when no teleport fires: each block occupies the teleport quads that
            // MatchToBlocks pairs with it.
            Action SetOccupiedDestinations = () => {

                var occupiedDestinations = occupiedTeleports.MatchToBlocks(Components.Blocks);

                foreach (var item in occupiedDestinations) {

                    Block block = item.Key;

                    foreach (var dest in item.Value) {

                        dest.Occupy(block);
                    }
                }
            };

            if (avilableTeleports.Count == 0) {

                SetOccupiedDestinations();

                NextState(typeof(ExitQuad), quadsUnderBlocks);

                return;
            }

            var matchedAvailableTeleportBlockDictionary = avilableTeleports.MatchToBlocks(Components.Blocks);

            foreach (var item in matchedAvailableTeleportBlockDictionary) {

                // Drops teleports whose IsAllowed rejects the paired block.
                item.Value.RemoveAll(q => {

                    return !q.IsAllowed(item.Key);
                });
            }

            // The whole group teleports only if every block has an allowed teleport left. For
            // example, with 3 blocks of which 2 have one, 2 ≠ 3, so the group stays put and the
            // exit check runs.
            if (matchedAvailableTeleportBlockDictionary.Values.Count(v => v.Count > 0) == Components.Blocks.Count) {

                var dataDictionary = new Dictionary<Block, TeleportQuad>();

                for (int i = 0; i < Components.Blocks.Count; i++) {

                    Block block = Components.Blocks[i];

                    // Each block uses the first allowed teleport matched to it.
                    var teleport = matchedAvailableTeleportBlockDictionary[block][0];

                    block.Components.Fader.Color = teleport.Color;
                    // Saved here and restored after the fade-in in FadersQueue_OnComplete.
                    block.Components.ConnectionVisualizer.Save();

                    dataDictionary.Add(block, teleport);
                }

                var queue = new FadersQueue<Dictionary<Block, TeleportQuad>>(Components.Blocks, dataDictionary);

                queue.OnComplete += FadersQueue_OnComplete;

                queue.Fade(Fader.FadeType.Out, Constants.TELEPORT_DURATION);

            } else {

                SetOccupiedDestinations();

                NextState(typeof(ExitQuad), quadsUnderBlocks);
            }

        } else if (quadType == typeof(ExitQuad)) {

            // Resolution ends on both branches; when the master is not on the exit quad, the
            // ordinary stage raises OnResolved.
            if (Components.Blocks.Master.Index == Components.Navigator.ExitQuad.Index) {

                OnResolved?.Invoke(this);

            } else {

                NextState(typeof(OrdinaryQuad), quadsUnderBlocks);
            }

        } else if (quadType == typeof(OrdinaryQuad) || quadType == typeof(ImpassableQuad)) {

            OnResolved?.Invoke(this);
        }
    }

    /// <summary>
    /// A connected block resolves at once, without checks. Otherwise each pass fetches fresh quads
    /// under the blocks, so OnResolveStarted fires once per pass.
    /// </summary>
    private void ResetState() {

        if (!Components.Block.IsConnected) {

            OnSendRequest?.Invoke(this);

            OnResolveStarted?.Invoke(this);

            NextState(typeof(SlippyQuad), Components.Navigator.GetQuadsUnderBlocksByType());

        } else {

            OnResolved?.Invoke(this);
        }
    }

    private IEnumerator ResetState_Cor() {

        // Yielding 0 waits one frame.
        yield return 0;

        ResetState();
    }

    public void Resolve() {

        // If no animation starts, StateWasChanged stays false for listeners.
        StateWasChanged = false;

        ResetState();
    }

    public void Resolve(Move move) {

        StateWasChanged = false;

        // Resolution continues from Rotator_OnComplete once the rotation ends.
        MakeMove(move);
    }
}
