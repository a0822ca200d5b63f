/*
 * Holds a scene's UI components, each assigned in the Inspector and exposed through a read-only
 * property. Other code reaches the counters, menu, help panels and Shor through this one object.
 * Nothing here creates or checks a value, so a field left empty in the Inspector is returned as
 * null.
 */
using UnityEngine;

public class SceneUI : MonoBehaviour
{
    #region Components

    [SerializeField]
    private CubesCounter cubesCounter;
    [SerializeField]
    private StepsCounter stepsCounter;
    /// <summary>
    /// One Menu panel serves both level results and the pause menu, depending on which Show
    /// overload is called.
    /// </summary>
    [SerializeField]
    private Menu menu;
    [SerializeField]
    private BaseButton menuButton;
    [SerializeField]
    private Focus focus;
    /// <summary>
    /// Help builds its queue only in Setup, so Setup must run before the panel is used.
    /// </summary>
    [SerializeField]
    private Help help;
    [SerializeField]
    private WalkthroughHelpCaller walkthroughHelpCaller;
    [SerializeField]
    private WalkthroughHelp walkthroughHelp;
    [SerializeField]
    private Shor shor;

    #endregion

    #region Properties

    public CubesCounter CubesCounter
    {
        get
        {
            return cubesCounter;
        }
    }

    public StepsCounter StepsCounter
    {
        get
        {
            return stepsCounter;
        }
    }

    public Menu Menu
    {
        get
        {
            return menu;
        }
    }

    public BaseButton MenuButton
    {
        get
        {
            return menuButton;
        }
    }

    public Focus Focus
    {
        get
        {
            return focus;
        }
    }

    public Help Help
    {
        get
        {
            return help;
        }
    }

    public WalkthroughHelpCaller WalkthroughHelpCaller
    {
        get
        {
            return walkthroughHelpCaller;
        }
    }

    public WalkthroughHelp WalkthroughHelp
    {
        get
        {
            return walkthroughHelp;
        }
    }

    public Shor Shor
    {
        get
        {
            return shor;
        }
    }

    #endregion

    #region Methods

    #region Callbacks

    private void Start() { }

    #endregion

    #endregion
}
