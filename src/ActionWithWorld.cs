/*
 * Shows the one action button that matches a world's status, and turns a click on any of the four
 * buttons into an OnClick event carrying that button's fixed Status. Assign chooses the visible
 * button. Start wires the clicks, so no event is raised before Start has run.
 */
using System;
using UnityEngine;

public class ActionWithWorld : MonoBehaviour
{
    #region Events

    public event Action<Status> OnClick;

    #endregion

    #region Components

    [SerializeField]
    private BaseButton buy;
    [SerializeField]
    private BaseButton download;
    [SerializeField]
    private BaseButton update;
    [SerializeField]
    private BaseButton play;

    #endregion

    #region Methods

    public void Assign(Status status)
    {
        // Each button is enabled only when its status matches, so at most one is enabled; a status
        // matching none of the four disables them all.
        buy.Enable(status == Status.Buy);
        download.Enable(status == Status.Download);
        update.Enable(status == Status.Update);
        play.Enable(status == Status.Play);
    }

    #region Callbacks

    private void Start()
    {
        // The handlers ignore the current status and always report the status tied to their own
        // button.
        buy.OnClick += (BaseButton btn) =>
        {
            OnClick?.Invoke(Status.Buy);
        };
        download.OnClick += (BaseButton btn) =>
        {
            OnClick?.Invoke(Status.Download);
        };
        update.OnClick += (BaseButton btn) =>
        {
            OnClick?.Invoke(Status.Update);
        };
        play.OnClick += (BaseButton btn) =>
        {
            OnClick?.Invoke(Status.Play);
        };
    }

    #endregion

    #endregion
}
