/*
 * Level-end and pause menu panel. The three-argument Show fills the panel for a finished or failed
 * level from that level's user data. The two-argument Show is the pause menu, with elapsed time
 * and no score or rating. Its buttons are exposed so other code can subscribe to them.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : CanvasGroupBased
{
    #region Components

    [SerializeField]
    private Text caption;
    [Header("Stats")]
    [SerializeField]
    private Rating rating;
    [SerializeField]
    private Text progress;
    [SerializeField]
    private Text time;
    [SerializeField]
    private Text score;
    [Header("Buttons")]
    [SerializeField]
    private BaseButton menu;
    [SerializeField]
    private BaseButton next;
    [SerializeField]
    private BaseButton back;
    [SerializeField]
    private BaseButton restart;

    #endregion

    #region Properties

    public string Caption
    {
        set
        {
            caption.text = value;
        }
    }

    public Rating Rating
    {
        get
        {
            return rating;
        }
    }

    public string Progress
    {
        set
        {
            progress.text = value;
        }
    }

    public string Time
    {
        set
        {
            time.text = value;
        }
    }

    public float Score
    {
        set
        {
            // Formats with one decimal place, so 12.34 becomes 12.3.
            score.text = string.Format("{0:0.0}", value);
        }
    }

    public BaseButton MainMenu
    {
        get
        {
            return menu;
        }
    }

    public BaseButton Next
    {
        get
        {
            return next;
        }
    }
    public BaseButton Back
    {
        get
        {
            return back;
        }
    }

    public BaseButton Restart
    {
        get
        {
            return restart;
        }
    }

    #endregion

    #region Methods

    public void Show(WorldManifest world, int level, bool complete)
    {
        Caption = complete ? "LEVEL COMPLETE" : "LEVEL FAILED :(";

        // A completed level counts itself: level 2 of 5 scenes gives 3/5 when complete and 2/5
        // when failed. world.UserData must hold an entry at index level.
        Progress = string.Format("{0}/{1}", level + (complete ? 1 : 0), world.Scenes.Count);
        Time = Utils.SecondsToFormat(world.UserData[level].Duration);
        Score = world.UserData[level].Score;

        // Next is always shown but is active only after a win.
        Next.State = complete ? BaseButton.ButtonState.Active : BaseButton.ButtonState.Disabled;
        Next.Enable(true);
        Back.Enable(false);

        Rating.Value = world.UserData[level].Rating;
        Rating.Enable(complete);

        Enable(true);
    }
    public void Show(WorldManifest world, int level)
    {
        Caption = "MENU";

        Progress = string.Format("{0}/{1}", level, world.Scenes.Count);
        // Fully qualified because this class's Time property hides UnityEngine.Time here. The time
        // runs from StartTime to the current realtimeSinceStartup.
        Time = Utils.SecondsBetweenToFormat(world.UserData[level].StartTime, UnityEngine.Time.realtimeSinceStartup);
        Score = 0;

        Rating.Value = 0;
        Rating.Enable(false);

        Next.Enable(false);
        Back.Enable(true);

        Enable(true);
    }

    #region Callbacks

    /// <summary>
    /// Overrides the base Start with an empty body, so the base version does not run for Menu.
    /// </summary>
    protected override void Start() { }

    #endregion

    #endregion
}
