/*
 * Builds the settings list and keeps Settings in step with it. Opening tab 3 destroys the old rows
 * and creates one SettingsItem per bundle, picking each row's entry from the stored setting. A row
 * click advances its entry and writes the matching setting back. A parameter change updates the
 * focus distance. Start subscribes to the tabs and calls Settings.Apply.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsManager : MonoBehaviour
{
    #region Components

    [SerializeField]
    private GameObject itemPrefab;

    [Header("UI")]
    [SerializeField]
    private Tabs tabs;
    [SerializeField]
    private RectTransform list;

    [Header("Data")]
    [SerializeField]
    private List<SettingsItemBundle> bundles;

    #endregion

    #region Methods

    private void Tabs_OnTabClick(int index)
    {
        if (index == 3)
        {
            foreach (Transform i in list)
            {
                Destroy(i.gameObject);
            }

            for (var i = 0; i < bundles.Count; i++)
            {
                var item = Instantiate(itemPrefab, list).GetComponent<SettingsItem>();
                item.OnClick += Item_OnClick;
                item.OnParamValueChanged += Item_OnParamValueChanged;
                // Bundle must be assigned before DataIndex, whose setter reads it. Bundles are
                // shared objects, so parameter values set on them outlast the rows.
                item.Bundle = bundles[i];

                switch (bundles[i].Type)
                {
                    case SettingsType.Mute:
                        // Entry 1 means muted, matching the DataIndex != 0 test in Item_OnClick.
                        item.DataIndex = Settings.Mute ? 1 : 0;
                        break;
                    case SettingsType.LockFramerate:
                        // Here entry 0 means locked, matching the DataIndex == 0 test in
                        // Item_OnClick.
                        item.DataIndex = Settings.LockFramerate ? 0 : 1;
                        break;
                    case SettingsType.Focus:
                        // The entry index equals the FocusType value. Every entry's parameter is
                        // set to the stored distance before DataIndex, so the row shows that
                        // distance.
                        var d = (int)Settings.FocusType;

                        for (var j = 0; j < item.Bundle.Data.Count; j++)
                        {
                            item.Bundle.Data[j].Param.CurrentValue = Settings.AutoFocusDistance;
                        }

                        item.DataIndex = d;
                        break;
                }
            }
        }
    }

    private void Item_OnParamValueChanged(SettingsItem sender, float value)
    {
        switch (sender.Bundle.Type)
        {
            case SettingsType.Focus:
                Settings.AutoFocusDistance = value;

                // Keeps all focus entries on one distance, so switching focus type shows the same
                // value.
                for (var i = 0; i < sender.Bundle.Data.Count; i++)
                {
                    sender.Bundle.Data[i].Param.CurrentValue = value;
                }
                break;
        }
    }
    private void Item_OnClick(SettingsItem sender)
    {
        // Cycles through the entries: with two entries the index goes 0, 1, 0.
        sender.DataIndex = sender.DataIndex + 1 < sender.Bundle.Data.Count ? sender.DataIndex + 1 : 0;

        switch (sender.Bundle.Type)
        {
            case SettingsType.Mute:
                Settings.Mute = sender.DataIndex != 0;
                break;
            case SettingsType.LockFramerate:
                Settings.LockFramerate = sender.DataIndex == 0;
                break;
            case SettingsType.Focus:
                Settings.FocusType = (CameraController.FocusType)sender.DataIndex;

                var data = sender.Bundle.Data[sender.DataIndex];
                if (data.hasParam)
                {
                    Settings.AutoFocusDistance = data.Param.CurrentValue;
                }
                break;
        }
    }

    #region Callbacks

    private void Start()
    {
        tabs.OnTabClick += Tabs_OnTabClick;
        Settings.Apply();
    }

    #endregion

    #endregion
}
