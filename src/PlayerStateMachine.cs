using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's turn: shows the moves, waits for a tap on one of them and resolves it. Joining or
/// splitting a block keeps the turn. Outside the turn the selector stays locked.
/// </summary>
public class PlayerStateMachine : StateMachine {

    private Player player;

    private List<Move> moves;

    private bool resolving;

    private void ShowMoves() {

        moves = player.Components.Navigator.GetMoves();

        MainComponentsCache.Instance.MovesPool.Show(moves);

        MainComponentsCache.Instance.Selector.Locked = false;
    }

    private void Selector_OnQuadClick(Quad quad) {

        var move = moves.GetMoveByQuad(quad);

        if (move == null) {

            return;
        }

        MainComponentsCache.Instance.Selector.Locked = true;
        MainComponentsCache.Instance.MovesPool.Hide();

        resolving = true;

        player.Components.StateResolver.Resolve(move);
    }

    /// <summary>
    /// Only the player's own move ends the turn; the walkthrough also moves the player.
    /// </summary>
    private void StateResolver_OnResolved(IStateResolver sender) {

        if (resolving) {

            resolving = false;

            DoNextState(sender.StateWasChanged);
        }
    }

    private void Connector_OnChanged(Connector sender, IEnumerable<Block> blocks) {

        DoSendRequest();

        ShowMoves();
    }

    public override void Init() {

        player = FindObjectOfType<Player>();
        resolving = false;

        var selector = MainComponentsCache.Instance.Selector;

        selector.Locked = true;
        MainComponentsCache.Instance.MovesPool.Hide();
        selector.OnQuadClick -= Selector_OnQuadClick;
        selector.OnQuadClick += Selector_OnQuadClick;

        player.Components.StateResolver.OnResolved += StateResolver_OnResolved;
        player.Components.Connector.OnConnected += Connector_OnChanged;
        player.Components.Connector.OnDisconnected += Connector_OnChanged;

        DoInitialized();
    }

    public override void NextState() {

        ShowMoves();
    }
}
