/*
 * Pairs a settings type with the entries its row cycles through.
 */
using System.Collections.Generic;

[System.Serializable]
public class SettingsItemBundle
{
    public SettingsType Type;
    public List<SettingsItemData> Data;
}
