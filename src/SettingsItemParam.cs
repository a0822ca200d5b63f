/*
 * Numeric parameter whose current value is clamped to the MinValue to MaxValue range on every
 * assignment.
 */
using UnityEngine;

[System.Serializable]
public class SettingsItemParam
{
    #region Data

    public float MinValue;
    public float MaxValue;
    public float Step;

    /// <summary>
    /// Private and not serialized by Unity, so it holds 0 until first assigned.
    /// </summary>
    private float currentValue;

    #endregion

    #region Properties

    public float CurrentValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            currentValue = Mathf.Clamp(value, MinValue, MaxValue);
        }
    }

    #endregion
}
