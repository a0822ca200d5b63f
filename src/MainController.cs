/*
 * Drives a single level. Start wires UI and game events, and setup runs when LevelManager reports
 * a loaded level, or after one second in debug mode. After each global state step the controller
 * decides whether the level ends, is cut short or continues. Player rotations count steps into the
 * current world's UserData for curLevel, and cube pickups feed the cubes counter. Ending a level
 * computes score and rating, saves unless debugging, and opens the menu after a delay. Restarts
 * and walkthrough help replay the level through LevelManager after setting
 * startupData.WalkthroughType.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour
{
    [SerializeField]
    private MainComponentsCache components;

    [Header("Debug")]
    [SerializeField]
    private bool isDebug;
    [SerializeField]
    private WalkthroughType walkthroughType;
    [SerializeField]
    private LevelData levelData;

    private Player player;
    private ExitQuad exitQuad;

    private WorldManifest curWorld;
    /// <summary>
    /// Created in SetupWalkthrough on first use; holds the walkthrough mode and help step count
    /// read on the next setup.
    /// </summary>
    private StartupData startupData;

    /// <summary>
    /// In debug mode the index is always 0; otherwise it comes from LevelManager and indexes both
    /// LevelsData and UserData.
    /// </summary>
    private int curLevel => isDebug ? 0 : components.LevelManager.CurrentLevel;

    private void Block_OnCollisionEnter(Block sender, Collider other)
    {
        Cubes cubes = other.GetComponent<Cubes>();
        if (cubes)
        {
            // Only the player, or a block connected to the player, collects cubes; other blocks
            // touching cubes are ignored.
            if(sender is Player || sender.Connected is Player)
            {
                components.SceneUI.CubesCounter.Count += cubes.Count;
                components.SoundManager.Play(SoundType.PickUp);
                Destroy(cubes.gameObject);
            }
        }
    }

    private void Rotator_OnComplete(RotationCompleteEventArgs e)
    {
        components.SceneUI.StepsCounter.Inc();
        components.SoundManager.Play(SoundType.Step);

        // Steps is later compared with the help step count and with MaxSteps in
        // GlobalStateMachine_OnNextState.
        curWorld.UserData[curLevel].Steps++;
    }

    private void GlobalStateMachine_OnNextState(StateMachine sender, bool stateWasChanged)
    {
        // An auto walkthrough with a step limit stops once that many steps are played, and the
        // level restarts in User mode after 2 seconds. With ShowSteps 0 this check never fires.
        if (startupData.WalkthroughType == WalkthroughType.Auto && startupData.ShowSteps > 0 && startupData.ShowSteps == curWorld.UserData[curLevel].Steps)
        {
            RestartWithWalkthrougType(WalkthroughType.User, 2f);
            return;
        }

        // The exit is checked before the step limit, so with MaxSteps 10 a move that lands on the
        // exit as step 10 still counts as a win.
        if (player.Index == exitQuad.Index)
        {
            ShowMenuAsLevelComplete(true, 2f);
            player.Components.Fader.Color = Color.white;
            player.Components.Fader.Fade(Fader.FadeType.Out, Constants.EXIT_TELEPORT_DURATION);
            return;
        }

        // Running out of steps without reaching the exit ends the level as failed with no delay.
        if (curWorld.UserData[curLevel].Steps >= curWorld.LevelsData[curLevel].MaxSteps)
        {
            ShowMenuAsLevelComplete(false);
            return;
        }

        // The machine advances only when no end condition fired, so each return above stops
        // further state steps.
        components.GlobalStateMachine.NextState();
    }

    private void GlobalStateMachine_OnEndlessLoop(StateMachine sender)
    {
        ShowMenuAsLevelComplete(false);
    }

    private void ShowMenuAsLevelComplete(bool complete, float delay = 0f)
    {
        LevelData levelData = curWorld.LevelsData[curLevel];
        UserData userData = curWorld.UserData[curLevel];

        int maxScenes = curWorld.UserData.Count;

        // realtimeSinceStartup is unaffected by Time.timeScale, so the duration counts real time.
        userData.EndTime = Time.realtimeSinceStartup;
        userData.Duration = userData.EndTime - userData.StartTime;
        Debug.Log("Level Complete: " + userData.Duration);

        // Score and rating are computed for both outcomes, but they are stored as earned only on
        // completion.
        float score = Utils.GetScore(userData, levelData, curLevel);
        int rating = Utils.GetRating(score);

        if (complete)
        {
            userData.Score = score;
            userData.Rating = rating;
            userData.Complete = true;

            components.Analytics.Score.Send(curWorld.Name, curLevel, userData.Steps, (float)userData.Duration, userData.Score);

            // Completing the last level that has UserData appends an entry while scenes remain.
            // For example, 3 entries, curLevel 2 and 5 scenes add a fourth entry; with 3 scenes
            // nothing is added.
            if (maxScenes == curLevel + 1 && maxScenes != curWorld.Scenes.Count)
            {
                curWorld.UserData.Add(new UserData());
            }
        }
        else
        {
            userData.Score = 0f;
            // A failed attempt resets the score to 0 and keeps rating 1 on a level completed
            // before, otherwise 0.
            userData.Rating = userData.Complete ? 1 : 0;
        }

        if (!isDebug)
        {
            GameData.Worlds.Save(true);
        }

        StartCoroutine(ShowMenu_Cor(curWorld, curLevel, complete, delay));
    }

    private IEnumerator ShowMenu_Cor(WorldManifest world, int level, bool complete, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Moves the menu button before the menu in sibling order, so the opening menu draws over
        // it.
        components.SceneUI.MenuButton.transform.SetSiblingIndex(components.SceneUI.Menu.transform.GetSiblingIndex() - 1);
        components.SceneUI.WalkthroughHelp.Enable(false);
        components.SceneUI.Menu.Show(world, level, complete);
    }

    private void SceneUI_MenuButton_OnClick(BaseButton sender)
    {
        if (components.SceneUI.Menu.Enabled)
        {
            components.SceneUI.Menu.Enable(false);
        }
        else
        {
            // Here the button goes after the menu, so it draws above the open menu.
            components.SceneUI.MenuButton.transform.SetSiblingIndex(components.SceneUI.Menu.transform.GetSiblingIndex() + 1);
            components.SceneUI.Menu.Show(curWorld, curLevel);
        }
    }

    private void SceneUI_Menu_Restart_OnClick(BaseButton sender)
    {
        RestartWithWalkthrougType(WalkthroughType.User, 0f);
    }

    private void SceneUI_Menu_MainMenu_OnClick(BaseButton sender)
    {
        SceneManager.LoadScene(0);
    }

    private void SceneUI_Menu_Next_OnClick(BaseButton sender)
    {
        // Clicks count only while the button is Active; any other state ignores them.
        if(sender.State == BaseButton.ButtonState.Active)
        {
            ResetUI();
            components.LevelManager.NextLevel(0f);
        }
    }

    private void SceneUI_Menu_Back_OnClick(BaseButton sender)
    {
        components.SceneUI.Menu.Enable(!components.SceneUI.Menu.Enabled);
    }

    private void SceneUI_Help_OnEnable()
    {
        // The walkthrough help caller is enabled only while Help is not enabled.
        components.SceneUI.WalkthroughHelpCaller.Enable(!components.SceneUI.Help.Enabled);
    }

    private void SceneUI_WalkthroughHelpCaller_OnClick()
    {
        // The world shares one HelpSteps budget, and steps already shown on this level are given
        // back. For example, HelpSteps 10 with 7 used in total, 3 of them here, allows 10-7+3 = 6;
        // negative results clamp to 0.
        int totalSteps = curWorld.UserData.Sum(u => u.HelpStepsShown);
        int allowedSteps = curWorld.HelpSteps - totalSteps + curWorld.UserData[curLevel].HelpStepsShown;
        allowedSteps = allowedSteps < 0 ? 0 : allowedSteps;

        components.SceneUI.WalkthroughHelp.Assign(curWorld.LevelsData[curLevel].MinSteps, allowedSteps);
        components.SceneUI.WalkthroughHelp.Enable(true);
    }

    private void SceneUI_WalkthroughHelp_OnShowButtonClick(int steps)
    {
        // Stored in startupData so the check in GlobalStateMachine_OnNextState can hand control
        // back after that many steps.
        startupData.ShowSteps = steps;
        curWorld.UserData[curLevel].HelpStepsShown = steps;

        if (!isDebug)
        {
            GameData.Worlds.Save(true);
        }

        RestartWithWalkthrougType(WalkthroughType.Auto, 0f);
    }

    private void RestartWithWalkthrougType(WalkthroughType type, float delay = 0f)
    {
        // Set before Restart so the next SetupWalkthrough reads the new mode.
        startupData.WalkthroughType = type;
        ResetUI();
        components.LevelManager.Restart(delay);
    }

    private void LevelManager_OnLevelWasLoaded(int index)
    {
        SetupLevel();
    }

    private void ResetUI()
    {
        components.SceneUI.Menu.Enable(false);
        components.SceneUI.WalkthroughHelp.Enable(false);
        components.SceneUI.Shor.Enable(true, 0f);
    }

    private void SetupBlocks()
    {
        List<Block> blocks = FindObjectsOfType<Block>().ToList();
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].OnCollisionEnter += Block_OnCollisionEnter;
        }
    }

    private void SetupPlayer()
    {
        player = FindObjectOfType<Player>();
        player.Components.Rotator.OnComplete += Rotator_OnComplete;
    }

    private void SetupWalkthrough()
    {
        if (startupData == null)
        {
            startupData = new StartupData();
        }

        if (isDebug)
        {
            startupData.WalkthroughType = walkthroughType;
        }

        // The two machines are exclusive: with None the player machine starts at 0 and the
        // walkthrough machine gets -1; any other mode swaps these values.
        components.PlayerStateMachine.Index = startupData.WalkthroughType == WalkthroughType.None ? 0 : -1;
        // Only the first ScenarioBasedStateMachine flagged Walkthrough is used, and a level may
        // have none.
        ScenarioBasedStateMachine walkthrough = FindObjectsOfType<ScenarioBasedStateMachine>().Where(s => s.Walkthrough == true).FirstOrDefault();
        if (walkthrough != null)
        {
            walkthrough.Index = startupData.WalkthroughType == WalkthroughType.None ? -1 : 0;
        }
    }

    private IEnumerator SetupLevel_Cor()
    {
        yield return new WaitForSeconds(1f);
        SetupLevel();
    }

    /// <summary>
    /// The state machines are initialised after the player and walkthrough indices are assigned.
    /// The first NextState comes last, after the counters and UserData are reset.
    /// </summary>
    private void SetupLevel()
    {
        SetupBlocks();
        SetupPlayer();
        SetupWalkthrough();

        exitQuad = FindObjectOfType<ExitQuad>();

        // Debug mode builds the world from the inspector's levelData instead of GameData.
        curWorld = isDebug ? WorldManifest.CreateMock(levelData) : GameData.CurrentWorld;
        Map map = FindObjectOfType<Map>();

        components.Analytics.Setup();
        components.CameraController.Setup();
        components.WireDrawer.Setup();
        components.CacheManager.Setup();
        components.BlocksUpdater.Setup();
        components.ShapeManager.Setup();
        components.GlobalStateResolver.Setup();
        components.PlayerStateMachine.Init();
        components.GlobalStateMachine.Init();
        components.Batcher.Combine(map.gameObject);

        components.SceneUI.Help.Setup();
        components.SceneUI.StepsCounter.Assign(curWorld.LevelsData[curLevel]);
        components.SceneUI.CubesCounter.Count = map.StartingCubesAmount;
        components.SceneUI.Menu.Enable(false);
        components.SceneUI.WalkthroughHelp.Enable(false);
        components.SceneUI.Shor.Enable(false, 0f);

        // Steps restarts from 0 on each setup, while Attempts keeps accumulating across restarts.
        curWorld.UserData[curLevel].Steps = 0;
        curWorld.UserData[curLevel].Attempts++;
        curWorld.UserData[curLevel].StartTime = Time.realtimeSinceStartup;

        components.GlobalStateMachine.NextState();
    }

    private void Start()
    {
        components.GlobalStateMachine.OnNextState += GlobalStateMachine_OnNextState;
        components.GlobalStateMachine.OnEndlessLoop += GlobalStateMachine_OnEndlessLoop;
        components.SceneUI.MenuButton.OnClick += SceneUI_MenuButton_OnClick;
        components.SceneUI.Menu.Next.OnClick += SceneUI_Menu_Next_OnClick;
        components.SceneUI.Menu.Back.OnClick += SceneUI_Menu_Back_OnClick;
        components.SceneUI.Menu.MainMenu.OnClick += SceneUI_Menu_MainMenu_OnClick;
        components.SceneUI.Menu.Restart.OnClick += SceneUI_Menu_Restart_OnClick;
        // The Focus control is shown only for Manual or Mixed camera focus settings.
        components.SceneUI.Focus.Enable(Settings.FocusType == CameraController.FocusType.Manual || Settings.FocusType == CameraController.FocusType.Mixed);
        components.SceneUI.Help.OnEnable += SceneUI_Help_OnEnable;
        components.SceneUI.WalkthroughHelpCaller.OnClick += SceneUI_WalkthroughHelpCaller_OnClick;
        components.SceneUI.WalkthroughHelp.OnShowButtonClick += SceneUI_WalkthroughHelp_OnShowButtonClick;

        // Debug mode skips LevelManager and sets up the already open scene after one second;
        // otherwise setup waits for LevelManager to report a loaded level.
        if (isDebug)
        {
            StartCoroutine(SetupLevel_Cor());
        }
        else
        {
            components.LevelManager.OnLevelWasLoaded += LevelManager_OnLevelWasLoaded;
            components.LevelManager.NextLevel(0f);
        }
    }

    private void OnDisable()
    {
    }

}
