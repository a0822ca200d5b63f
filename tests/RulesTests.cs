/*
 * Checks the game rules that need no running level by calling static helpers and data types
 * directly and comparing their results with hand-worked values. Each test begins from a reset
 * harness. Only the move and teleport test builds a scene, and it advances the engine once before
 * querying it. The save and settings tests go through the real data directories Application
 * exposes, so they read back what was actually written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that need no game scene: scores, grid indices, moves, graphs, saved progress, settings.</summary>
public class RulesTests
{
    /// <summary>
    /// Runs before every test, giving each one a reset harness.
    /// </summary>
    public RulesTests() => Harness.Fresh();

    [Fact]
    public void ScoreIsBoundedAndRatedInSteps()
    {
        // Ten steps in thirty seconds scores a full 100, while twenty steps in three hundred
        // seconds scores 0.
        var level = new LevelData { MinSteps = 10, MaxSteps = 20, MinTime = 30 };
        Assert.Equal(100f, Utils.GetScore(new UserData { Steps = 10, Duration = 30 }, level, 0));
        Assert.Equal(0f, Utils.GetScore(new UserData { Steps = 20, Duration = 300 }, level, 0));
        // A zero step spread counts as one: the bound is 1 * 30 * 10 + 30 = 330.
        var flat = new LevelData { MinSteps = 5, MaxSteps = 5, MinTime = 30 };
        // The expected value is 100 * 240 / 330, about 72.73, compared to three decimal places
        // because float division will not match it exactly.
        Assert.Equal(100f * (330 - 2 * 60 + 30) / 330f, Utils.GetScore(new UserData { Steps = 6, Duration = 60 }, flat, 0), 3);
        // Rating boundaries are inclusive at 75 and 50: 75 rates 3 but 74.9 rates 2, and 50 rates
        // 2 but 49.9 rates 1.
        Assert.Equal(new[] { 3, 2, 2, 1 }, new[] { 75f, 74.9f, 50f, 49.9f }.Select(Utils.GetRating));
        // Part of a second counts as a whole one, so 61.2 seconds shows as 01:02 and the gap 10.2
        // - 7 = 3.2 shows as 00:04.
        Assert.Equal("01:02", Utils.SecondsToFormat(61.2));
        Assert.Equal("00:04", Utils.SecondsBetweenToFormat(10.2f, 7f));
    }

    [Fact]
    public void GridIndicesAndAxes()
    {
        Assert.Equal(62625251, new Vector3(.5f, 0f, 0f).GetIndex());
        // A drift of 0.0004 still gives the same index, while unit steps along different axes give
        // different ones.
        Assert.Equal(new Vector3(1f, 0f, 0f).GetIndex(), new Vector3(1.0004f, 0f, 0f).GetIndex());
        Assert.NotEqual(new Vector3(0f, 1f, 0f).GetIndex(), new Vector3(0f, 0f, 1f).GetIndex());
        // GetZeroAxis names the single zero component and throws when there is none; GetAxis names
        // the single non-zero component and throws when there are two, also for the direction
        // between two points.
        Assert.Equal(Axis3D.Y, new Vector3(1f, 0f, 1f).GetZeroAxis());
        Assert.Throws<ArgumentException>(() => new Vector3(1f, 1f, 1f).GetZeroAxis());
        Assert.Equal(Axis3D.Z, new Vector3(0f, 0f, 2f).GetAxis());
        Assert.Throws<ArgumentException>(() => new Vector3(1f, 1f, 0f).GetAxis());
        Assert.Throws<ArgumentException>(() => Utils.GetAxis(Vector3.zero, new Vector3(1f, 1f, 0f)));

        // The first edge is given top-down, so SortByAxis swaps its ends to make V1 the lower
        // point (0,1,0), with Middle at (0,1.5,0); the second edge is already ordered and keeps V1
        // at (1,0,0).
        var edges = new[] { new Edge(new Vector3(0f, 2f, 0f), new Vector3(0f, 1f, 0f), null), new Edge(new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), null) };
        edges.SortByAxis();
        Assert.Equal(new Vector3(0f, 1f, 0f), edges[0].V1);
        Assert.Equal(new Vector3(0f, 1.5f, 0f), edges[0].Middle);
        Assert.Equal(new Vector3(1f, 0f, 0f), edges[1].V1);
    }

    [Fact]
    public void MovesPreferAnAxisInTheTappedQuadsPlaneAndTeleportsMatchTheirBlocks()
    {
        OrdinaryQuad tile = null, other = null;
        TeleportQuad teleport = null, far = null;
        Block block = null;
        Harness.Scene(() =>
        {
            var map = Game.Map(0, 0, 0, 0, 0);
            tile = map.GetComponentInChildren<OrdinaryQuad>();
            other = Game.Floor<OrdinaryQuad>("Other", map, 3, 3);
            teleport = Game.Teleport(map, 1, 0);
            far = Game.Teleport(map, 2, 0);
            block = Game.Place(false, "Block", 1, 0);
        });
        Engine.Step();

        // The tile faces up: a turn about the up axis does not lie in its plane, one about x does.
        var across = new Move(new Rotation(Vector3.zero, Vector3.up, 90f), new List<Quad> { tile });
        var along = new Move(new Rotation(Vector3.zero, Vector3.right, 90f), new List<Quad> { tile });
        // Last also holds the tile and its axis also lies flat, yet along is returned, so among
        // fitting moves the earlier one in the list wins.
        var last = new Move(new Rotation(Vector3.zero, Vector3.forward * -1f, 90f), new List<Quad> { other, tile });
        Assert.Same(along, new List<Move> { across, along, last }.GetMoveByQuad(tile));
        // With no move in the tile's plane, a move that only contains the tile is still returned;
        // a quad in no move gives null.
        Assert.Same(across, new List<Move> { across }.GetMoveByQuad(tile));
        Assert.Null(new List<Move> { across }.GetMoveByQuad(other));
        // A destination 0.005 off still picks along while 0.05 off matches nothing, so the match
        // allows a tolerance between those two distances.
        Assert.Same(along, new List<Move> { across, along }.GetMoveByDestination(new Vector3(0f, .005f, 0f)));
        Assert.Null(new List<Move> { across, along }.GetMoveByDestination(new Vector3(0f, .05f, 0f)));

        // Only the teleport at the block's cell (1,0) is listed for it; far at (2,0) is left out.
        var matched = new[] { teleport, far }.MatchToBlocks(block.Components.Blocks);
        Assert.Equal(new[] { teleport }, matched[block]);
    }

    [Fact]
    public void SubgraphsGroupUnitNeighbours()
    {
        // The origin, (1,0,0) and (1,1,0) chain by unit steps, and the two points at x = 3 join
        // each other; (1,0,0) and (3,0,0) are two apart, so they form separate groups.
        var positions = new List<Vector3> { Vector3.zero, new Vector3(3f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(3f, 0f, 1f), new Vector3(1f, 1f, 0f) };
        var groups = Graph.GetSubgraphs(positions);
        Assert.Equal(2, groups.Count);
        Assert.Equal(new[] { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f) }, groups[0]);
        Assert.Equal(new[] { new Vector3(3f, 0f, 0f), new Vector3(3f, 0f, 1f) }, groups[1]);
        // GetSubgraphs empties the list it is given, so a caller that still needs the positions
        // must pass a copy.
        Assert.Empty(positions);
    }

    [Fact]
    public void SavedProgressIsEncryptedAndAnUnreadableFileLoadsAsNull()
    {
        var worlds = new Worlds { List = new List<WorldManifest> { new WorldManifest { Name = "Secret", Price = 1.5f, Status = Status.Play, UserData = new List<UserData> { new UserData { Score = 42f } }, LevelsData = new List<LevelData>() } } };
        // Save returns an empty string here and writes data.dat under the persistent data path.
        Assert.Equal(string.Empty, worlds.Save());
        var path = Path.Combine(Application.persistentDataPath, "data.dat");
        // The world's name is absent from the file text, so the progress is not stored as plain
        // JSON.
        Assert.DoesNotContain("Secret", File.ReadAllText(path));

        var loaded = Worlds.Load();
        Assert.Equal("Secret", loaded.List[0].Name);
        Assert.Equal(Status.Play, loaded.List[0].Status);
        Assert.Equal(42f, loaded.List[0].UserData[0].Score);

        // A file holding foreign text makes Load return null instead of a partial result.
        File.WriteAllText(path, "not the saved progress");
        Assert.Null(Worlds.Load());
        // A missing data directory also makes Load return null.
        Directory.Delete(Application.persistentDataPath, true);
        Assert.Null(Worlds.Load());
    }

    [Fact]
    public void SettingsHaveDefaultsAndPersistThroughPlayerPrefs()
    {
        // Defaults before anything is stored: sound on, Mixed focus, auto focus distance 3 and
        // orthographic size 0.
        Assert.False(Settings.Mute);
        Assert.Equal(CameraController.FocusType.Mixed, Settings.FocusType);
        Assert.Equal(3f, Settings.AutoFocusDistance);
        Assert.Equal(0f, Settings.OrthographicSize);

        Settings.Mute = true;
        // LockFramerate takes effect at once: true sets the target frame rate to 30, and turning
        // it off later sets 120.
        Settings.LockFramerate = true;
        Assert.Equal(30, Application.targetFrameRate);
        Settings.FocusType = CameraController.FocusType.Auto;
        Settings.AutoFocusDistance = 5f;

        var dir = Application.persistentDataPath;
        // After Fresh the stored values read as defaults, and putting the old directory back makes
        // them return, so they are kept with that directory.
        Harness.Fresh();
        Assert.False(Settings.Mute);
        Application.persistentDataPath = dir;
        Assert.True(Settings.Mute);
        Assert.True(Settings.LockFramerate);
        Assert.Equal(CameraController.FocusType.Auto, Settings.FocusType);
        Assert.Equal(5f, Settings.AutoFocusDistance);
        Settings.LockFramerate = false;
        Assert.Equal(120, Application.targetFrameRate);
    }

    [Fact]
    public void WorldsWrapperSavesThePlainListToTheDataPath()
    {
        // The private worlds field is set through Build.Set; Save writes it as plain JSON to
        // data.dat under the data path, not the persistent one.
        var wrapper = Engine.Prefab(() => new GameObject("Worlds")).AddComponent<WorldsWrapper>();
        Build.Set(wrapper, "worlds", new Worlds { List = new List<WorldManifest> { new WorldManifest { Name = "Basics", HelpSteps = 10 } } });
        wrapper.Save();
        var saved = JsonUtility.FromJson<Worlds>(File.ReadAllText(Path.Combine(Application.dataPath, "data.dat")));
        Assert.Equal("Basics", saved.List[0].Name);
        Assert.Equal(10, saved.List[0].HelpSteps);
    }

    [Fact]
    public void AssignOrderNamesQuadsByTypeAndFindsDuplicates()
    {
        // Children in order: Ordinary at x 0, Exit at x 1, Ordinary at x 2, then another Ordinary
        // at x 1 on the exit's spot.
        var map = Engine.Prefab(() =>
        {
            var root = new GameObject("Map");
            foreach (var (type, x) in new[] { (typeof(OrdinaryQuad), 0), (typeof(ExitQuad), 1), (typeof(OrdinaryQuad), 2), (typeof(OrdinaryQuad), 1) })
            {
                var quad = new GameObject("Quad", type);
                quad.transform.SetParent(root.transform);
                quad.transform.position = new Vector3(x, 0f, 0f);
            }
            return root;
        });
        var order = map.AddComponent<AssignOrder>();
        order.Assign();
        // Assign counts each quad type separately in child order, so the exit is ExitQuad (0)
        // while the ordinary quads run 0, 1, 2.
        Assert.Equal(new[] { "OrdinaryQuad (0)", "ExitQuad (0)", "OrdinaryQuad (1)", "OrdinaryQuad (2)" },
            Enumerable.Range(0, 4).Select(i => map.transform.GetChild(i).name));
        // FindDublicates prints the quads that share a position as "A = B", here the exit and the
        // last ordinary quad at x 1; Harness.Output captures that text.
        Assert.Equal("ExitQuad (0) = OrdinaryQuad (2)", Harness.Output(order.FindDublicates).Trim());
    }
}
