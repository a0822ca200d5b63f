/*
 * Static fields that keep their values across scene loads, such as the current world and the level
 * chosen in SelectLevel, plus enums used across the game.
 */
using UnityEngine;

public static class GameData
{
    public static Worlds Worlds;
    public static WorldManifest CurrentWorld;
    public static int SelectedLevel;
    public static AssetBundle Bundle;
}

public enum Difficulty
{
    Easy, Normal, Hard, Dynamic
}

public enum Axis3D
{
    X, Y, Z
}

public enum LevelSlotType
{
    Empty, Locked, Open
}

public enum SettingsType
{
    Mute, LockFramerate, Focus
}

public enum SoundType
{
    Step, PickUp
}

public enum Status
{
    Buy, Download, Update, Play, Purchase = Buy
}

public enum WalkthroughType
{
    User, Auto, None = User
}
