/*
 * Counts the player's steps and shows them as steps/min/max, such as 3/5/8. Assign resets the
 * count to zero. Each Inc redraws the text and raises OnMinStepsReached or OnMaxStepsReached when
 * the count hits that limit exactly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StepsCounter : MonoBehaviour
{
    #region Constants

    private const string FORMAT = "{0}/{1}/{2}";

    #endregion

    #region Events

    public event Action OnMinStepsReached;
    public event Action OnMaxStepsReached;

    #endregion

    #region Components

    [SerializeField]
    private Text text;

    #endregion

    #region Properties

    public int Steps
    {
        get;
        private set;
    }

    public int MinSteps
    {
        get;
        private set;
    }

    public int MaxSteps
    {
        get;
        private set;
    }

    #endregion

    #region Methods

    private void Show(int steps, int minSteps, int maxSteps)
    {
        text.text = string.Format(FORMAT, steps, minSteps, maxSteps);
    }

    public void Assign(int minSteps, int maxSteps)
    {
        Steps = 0;

        MinSteps = minSteps;
        MaxSteps = maxSteps;

        Show(Steps, minSteps, maxSteps);
    }
    public void Assign(LevelData data)
    {
        Assign(data.MinSteps, data.MaxSteps);
    }

    public void Inc()
    {
        Steps++;
        Show(Steps, MinSteps, MaxSteps);

        // Exact equality fires each event once per Assign. If both limits are equal, both fire on
        // the same Inc; a limit of zero or less never fires.
        if (Steps == MinSteps)
        {
            OnMinStepsReached?.Invoke();
        }
        if (Steps == MaxSteps)
        {
            OnMaxStepsReached?.Invoke();
        }
    }

    #region Callbacks

    private void Start() { }

    #endregion

    #endregion
}
