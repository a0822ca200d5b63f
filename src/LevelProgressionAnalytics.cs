/*
 * Fires the level start tracker when the component is enabled and the level complete tracker when
 * it is disabled, so enabling and disabling this object brackets a level. Both trackers must be
 * assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class LevelProgressionAnalytics : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private AnalyticsEventTracker levelStart;

    [SerializeField]
    private AnalyticsEventTracker levelComplete;

    #endregion

    #region Properties

    public AnalyticsEventTracker LevelStart
    {
        get { return levelStart; }
    }

    public AnalyticsEventTracker LevelComplete
    {
        get { return levelComplete; }
    }

    #endregion

    #region Unity Methods

    private void OnEnable()
    {
        levelStart.TriggerEvent();
    }

    private void OnDisable()
    {
        levelComplete.TriggerEvent();
    }

    private void Start()
    {

    }


    #endregion
}
