/*
 * Tab bar. Start subscribes to every tab and selects tab 0. A click marks the clicked tab Active
 * and the others Normal, then raises OnTabClick with its index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tabs : MonoBehaviour
{
    #region Events

    public event Action<int> OnTabClick;

    #endregion

    #region Components

    [SerializeField]
    private List<BaseButton> tabs;

    private BaseButton active;

    #endregion

    #region Properties

    public int SelectedIndex
    {
        get;
        private set;
    }

    #endregion

    #region Methods

    public void Select(int index)
    {
        SelectedIndex = index;

        for (var i = 0; i < tabs.Count; i++)
        {
            tabs[i].State = BaseButton.ButtonState.Normal;
        }

        // index must lie within the list, or the list indexer throws.
        tabs[index].State = BaseButton.ButtonState.Active;
    }

    #region Callbacks

    private void Tab_OnClick(BaseButton sender)
    {
        var i = tabs.IndexOf(sender);
        // Selection happens before the event, so listeners read the new SelectedIndex.
        Select(i);

        OnTabClick?.Invoke(i);
    }

    private void Start()
    {
        for (var i = 0; i < tabs.Count; i++)
        {
            tabs[i].OnClick += Tab_OnClick;
        }

        Select(0);
    }

    #endregion

    #endregion
}
