/*
 * Gives other code one place to reach score analytics, which is set in the inspector, and level
 * progression analytics, which is found at runtime.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class Analytics : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private ScoreAnalytics score;

    #endregion

    #region Properties

    public ScoreAnalytics Score
    {
        get { return score; }
    }

    public LevelProgressionAnalytics levelProgression { get; private set; }

    #endregion


    #region Methods

    public void Setup()
    {
        // Stays null until Setup runs. It also stays null if no active LevelProgressionAnalytics
        // exists in the scene at that moment.
        levelProgression = FindObjectOfType<LevelProgressionAnalytics>();
    }

    #endregion

    #region Unity Methods

    private void Start()
    {

    }


    #endregion
}
