/*
 * Persists user options in PlayerPrefs through static properties. Each getter returns a fixed
 * default while its key is absent; each setter writes and saves at once, and every setter except
 * OrthographicSize then calls Apply. Booleans are stored as 1 or 0 and the focus type as its enum
 * integer.
 */
using UnityEngine;

public static class Settings
{
    private const string ORTHOGRAPHIC_SIZE_KEY = "OrthographicSize";
    private const string MUTE_KEY = "Mute";
    private const string LOCK_FRAMERATE_KEY = "LockFramerate";
    private const string FOCUS_TYPE_KEY = "FocusType";
    private const string AUTO_FOCUS_DISTANCE_KEY = "AutoFocusDistance";
    private const string CONN_BLOCK_HELP_KEY = "BlockConnectingHelpIsShown";


    public static float OrthographicSize
    {
        get
        {
            if (!PlayerPrefs.HasKey(ORTHOGRAPHIC_SIZE_KEY))
            {
                // Zero comes back when nothing was saved, the same value a saved 0 gives.
                return 0f;
            }

            return PlayerPrefs.GetFloat(ORTHOGRAPHIC_SIZE_KEY);
        }
        set
        {
            PlayerPrefs.SetFloat(ORTHOGRAPHIC_SIZE_KEY, value);
            PlayerPrefs.Save();
        }
    }

    public static bool Mute
    {
        get
        {
            if (!PlayerPrefs.HasKey(MUTE_KEY))
            {
                return false;
            }

            // Any non-zero integer reads as true, not only the 1 the setter writes.
            return PlayerPrefs.GetInt(MUTE_KEY) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(MUTE_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Apply();
        }
    }

    public static bool LockFramerate
    {
        get
        {
            if (!PlayerPrefs.HasKey(LOCK_FRAMERATE_KEY))
            {
                return false;
            }

            return PlayerPrefs.GetInt(LOCK_FRAMERATE_KEY) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(LOCK_FRAMERATE_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Apply();
        }
    }

    public static CameraController.FocusType FocusType
    {
        get
        {
            if (!PlayerPrefs.HasKey(FOCUS_TYPE_KEY))
            {
                return CameraController.FocusType.Mixed;
            }

            // The integer is cast without a range check, so a stored value outside FocusType comes
            // back as an unnamed enum value.
            return (CameraController.FocusType)PlayerPrefs.GetInt(FOCUS_TYPE_KEY);
        }
        set
        {
            PlayerPrefs.SetInt(FOCUS_TYPE_KEY, (int)value);
            PlayerPrefs.Save();
            Apply();
        }
    }

    public static float AutoFocusDistance
    {
        get
        {
            if (!PlayerPrefs.HasKey(AUTO_FOCUS_DISTANCE_KEY))
            {
                // Falls back to the camera controller's default focus distance until a value is
                // saved.
                return CameraController.DEFAULT_FOCUS_DISTANCE;
            }

            return PlayerPrefs.GetFloat(AUTO_FOCUS_DISTANCE_KEY);
        }
        set
        {
            PlayerPrefs.SetFloat(AUTO_FOCUS_DISTANCE_KEY, value);
            PlayerPrefs.Save();
            Apply();
        }
    }

    public static bool BlockConnectingHelpIsShown
    {
        get
        {
            if (!PlayerPrefs.HasKey(CONN_BLOCK_HELP_KEY))
            {
                return false;
            }

            return PlayerPrefs.GetInt(CONN_BLOCK_HELP_KEY) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(CONN_BLOCK_HELP_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Apply();
        }
    }

    /// <summary>
    /// Sets the frame-rate cap from LockFramerate: locked gives Application.targetFrameRate 30,
    /// unlocked 120. It reads PlayerPrefs on each call, so a setter calling it sees the value it
    /// just saved.
    /// </summary>
    public static void Apply()
    {
        Application.targetFrameRate = LockFramerate ? 30 : 120;
    }
}
