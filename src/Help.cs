/*
 * Shows one-time tips on a canvas-group panel. Setup builds the tip queue and calls Next. Next
 * hides the panel, takes the next tip, sets its text and subscribes to the player's connector,
 * then shows the panel again. The first OnConnected from that connector unsubscribes, records the
 * tip as shown and calls Next, which leaves the panel hidden once the queue is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Help : CanvasGroupBased
{
    public enum HelpType
    {
        BlockConnecting
    }

    #region Events

    public event Action OnEnable;

    #endregion

    #region Constants

    public const string BLOCK_CONNECTING = "Tap & hold a block to attach it to the Player";

    #endregion

    #region Components

    [SerializeField]
    private Text text;

    #endregion

    #region Data

    private Queue<HelpType> queue;

    #endregion

    #region Methods

    #region Callbacks

    private void Connector_OnConnected(Connector sender, IEnumerable<Block> blocks)
    {
        // Unsubscribing first means the handler runs only once per subscription.
        sender.OnConnected -= Connector_OnConnected;

        Settings.BlockConnectingHelpIsShown = true;

        Next();
    }

    #endregion

    #region Other

    private void Next()
    {
        Enable(false);
        if (queue.Count == 0)
        {
            return;
        }

        var item = queue.Dequeue();

        switch (item)
        {
            case HelpType.BlockConnecting:
                FindObjectOfType<Player>().Components.Connector.OnConnected += Connector_OnConnected;

                text.text = BLOCK_CONNECTING;
                break;
        }

        Enable(true);
    }

    public override void Enable(bool enabled)
    {
        base.Enable(enabled);
        // Raised after the base call on every Enable, for hiding as well as showing.
        OnEnable?.Invoke();
    }

    public void Setup()
    {
        queue = new Queue<HelpType>();

        // The tip is queued only if it has not been recorded as shown and the scene holds at least
        // two Block objects.
        if (!Settings.BlockConnectingHelpIsShown && FindObjectsOfType<Block>().Length > 1)
        {
            queue.Enqueue(HelpType.BlockConnecting);
        }

        Next();
    }

    #endregion

    #endregion
}
