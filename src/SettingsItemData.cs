/*
 * One settings entry; Param is shown and adjustable only when hasParam is set.
 */
using UnityEngine;

[System.Serializable]
public class SettingsItemData
{
    public string Name;
    public string Description;
    public Sprite Icon;

    public bool hasParam;
    public SettingsItemParam Param;
}
