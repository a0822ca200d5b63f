using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game scene and the sample levels, driven by the device's taps and holds.</summary>
public class PlayTests
{
    private readonly string data = Harness.Fresh();

    private static string Screen => Harness.Screen;

    /// <summary>
    /// open sets how many levels get a UserData entry, each with rating 0 and so not complete;
    /// Play(0, 1) gives only level 0 an entry, which lets a test see a second entry appear.
    /// </summary>
    private static WorldManifest Play(int level, int open = 3)
    {
        var world = Harness.World(3, new int[open]);
        GameData.SelectedLevel = level;
        Harness.Load(2, 2f);
        return world;
    }

    /// <summary>
    /// Taps the floor tile at a cell, half a unit below block height, and returns what was printed
    /// meanwhile, so callers can look for Sound lines.
    /// </summary>
    private static string Roll(int x, int z, float seconds = 1f) => Harness.Output(() =>
    {
        Device.Tap(new Vector3(x, -.5f, z));
        Engine.Run(seconds);
    });

    /// <summary>
    /// Holds on the block at a cell, half a unit above the floor, then runs half a second so the
    /// result of the hold shows on the screen.
    /// </summary>
    private static void Hold(int x, int z, float seconds)
    {
        Device.Hold(new Vector3(x, .5f, z), seconds);
        Engine.Run(.5f);
    }

    [Fact]
    public void RollingToTheExitCompletesTheLevelSavesUnlocksAndSendsTheScore()
    {
        var world = Play(0, 1);
        Assert.Contains("highlighted: (0,-0.5,1) (0,-0.5,-1) (1,-0.5,0)", Screen);
        Assert.Contains("Sound: Step", Roll(1, 0));
        // 1/4/8 reads as steps taken, then MinSteps 4 and MaxSteps 8 from the world's LevelData.
        Assert.Contains("1/4/8", Screen);
        Assert.Contains("Player Player at (1,0,0)", Screen);
        Roll(2, 0);
        Roll(3, 0);
        // The fourth roll reaches the exit; three seconds leave time for the completion panel.
        Roll(4, 0, 3f);
        Assert.Contains("LEVEL COMPLETE", Screen);
        Assert.Contains("Rating: ***", Screen);
        // Four steps equal MinSteps, which is expected to give the full score and three stars.
        Assert.Contains("100.0", Screen);
        Assert.Contains("[Next] (Active)", Screen);
        // Level 1 had no UserData entry, so finishing level 0 is expected to add one and unlock
        // it.
        Assert.Equal(2, world.UserData.Count);
        Assert.True(Worlds.Load().List[0].UserData[0].Complete);
        Assert.Contains("world=Basics&level=0&steps=4", File.ReadAllText(Harness.StatsLog));
    }

    [Fact]
    public void TheScriptedBlockTakesItsTurnAndTheStepLimitFailsTheLevel()
    {
        // Level 2 holds a scripted Mover block, expected to take one cell along x after each
        // player move.
        Play(2);
        Roll(0, 1);
        Assert.Contains("Block Mover at (5,0,-1)", Screen);
        Roll(0, 0);
        Assert.Contains("Block Mover at (6,0,-1)", Screen);

        Play(0);
        // Eight rolls back and forth use up MaxSteps of 8 without reaching the exit, so the level
        // fails and tiles stop being highlighted.
        for (int i = 0; i < 4; i++)
        {
            Roll(1, 0);
            Roll(0, 0);
        }
        Assert.Contains("LEVEL FAILED :(", Screen);
        Assert.Contains("[Next] (Disabled)", Screen);
        Assert.DoesNotContain("highlighted", Screen);
    }

    [Fact]
    public void LauncherSlidesTeleportMovesImpassableTakesNoLandingAndCubesAreCounted()
    {
        Play(2);
        // Stepping onto the launcher slides the player on to (3,0,0), and the tile at (3,-1)
        // beside that spot is expected to stay unhighlighted.
        Roll(1, 0, 2f);
        Assert.Contains("Player Player at (3,0,0)", Screen);
        Assert.DoesNotContain("(3,-0.5,-1)", Screen);
        // The roll to (4,0) is expected to end at (4,0,2) by teleport; six seconds cover the roll
        // and the move.
        Roll(4, 0, 6f);
        Assert.Contains("Player Player at (4,0,2)", Screen);
        Roll(5, 2);
        Assert.Contains("Player Player at (5,0,2)", Screen);

        Play(1);
        // Level 1 places one cube at (1,0,0); rolling onto it plays PickUp, removes the cube and
        // sets the counter to 1.
        Assert.Contains("Cubes x1 at (1,0,0)", Screen);
        Assert.Contains("Sound: PickUp", Roll(1, 0));
        Assert.DoesNotContain("Cubes x1", Screen);
        Assert.Equal(1, Harness.Find<CubesCounter>().Count);
    }

    [Fact]
    public void HoldingJoinsForACubeHoldingAgainSplitsAndAnEarlyReleaseAborts()
    {
        Play(1);
        Assert.Contains(Help.BLOCK_CONNECTING, Screen);
        Assert.DoesNotContain("[Hint]", Screen);
        Roll(1, 0);
        // One second is expected to be too short to join, so the line still ends straight after
        // the position, with no joined mark.
        Hold(1, 1, 1f);
        Assert.Contains("Block Block at (1,0,1)\n", Screen.Replace("\r", ""));
        // Two seconds join the block, spend the collected cube (count back to 0) and mark the
        // connecting help as shown.
        Hold(1, 1, 2f);
        Assert.Contains("Block Block at (1,0,1) joined", Screen);
        Assert.Equal(0, Harness.Find<CubesCounter>().Count);
        Assert.DoesNotContain(Help.BLOCK_CONNECTING, Screen);
        Assert.True(Settings.BlockConnectingHelpIsShown);

        // A joined block moves with the player, from (1,0,1) to (2,0,1).
        Roll(2, 0);
        Assert.Contains("Block Block at (2,0,1) joined", Screen);
        Hold(2, 1, 1f);
        Assert.Contains("Block Block at (2,0,1) joined", Screen);
        // Two seconds on a joined block split it, and one more hold is expected to leave no block
        // joined.
        Hold(2, 1, 2f);
        Assert.Contains("Block Block at (2,0,1)\n", Screen.Replace("\r", ""));
        Hold(2, 1, 2f);
        Assert.DoesNotContain("joined", Screen);
    }

    [Fact]
    public void MenuShowsTheTimeRestartsReturnsAndOpensTheNextLevel()
    {
        Play(0);
        Roll(1, 0);
        Harness.Click("MenuButton");
        Assert.Contains("MENU", Screen);
        // Only the leading digits of the timer are checked, since the seconds depend on elapsed
        // engine time.
        Assert.Contains("00:0", Screen);
        Harness.Click("Back");
        Assert.DoesNotContain("MENU", Screen);

        Harness.Click("MenuButton");
        Harness.Click("Restart");
        Engine.Run(1f);
        Assert.Contains("Player Player at (0,0,0)", Screen);
        Assert.Contains("0/4/8", Screen);

        // Each roll gets 1.5 seconds and the panel two more before Next leads to level 1, whose
        // block starts at (1,0,1).
        foreach (var x in new[] { 1, 2, 3, 4 }) Roll(x, 0, 1.5f);
        Engine.Run(2f);
        Harness.Click("Next");
        Engine.Run(1f);
        Assert.Equal(1, Harness.Find<LevelManager>().CurrentLevel);
        Assert.Contains("Block Block at (1,0,1)", Screen);

        Harness.Click("MenuButton");
        Harness.Click("MainMenu");
        Engine.Run(1f);
        Assert.NotNull(Harness.Find<WorldManager>());
    }

    [Fact]
    public void TheWalkthroughPlaysTheChosenStepsWithinTheBudgetThenHandsBackThePlayer()
    {
        var world = Play(0);
        Harness.Click("Hint");
        Assert.Contains("Steps: 1 of 4", Screen);
        // The slider's range follows MinSteps of 4, and 2/8 is expected to pair the chosen count
        // with what is left of the world's HelpSteps of 10.
        Device.Slider("Steps", 2f);
        Assert.Contains("2/8", Screen);
        Harness.Click("Show");
        // While the walkthrough plays, tiles are not highlighted; after it, the player is back at
        // the start, has control again, and the two steps are recorded on level 0.
        Engine.Run(2.5f);
        Assert.Contains("Player Player at (2,0,0)", Screen);
        Assert.DoesNotContain("highlighted", Screen);
        Engine.Run(3f);
        Assert.Contains("Player Player at (0,0,0)", Screen);
        Assert.Contains("highlighted", Screen);
        Assert.Equal(2, world.UserData[0].HelpStepsShown);

        // With nine steps also marked as shown on level 1, the slider is expected to stay at 1
        // even when pushed to 3, and the counter reads 1/0.
        world.UserData[1].HelpStepsShown = 9;
        Harness.Click("Hint");
        Device.Slider("Steps", 3f);
        Assert.Contains("Steps: 1 of 4", Screen);
        Assert.Contains("1/0", Screen);
    }

    [Fact]
    public void CameraZoomsWithinBoundsFollowsTheFocusSettingTurnsAndKeepsTheZoom()
    {
        Play(0);
        // Scrolling in and out by large amounts is expected to stop at zoom 2 and zoom 6.
        Device.Scroll(10f);
        Assert.Contains("zoom 2", Screen);
        Device.Scroll(-10f);
        Assert.Contains("zoom 6", Screen);
        foreach (var (x, z) in new[] { (1, 0), (2, 0), (3, 0), (3, 1) }) Roll(x, z);
        // With auto focus, the camera is expected to sit on the player after the rolls, to four
        // decimal places.
        Assert.Equal(0f, Vector3.Distance(Harness.Find<Player>().transform.position, Harness.Find<CameraController>().transform.position), 4);
        Device.Drag(400f);
        Engine.Run(1f);
        Assert.Contains("turned 0 ", Screen);
        // Pausing is expected to store the current zoom, 6 after the last scroll out, in Settings.
        Engine.Pause(true);
        Assert.Equal(6f, Settings.OrthographicSize);

        // With manual focus the camera stays at the origin until Focus is clicked, and at Auto the
        // Focus button is not shown at all.
        Settings.FocusType = CameraController.FocusType.Manual;
        Play(0);
        Assert.Contains("zoom 6", Screen);
        foreach (var (x, z) in new[] { (1, 0), (2, 0), (3, 0), (3, 1) }) Roll(x, z);
        Assert.Contains("Camera at (0,0,0)", Screen);
        Harness.Click("Focus");
        Engine.Run(1f);
        Assert.Contains("Camera at (3,0,1)", Screen);

        Settings.FocusType = CameraController.FocusType.Auto;
        Play(0);
        Assert.DoesNotContain("[Focus]", Screen);
    }

    [Fact]
    public void DebugPlayRunsTheLevelInItsOwnSceneWithAMockWorldAndSavesNothing()
    {
        // The Debug scene is loaded by name with a mock world; no data.dat in the fresh folder
        // shows that nothing was saved.
        Harness.Load("Debug", 2f);
        foreach (var x in new[] { 1, 2, 3, 4 }) Roll(x, 0);
        Engine.Run(2f);
        Assert.Contains("LEVEL COMPLETE", Screen);
        Assert.Contains("1/1", Screen);
        Harness.Click("Restart");
        Engine.Run(2f);
        Assert.Contains("Player Player at (0,0,0)", Screen);
        Assert.Contains("0/4/8", Screen);
        Assert.False(File.Exists(Path.Combine(data, "data.dat")));
    }
}

/// <summary>Rules that play rests on and the tests above do not reach: teleport filters, a slide's wall, a scenario's done steps, a split's cut and nested shapes.</summary>
public class PlayRulesTests
{
    public PlayRulesTests() => Harness.Fresh();

    [Fact]
    public void ARoundInWhichNothingChangesFailsTheLevel()
    {
        // The only task sends the player to (5,0,5), far from the start and from the exit at
        // (1,0), so an Auto walkthrough round is expected to change nothing and fail the level.
        Harness.Scene(() =>
        {
            Build.Set(Game.Scene(true), "walkthroughType", WalkthroughType.Auto);
            var map = Game.Map(0, 0, 1, 0, 0, (1, 0));
            Game.Floor<ExitQuad>("Exit", map, 1, 0);
            var player = Game.Place(true, "Player", 0, 0);
            var task = new Task();
            Build.Set(task, "block", player);
            Build.Set(task, "target", Task.TargetType.Point);
            Build.Set(task, "destination", new Vector3(5f, 0f, 5f));
            Game.Scenario("Walkthrough", true, false, -1, task);
        });
        Engine.Run(1.5f);
        Assert.Contains("LEVEL FAILED :(", Harness.Screen);
    }

    [Fact]
    public void TeleportsFilterByTypeAndRoleAndAJoinedBlockGoesByItsMastersType()
    {
        TeleportQuad byType = null, mastersOnly = null;
        Block player = null, block = null;
        Harness.Scene(() =>
        {
            Game.Scene(true);
            var map = Game.Map(0, 0, 3, 0, 0, (2, 0), (3, 0));
            byType = Game.Teleport(map, 2, 0);
            mastersOnly = Game.Teleport(map, 3, 0);
            Build.Set(mastersOnly, "filterByRole", TeleportQuad.ObjectType.Masters);
            player = Game.Place(true, "Player", 0, 0);
            block = Game.Place(false, "Block", 1, 0);
            Build.Set(byType, "allowedTypes", new System.Collections.Generic.List<Block> { block });
        });
        Engine.Run(1.5f);

        // byType admits only the blocks in its list, and mastersOnly admits only masters.
        Assert.True(byType.IsAllowed(block));
        Assert.False(byType.IsAllowed(player));
        Assert.True(mastersOnly.IsAllowed(player));
        Assert.False(mastersOnly.IsAllowed(block));
        // Once the block is joined to the player it is judged by its master's type, which is not
        // in byType's list.
        block.Connected = player;
        Assert.False(byType.IsAllowed(block));
    }

    [Fact]
    public void ASlideStopsInFrontOfAWallFacingIt()
    {
        SlippyQuad launcher = null;
        Block player = null;
        Harness.Scene(() =>
        {
            Game.Scene(true);
            var map = Game.Map(0, 0, 5, 0, 0, (1, 0));
            Game.Floor<ExitQuad>("Exit", map, 0, 1);
            launcher = Game.Floor<SlippyQuad>("Launcher", map, 1, 0);
            new GameObject("Arrow").transform.SetParent(launcher.transform);
            Build.Set(launcher, "isLauncher", true);
            Build.Set(launcher, "steps", 3);
            player = Game.Place(true, "Player", 1, 0);
        });
        Engine.Run(1.5f);
        // Without a wall, a 3-step launcher at x 1 is expected to give an offset of 3 along x, to
        // x 4.
        Assert.Equal(new Vector3(3f, 0f, 0f), player.Components.Navigator.GetOffsetAlongSlippyQuad(launcher));

        Harness.Scene(() =>
        {
            Game.Scene(true);
            var map = Game.Map(0, 0, 5, 0, 0, (1, 0));
            launcher = Game.Floor<SlippyQuad>("Launcher", map, 1, 0);
            new GameObject("Arrow").transform.SetParent(launcher.transform);
            Build.Set(launcher, "isLauncher", true);
            Build.Set(launcher, "steps", 3);
            // A wall turned 90 degrees at x 3.5 faces the slide, so the offset is expected to
            // shrink to 2 and the slide to stop at x 3, in front of it.
            Game.Tile<OrdinaryQuad>("Wall", map.transform, new Vector3(3.5f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
            player = Game.Place(true, "Player", 1, 0);
        });
        Engine.Run(1.5f);
        Assert.Equal(new Vector3(2f, 0f, 0f), player.Components.Navigator.GetOffsetAlongSlippyQuad(launcher));
    }

    [Fact]
    public void SplittingABlockAlsoSplitsTheBlocksItCutsOffAndFreesItFromANestedShape()
    {
        Block player = null, near = null, far = null;
        Harness.Scene(() =>
        {
            Game.Scene(true);
            Game.Map(0, 0, 3, 0, 0);
            player = Game.Place(true, "Player", 0, 0);
            near = Game.Place(false, "Near", 1, 0);
            far = Game.Place(false, "Far", 2, 0);
            Build.Set(near, "isMaster", true);
        });
        Engine.Run(1.5f);
        var shapes = Harness.Find<ShapeManager>();
        shapes.Connect(player, near, ShapeManager.VisualizationType.None);
        shapes.Connect(player, far, ShapeManager.VisualizationType.None);
        Assert.Equal(3, player.Components.Blocks.Count);

        // Far sits at x 2 and touches the player only through near at x 1, so splitting off near
        // is expected to cut far off as well.
        Assert.Equal(new[] { near, far }, shapes.GetDisconnectableBlocks(near).Keys.OrderBy(b => b.name == "Far"));
        shapes.Disconnect(near, ShapeManager.VisualizationType.None);
        Assert.False(near.IsConnected);
        Assert.False(far.IsConnected);
        Assert.Single(player.Components.Blocks);

        // The near block as the master of a nested shape that holds the far one.
        void Nest()
        {
            shapes.Connect(near, far, ShapeManager.VisualizationType.None);
            shapes.Connect(player, near, ShapeManager.VisualizationType.None);
        }
        Nest();
        Assert.Equal(2, shapes.FindShapeByBlock(player).GetSubshapesRecursively(true).Count);
        // Splitting the nested shape's blocks as a list is expected to free both and leave the
        // player alone.
        shapes.Disconnect(new List<Block> { near, far }, ShapeManager.VisualizationType.None);
        Assert.False(far.IsConnected);
        Assert.Single(player.Components.Blocks);

        Nest();
        // Far is also joined to the player directly, so splitting it off frees only far and leaves
        // the player and near, in that order.
        shapes.Connect(player, far, ShapeManager.VisualizationType.None);
        Assert.Equal(3, player.Components.Blocks.Count);
        shapes.Disconnect(far, ShapeManager.VisualizationType.None);
        Assert.False(far.IsConnected);
        Assert.Equal(new[] { player, near }, player.Components.Blocks);
    }

    [Fact]
    public void AScenarioPassesOverTheStepsThatAreAlreadyDone()
    {
        Block player = null, joined = null, loose = null;
        ScenarioBasedStateMachine scenario = null;
        // Builds a Connect task that joins block to whatever stands at target's position.
        Task Connect(Block block, Block target)
        {
            var task = new Task();
            Build.Set(task, "block", block);
            Build.Set(task, "type", Task.TaskType.Connect);
            Build.Set(task, "position", target.transform.position);
            Build.Set(task, "connect", true);
            return task;
        }
        Harness.Scene(() =>
        {
            Game.Scene(true);
            Game.Map(0, 0, 2, 0, 1);
            player = Game.Place(true, "Player", 0, 0);
            joined = Game.Place(false, "Joined", 1, 0);
            loose = Game.Place(false, "Loose", 0, 1);
            scenario = Game.Scenario("Joiner", false, false, -1, Connect(player, joined), Connect(joined, loose), Connect(player, loose));
        });
        Engine.Run(1.5f);
        // Player and joined are connected before the scenario runs, so its first step is already
        // done.
        Harness.Find<ShapeManager>().Connect(player, joined, ShapeManager.VisualizationType.None);

        // Three steps at two seconds each are expected to skip the done step and still connect
        // loose by the end.
        for (int i = 0; i < 3; i++)
        {
            scenario.NextState();
            Engine.Run(2f);
        }
        Assert.True(loose.IsConnected);
    }
}
