/*
 * Drives turn order, level switching and the error panel through built scenes, checking results
 * through raised events, objects found in the scene and the text on screen. Each test starts from
 * a reset harness.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Turns, level loading and the error panel.</summary>
public class StateTests
{
    public StateTests() => Harness.Fresh();

    /// <summary>
    /// Builds a task whose private type is set to Skip, giving scenarios steps to take.
    /// </summary>
    private static Task Skip()
    {
        var task = new Task();
        Build.Set(task, "type", Task.TaskType.Skip);
        return task;
    }

    [Fact]
    public void GlobalStateMachineGivesTurnsInIndexOrderAndReportsARoundWithoutChange()
    {
        GlobalStateMachine global = null;
        var machines = new List<ScenarioBasedStateMachine>();
        Harness.Scene(() =>
        {
            global = new GameObject("Global").AddComponent<GlobalStateMachine>();
            // Scenario indices 2, 1 and -1 set turn order, and the one at -1 never gets a turn.
            machines.Add(Game.Scenario("Looped", false, true, 2, Skip(), Skip()));
            machines.Add(Game.Scenario("Finished", false, false, 1, Skip()));
            machines.Add(Game.Scenario("Left out", false, true, -1, Skip()));
        });
        var turns = new List<string>();
        foreach (var machine in machines) machine.OnNextState += (sender, changed) => turns.Add(sender.name);
        int passedOn = 0, endless = 0;
        // The handler re-enters NextState; that second round changes nothing, so OnEndlessLoop
        // fires once and OnNextState is not raised again.
        global.OnNextState += (sender, changed) =>
        {
            passedOn++;
            global.NextState();
        };
        global.OnEndlessLoop += sender => endless++;
        global.Init();
        // Init runs twice, yet each machine still takes exactly one turn.
        global.Init();

        global.NextState();

        Assert.Equal(new[] { "Finished", "Looped" }, turns);
        Assert.Equal(1, passedOn);
        Assert.Equal(1, endless);
    }

    [Fact]
    public void LevelManagerOpensTheSelectedLevelThenTheNextAndReturnsToTheListPastTheLast()
    {
        Harness.World(3, 0, 0, 0);
        GameData.SelectedLevel = 1;
        Harness.Load(2, 2f);
        var levels = Harness.Find<LevelManager>();
        Assert.Equal(1, levels.CurrentLevel);
        // Kept to check that Restart destroys it; UnityEngine.Object's == reports a destroyed
        // object as null, hence == rather than Assert.Null.
        var block = GameObject.FindObjectOfType<Player>();
        Assert.Contains(GameObject.FindObjectsOfType<Block>(), b => b.name == "Block");

        // Restart keeps the level number but rebuilds the level, which then has two blocks.
        levels.Restart(0f);
        Engine.Run(.5f);
        Assert.Equal(1, levels.CurrentLevel);
        Assert.True(block == null);
        Assert.Equal(2, GameObject.FindObjectsOfType<Block>().Length);

        levels.NextLevel(0f);
        Engine.Run(.5f);
        Assert.Equal(2, levels.CurrentLevel);
        Assert.Contains(GameObject.FindObjectsOfType<Block>(), b => b.name == "Mover");
        Assert.DoesNotContain(GameObject.FindObjectsOfType<Block>(), b => b.name == "Block");

        // Moving past the last of the three levels opens the level list.
        levels.NextLevel(0f);
        Engine.Run(.5f);
        Assert.NotNull(Harness.Find<SelectLevel>());
    }

    [Fact]
    public void ErrorPanelShowsItsDataAndOnlyAClosableOneCloses()
    {
        Harness.Load(0, 2f);
        var error = Harness.Find<Error>();
        // Without the third argument the panel shows no Close button; passing true makes it
        // closable, and clicking Close hides it.
        error.Apply(new Error.ErrorData("Caption", "Details"));
        Assert.Contains("Caption", Harness.Screen);
        Assert.DoesNotContain("[Close]", Harness.Screen);

        error.Apply(new Error.ErrorData("Other", "More", true));
        Assert.Contains("More", Harness.Screen);
        Harness.Click("Close");
        Assert.DoesNotContain("Other", Harness.Screen);
    }
}
