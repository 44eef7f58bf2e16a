/*
 * Drives the game through its scenes the way a player would and checks what the scripts leave
 * behind. Each fact loads a scene by index after clearing PlayerPrefs and seeding "LevelNumber",
 * then feeds input through Game.Do, Game.Mouse and PlayerLoop.Step. It reads back texts, animator
 * states, dot marks and PlayerPrefs. Helpers such as Play, Solve, Slot and End turn scene names
 * into transforms, so each fact reads as a list of moves. Input, Application, PlayerPrefs and the
 * scene's objects are all static, so every fact starts by loading a scene and no two may run at
 * once.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each thing a player does, then the rules those rest on; each starts from a freshly
// loaded scene with PlayerPrefs cleared, and the engine's state is static, so they run in turn.
public class GameTests
{
    /// <summary>
    /// Clears earlier facts' saved values, then stores the level to show before the scene is made,
    /// so it is already in place when the scene's objects start.
    /// </summary>
    static void Load(int scene, int level = 1)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("LevelNumber", level);
        Game.Load(scene);
    }

    // The game scene with the level shown.
    static void Play(int level = 1)
    {
        Load(1, level);
        // The level stays hidden while the loading animation runs; StartLevel shows it switched on
        // only after this wait.
        Game.Do("wait 1.1");
    }

    /// <summary>
    /// Drops end 1 of each piece Pn on slot A of structure Sn, the right place in the levels used
    /// here; for example, "P3" becomes "drag P3 1 S3 A".
    /// </summary>
    static void Solve(params string[] pieces)
    {
        foreach (var p in pieces) Game.Do("drag " + p + " 1 S" + p.Substring(1) + " A");
    }

    static GameObject Find(string name) => GameObject.Find(name);
    static T Get<T>(string name) => Find(name).GetComponent<T>();
    static string Text(string name) => Get<Text>(name).text;
    /// <summary>
    /// Levels are the children of "Levels", named by their number.
    /// </summary>
    static Transform Level(string name) => Find("Levels").transform.FindChild(name);
    /// <summary>
    /// End 1 is ActiveObj1; any other number gives ActiveObj2.
    /// </summary>
    static Transform End(string piece, int end) => (end == 1 ? Get<CreatCell>(piece).ActiveObj1 : Get<CreatCell>(piece).ActiveObj2).transform;
    /// <summary>
    /// One character for each dot of that end, as the assertions read it; for example, P1's second
    /// end has two dots, so it reads "xx" or "oo".
    /// </summary>
    static string Dots(string piece, int end) => Game.Dots(End(piece, end));
    static Transform Slot(string structure, string slot) => Find(structure).transform.FindChild(slot);

    [Fact]
    public void MainMenu()
    {
        Load(0);
        Game.Do("click Settings");
        Assert.NotNull(Find("SettingsPanel"));
        Game.Do("click Close");
        Assert.Null(Find("SettingsPanel"));
        Game.Do("click Quit");
        Assert.True(Application.quit);
        // quit is static and no load clears it, so it is reset here before later steps or facts.
        Application.quit = false;
        Game.Do("click Play");
        Assert.Equal("Loading", Get<Animator>("Loading").state);
        // LoadLevel only queues the index; the scene changes once the loading wait has passed and
        // the frame ends.
        Assert.Equal(0, Application.loadedLevel);
        Game.Do("wait 1");
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotNull(Find("Manager"));
    }

    [Fact]
    public void StartLevel()
    {
        // No level is stored, so GetInt gives 0, yet the scene still shows Level 1.
        PlayerPrefs.DeleteAll();
        Game.Load(1);
        Assert.Equal("Level 1", Text("LevelTxt"));
        Assert.Equal("Cell Count: 2", Text("CellCountTxt"));
        Assert.Equal("Connections: 0", Text("ConnectionsTxt"));
        Assert.Equal("INCOMPLETE", Text("StatusTxt"));
        Assert.False(Level("1").gameObject.activeSelf);
        Game.Do("wait 1.1");
        Assert.True(Level("1").gameObject.activeSelf);
        Assert.False(Level("2").gameObject.activeSelf);
        Assert.Null(Find("Loading"));
        Assert.NotNull(Find("HowToPPlay"));
        Assert.Equal("LevelIn", Level("1").GetComponent<Animator>().state);
        Assert.InRange(Get<Manager1>("Manager").LevelTimer, 0, 0.5f);
    }

    [Fact]
    public void PlacePiece()
    {
        Play();
        // Press on the end, pass over S2's slot, then hold over S1's: only the slot under the
        // pointer keeps its renderer on, and it is green where the piece fits.
        Game.Mouse(End("P1", 1).position, true);
        Game.Mouse(Slot("S2", "A").position, true);
        Game.Mouse(Slot("S1", "A").position, true);
        Assert.False(Slot("S2", "A").GetComponent<SpriteRenderer>().enabled);
        Assert.True(Slot("S1", "A").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(Color.green, Slot("S1", "A").GetComponent<SpriteRenderer>().color);
        Game.Mouse(Slot("S1", "A").position, false);
        Assert.True(Get<StructureSC>("S1").Connected);
        Assert.Equal(Find("S1").transform.position, Find("P1").transform.position);
        // Each side of the structure records which point it took: side "2" holds end 1 with point
        // 1, and side "1" gets point 2.
        var top = Find("S1").transform.FindChild("2").GetComponent<BGSides>();
        Assert.Equal(End("P1", 1), top.ConnectedDotSide);
        Assert.Equal(new[] { 1 }, top.MyPoint);
        Assert.Equal(new[] { 2 }, Find("S1").transform.FindChild("1").GetComponent<BGSides>().MyPoint);
        Assert.Equal("Connections: 1", Text("ConnectionsTxt"));

        // S1's slot is already taken, so hovering P2 over it turns it red; the pointer then passes
        // an empty spot on its way to S2.
        Game.Mouse(End("P2", 1).position, true);
        Game.Mouse(Slot("S1", "A").position, true);
        Assert.Equal(Color.red, Slot("S1", "A").GetComponent<SpriteRenderer>().color);
        Game.Mouse(new Vector3(0, 2, 0), true);
        Game.Mouse(Slot("S2", "A").position, true);
        Game.Mouse(Slot("S2", "A").position, false);
        // With both pieces placed, every dot of both pieces is marked.
        Assert.Equal(("x", "xx", "x", "xx"), (Dots("P1", 1), Dots("P1", 2), Dots("P2", 1), Dots("P2", 2)));
        Assert.Equal("Connections: 2", Text("ConnectionsTxt"));
    }

    [Fact]
    public void LiftPiece()
    {
        Play();
        Solve("P1", "P2");
        Assert.NotNull(Find("BigResults"));
        // Dropping on an empty spot lifts P1 off: the structure and both its sides let go, and the
        // marks return to the free state.
        Game.Do("drag P1 1 -3 3");
        Assert.False(Get<StructureSC>("S1").Connected);
        Assert.All(new[] { "1", "2" }, side => Assert.Null(Find("S1").transform.FindChild(side).GetComponent<BGSides>().ConnectedDotSide));
        Assert.Equal(("o", "oo", "o", "oo"), (Dots("P1", 1), Dots("P1", 2), Dots("P2", 1), Dots("P2", 2)));
        Assert.Equal("Connections: 1", Text("ConnectionsTxt"));
        // The results panel leaves half a second after the level stops being complete.
        Game.Do("wait 0.5");
        Assert.Null(Find("BigResults"));

        // Put back while the panel waves out again, the count still starts from nothing.
        Solve("P1");
        Game.Do("drag P1 1 -3 3");
        // Dropped by position rather than by name, the piece goes back onto S1 and the count rises
        // from 1 to 2.
        DragTo(End("P1", 1).position, Slot("S1", "A").position);
        Assert.Equal("Connections: 2", Text("ConnectionsTxt"));
    }

    [Fact]
    public void JudgeLevel()
    {
        Play();
        Solve("P1", "P2");
        Assert.Equal("Success", Text("StatusTxt"));
        Assert.Equal("COMPLETED", Text("BigResultTxt"));
        Assert.Equal("WaveCell", Get<Animator>("Result").state);
        Assert.True(Get<AudioSource>("BigResults").played);
        Assert.NotNull(Find("Next"));
        // On level 1 the Next button is shown and no Rate button appears, unlike the level-2
        // finish in Rate.
        Game.Do("wait 1.5");
        Assert.Null(Find("Rate"));
    }

    [Fact]
    public void NextLevel()
    {
        Play();
        // Waiting three seconds makes the hint available, so Hint and Back run their real path
        // before the level changes.
        Game.Do("wait 3");
        Game.Do("click Hint");
        Game.Do("click Back");
        Solve("P1", "P2");
        Game.Do("click Next");
        Assert.Equal(2, PlayerPrefs.GetInt("LevelNumber"));
        Assert.Equal("LevelOut", Level("1").GetComponent<Animator>().state);
        Assert.Equal("Level 2", Text("LevelTxt"));
        Assert.Equal("Cell Count: 3", Text("CellCountTxt"));
        // Moving on empties the hints gathered for the old level.
        Assert.Empty(Get<Hint>("Hint").HintsTrans);
        Assert.Null(Find("BigResults"));
        Assert.True(Level("2").gameObject.activeSelf);
        Game.Do("wait 1");
        // The old level is switched off only after its LevelOut animation has had a second.
        Assert.False(Level("1").gameObject.activeSelf);
    }

    [Fact]
    public void Hint()
    {
        Play();
        Game.Do("click Hint");
        // After the 1.1 second start, two seconds of the hint wait remain.
        Assert.Equal("Hint will be available in \n0 Min 2 Sec", Text("Mssg"));
        Assert.Equal("MssgAnimi", Get<Animator>("HintMssg").state);
        Game.Do("click OK");
        Assert.Equal("MssgAnimiOut", Get<Animator>("HintMssg").state);
        Game.Do("wait 3");
        Game.Do("click Hint");
        // One solution piece is shown per hint, and its target structure plays "SolDot".
        var shown = Level("1").FindChild("Solution").Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
        Assert.Single(shown);
        Assert.Equal("SolDot", shown[0].GetComponent<ConnectedTo>().ConnectedToBG.GetComponent<Animator>().state);
        Assert.Equal("CapsulOut", Get<Animator>("P1").state);
        Game.Do("click Back");
        Assert.Equal("CapsulIn", Get<Animator>("P2").state);
        Assert.False(shown[0].gameObject.activeSelf);
        Assert.Null(Find("Back"));
        Assert.False(Get<Animator>("S1").enabled);
        // After Back the level timer is near zero again, so the next hint has to wait its full
        // time.
        Assert.InRange(Get<Manager1>("Manager").LevelTimer, 0, 0.1f);
    }

    [Fact]
    public void BackgroundColour()
    {
        Play();
        var manager = Get<Manager1>("Manager");
        Solve("P1", "P2");
        Game.Do("wait 2");
        // Compared as Color32: the conversion rounds each channel to a byte, so the faded float
        // colour can match the palette exactly.
        Assert.Equal(manager.BGColors[0], (Color32)Get<Image>("BG").color);
        Game.Do("click Next");
        Game.Do("wait 1");
        // One second after Next the fade to the second colour is still under way; it is done 0.8
        // seconds later.
        Assert.NotEqual(manager.BGColors[1], (Color32)Get<Image>("BG").color);
        Game.Do("wait 0.8");
        Assert.Equal(manager.BGColors[1], (Color32)Get<Image>("BG").color);
        Assert.Equal(5, manager.LevelInt);
    }

    [Fact]
    public void BackToMenu()
    {
        Play();
        // The Escape key alone leaves the game scene for the menu, scene 0.
        Game.Do("escape");
        Assert.Equal(0, Application.loadedLevel);
        Assert.NotNull(Find("Play"));
        Play();
        Game.Do("click Menu");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void ResetLevel()
    {
        Play(2);
        var start = Find("P3").transform.position;
        Solve("P3");
        // Reset replays the same level: after its 1.1 second load the piece is free and back where
        // it started.
        Game.Do("click Reset");
        Game.Do("wait 1.1");
        Assert.Equal("Level 2", Text("LevelTxt"));
        Assert.False(Get<StructureSC>("S3").Connected);
        Assert.Equal(start, Find("P3").transform.position);
    }

    [Fact]
    public void Rate()
    {
        Play(2);
        Solve("P3", "P4", "P5");
        Assert.Null(Find("Next"));
        Game.Do("wait 1.3");
        // OpenURL only prints, so the console is captured to see the address. It is restored
        // before the assertion so a failure still leaves later output visible.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Game.Do("click Rate");
        Console.SetOut(console);
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.cell", output.ToString());
    }

    // Free ends: X (1, 1 dots), Y (3, 1) and Z (2, 1); each drop is off the centre of the end under
    // it, so that the end below can still be pressed.
    [Fact]
    public void DropEndOnEnd()
    {
        Load(1);
        var x = Game.Piece(null, "X", 1, 1, new Vector3(0, 3, 0), true);
        var y = Game.Piece(null, "Y", 3, 1, new Vector3(3, 3, 0), true);
        Game.Piece(null, "Z", 2, 1, new Vector3(6, 3, 0), true);
        // One step lets the new pieces run their first frame before any input reaches them.
        PlayerLoop.Step();
        // X's end is pressed, passes over Z and is held over Y; both ends under the drag then show
        // "+" on every dot.
        Game.Mouse(new Vector3(0, 3.5f, 0), true);
        Game.Mouse(new Vector3(6.4f, 3.5f, 0), true);
        Game.Mouse(new Vector3(3.4f, 3.5f, 0), true);
        Assert.Equal(("+", "+++"), (Dots("X", 1), Dots("Y", 1)));
        Game.Mouse(new Vector3(3.4f, 3.5f, 0), false);
        // The drop links X's one dot to one of Y's three, so each end marks only the dots in use.
        Assert.Equal(("x", "oox"), (Dots("X", 1), Dots("Y", 1)));

        DragTo(new Vector3(2.7f, 3.5f, 0), new Vector3(6.4f, 3.5f, 0));
        Assert.Equal(("xxx", "xx"), (Dots("Y", 1), Dots("Z", 1)));
        // Lifting X frees its dot, while Y keeps the two dots it shares with Z.
        DragTo(new Vector3(0, 2.5f, 0), new Vector3(0, 0, 0));
        Assert.Equal(("o", "oxx"), (Dots("X", 1), Dots("Y", 1)));
        DragTo(new Vector3(6.8f, 3.5f, 0), new Vector3(9, 0, 0));
        Assert.Equal(("ooo", "oo"), (Dots("Y", 1), Dots("Z", 1)));
        // Once every link is gone, Y's end again offers all three of its dots.
        Assert.Equal(3, y.ActiveObj1.GetComponent<ConnectDots>().AvailableDots);
    }

    static void DragTo(Vector3 from, Vector3 to)
    {
        Game.Mouse(from, true);
        Game.Mouse(to, true);
        Game.Mouse(to, false);
    }

    [Fact]
    public void FreezeSolution()
    {
        Play();
        var solution = Level("1").FindChild("Solution");
        Assert.False(solution.GetComponent<FiXSol>().Fix);
        Assert.Equal(new[] { "DotsP", "DotsP" }, solution.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new[] { "S1", "S2" }, solution.Cast<Transform>().Select(t => t.GetComponent<ConnectedTo>().ConnectedToBG.name));
        foreach (Transform dotsP in solution)
        {
            Assert.False(dotsP.gameObject.activeSelf);
            foreach (Transform end in dotsP)
            {
                Assert.Null(end.GetComponent<Dots>());
                Assert.Null(end.GetComponent<ConnectDots>());
                Assert.Null(end.GetComponent<BoxCollider>());
                // Solution dots are faded white and carry no Dots, ConnectDots or BoxCollider, so
                // a raycast can never pick them.
                Assert.All(end.Cast<Transform>(), d => Assert.Equal(new Color32(255, 255, 255, 150), (Color32)d.GetComponent<SpriteRenderer>().color));
            }
        }
    }

    [Fact]
    public void RandomPiece()
    {
        Load(1);
        var prefabs = new GameObject("Prefabs");
        // The template sits under an inactive parent and is itself disabled, so only the copy that
        // createPuzzle makes runs.
        prefabs.SetActive(false);
        var prefab = Game.Piece(prefabs.transform, "CellSPref", 1, 0, new Vector3(5, 5, 0));
        prefab.enabled = false;
        var puzzle = new GameObject("Puzzle").AddComponent<createPuzzle>();
        puzzle.CellSPref = prefab.transform;
        puzzle.CellSP = new GameObject("CellSP").transform;
        // The copy is read after two steps. The prefab's second end stays empty, so the random
        // dots are built on the copy alone.
        PlayerLoop.Step();
        PlayerLoop.Step();
        var copy = puzzle.CellSP.GetChild(0).GetComponent<CreatCell>();
        Assert.Equal(Vector3.zero, copy.transform.position);
        // The copy's second end gets between one and three dots, and both its children and its
        // Dots count match that number.
        Assert.InRange(copy.DotNum2, 1, 3);
        Assert.Equal(copy.DotNum2, copy.ActiveObj2.transform.childCount);
        Assert.Equal(copy.DotNum2, copy.ActiveObj2.GetComponent<Dots>().DotCount);
        Assert.Equal(1, copy.ActiveObj1.transform.childCount);
        Assert.Equal(0, prefab.ActiveObj2.transform.childCount);
    }

    [Fact]
    public void WrongPlacementIsIncomplete()
    {
        Play();
        // P2's second end in S2 is a wrong fit: the level stays incomplete, and only the sides
        // that don't match play "WrongConnection".
        Game.Do("drag P1 1 S1 A");
        Game.Do("drag P2 2 S2 A");
        Assert.Equal("INCOMPLETE", Text("BigResultTxt"));
        Assert.Equal("INCOMPLETE", Text("StatusTxt"));
        Assert.Equal("WrongConnection", Slot("S1", "B").GetComponent<Animation>().played);
        Assert.Equal("WrongConnection", Slot("S2", "A").GetComponent<Animation>().played);
        Assert.Null(Slot("S1", "A").GetComponent<Animation>().played);
        Assert.Null(Find("Next"));
    }

    [Fact]
    public void NextNeverPassesLastLevel()
    {
        Play(2);
        var manager = Get<Manager1>("Manager");
        // The panel and Next are switched on by hand on the last level, so clicking Next must
        // leave the stored level at 2.
        manager.BigResults.gameObject.SetActive(true);
        manager.Next.gameObject.SetActive(true);
        Game.Do("click Next");
        Assert.Equal(2, PlayerPrefs.GetInt("LevelNumber"));
        Assert.Equal("Level 2", Text("LevelTxt"));
    }
}
