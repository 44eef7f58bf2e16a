// Example host: does Unity's part for the game's scripts. It builds the two scenes in code, as the
// scene files would hold them, steps the engine stand-in's player loop, turns the commands read
// from standard input into mouse, key and button events, and prints what changed on the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// The description of each object as last printed, keyed by its hierarchy path, which Screen
    /// compares against. Objects that share a path, such as the three Result children, share one
    /// key, so the last one found is kept.
    /// </summary>
    static Dictionary<string, string> shown = new Dictionary<string, string>();
    /// <summary>
    /// Numbers structures and pieces across all levels of the game scene so that their names stay
    /// distinct: level "1" builds S1, S2 and P1, P2, and level "2" builds S3 to S5 and P3 to P5.
    /// </summary>
    static int count;

    public static void Main()
    {
        Load(0);
        Console.WriteLine(Screen());
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            // Only ArgumentException, which Do and Named throw for a bad name, is caught; its
            // message is printed and the loop goes on.
            try { Do(line); } catch (ArgumentException e) { Console.WriteLine(e.Message); }
            Console.WriteLine(Screen());
        }
    }

    public static void Load(int scene)
    {
        // The list index is the scene number, so LoadLevel(0) builds Menu and LoadLevel(1) builds
        // Play.
        Application.scenes = new List<Action> { Menu, Play };
        Application.LoadLevel(scene);
        // PlayerLoop.Step builds a requested scene only at the end of a frame. The first frame
        // therefore swaps scenes, and the second is the first in which the new scene's scripts get
        // Awake, OnEnable, Start and Update.
        Frames(2);
    }

    public static void Do(string command)
    {
        // A blank line has no first word, so FirstOrDefault gives null and the help text is
        // printed.
        var w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w.FirstOrDefault())
        {
            case "click":
                // The handler is called directly, and then two frames run so that whatever it
                // starts, such as a scene load, takes effect.
                var button = Named(w[1]).GetComponent<Button>() ?? throw new ArgumentException(w[1] + " is no button");
                button.onClick();
                Frames(2);
                break;
            case "escape":
                // Step clears keyDown at the end of each frame, so only one frame's Update sees
                // the key.
                Input.keyDown = KeyCode.Escape;
                Frames(2);
                break;
            case "wait":
                // Seconds become whole frames, truncated: if Time.deltaTime were 0.1, "wait 0.25"
                // would step 2 frames. The invariant culture makes "0.5" parse the same way under
                // any locale.
                Frames((int)(float.Parse(w[1], CultureInfo.InvariantCulture) / Time.deltaTime));
                break;
            case "drag":
                var cell = Named(w[1]).GetComponent<CreatCell>();
                // The word "1" picks ActiveObj1; any other word picks ActiveObj2.
                var end = (w[2] == "1" ? cell.ActiveObj1 : cell.ActiveObj2).transform;
                // If the fourth word is a number, words 3 and 4 are world X and Y. Otherwise they
                // name a structure and its slot child, as in "drag P1 1 S1 A".
                Drag(end, float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                    ? new Vector3(x, float.Parse(w[4], CultureInfo.InvariantCulture), 0)
                    : Named(w[3]).FindChild(w[4]).position);
                break;
            default:
                Console.WriteLine("commands: click BUTTON | drag PIECE 1|2 STRUCTURE A|B | drag PIECE 1|2 X Y | escape | wait SECONDS");
                break;
        }
    }

    /// <summary>
    /// GameObject.Find walks only active branches, so nothing under an inactive panel can be named.
    /// The first match in hierarchy order is used.
    /// </summary>
    static Transform Named(string name) => GameObject.Find(name)?.transform ?? throw new ArgumentException("nothing named " + name + " on screen");

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) PlayerLoop.Step();
    }

    // Press on the end, move over several frames, release.
    public static void Drag(Transform end, Vector3 to)
    {
        var from = end.position;
        // i runs from 0 to 10, so the first held frame lands exactly on the end. Step sends
        // OnMouseDown only on the frame the button goes from up to held, to whatever the ray hits
        // there, and sends OnMouseDrag to that same object on later held frames.
        for (int i = 0; i <= 10; i++) Mouse(Vector3.Lerp(from, to, i / 10f), true);
        // This release frame sends OnMouseUp to the pressed object while the mouse is over the
        // target.
        Mouse(to, false);
    }

    public static void Mouse(Vector3 at, bool held)
    {
        var camera = Camera.main.transform.position;
        // The camera's x and y are taken off: with the camera at (0, 0, -10), the world point (1,
        // -3) becomes (1, -3, 0).
        Input.mousePosition = new Vector3(at.x - camera.x, at.y - camera.y, 0);
        Input.mouseHeld = held;
        // Each call is one frame, and held is compared with the previous frame's value, so a press
        // and a release each need their own call.
        PlayerLoop.Step();
    }

    // The lines of the screen that changed since the last call.
    public static string Screen()
    {
        // Objects with an empty description are left out, so one that had a description before is
        // reported as hidden.
        var now = new Dictionary<string, string>();
        foreach (var g in GameObject.FindObjectsOfType<GameObject>())
        {
            var d = Describe(g);
            if (d != "") now[Path(g.transform)] = d;
        }
        // New or changed lines come first, then a "hidden" line for each path printed before that
        // is now inactive, gone or without a description. The first call prints everything,
        // because shown starts empty.
        var lines = now.Where(p => !shown.TryGetValue(p.Key, out var old) || old != p.Value).Select(p => p.Key + ": " + p.Value)
            .Concat(shown.Keys.Except(now.Keys).Select(k => k + ": hidden")).ToList();
        shown = now;
        return string.Join("\n", lines);
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    static string Describe(GameObject g)
    {
        var d = new List<string>();
        // Line breaks become spaces so that each object keeps to one output line; a null text
        // prints as "".
        if (g.GetComponent<Text>() is Text text) d.Add("\"" + text.text?.Replace("\n", " ") + "\"");
        // Buttons are built on panels and so carry an Image too; the else keeps them from also
        // printing as a panel or a colour.
        if (g.GetComponent<Button>() != null) d.Add("button");
        else if (g.GetComponent<Image>() is Image image)
        {
            // The colour is converted to Color32 so that its three channels print from 0 to 255.
            Color32 c = image.color;
            d.Add(image.color == Color.white ? "panel" : "colour " + c.r + "," + c.g + "," + c.b);
        }
        // Dots reads the child colours in sibling order. An end of three dots sharing one prints
        // "dots oox", because OnMouseUpX moves each dot it reddens to the end.
        if (g.GetComponent<ConnectDots>() != null) d.Add("dots " + Dots(g.transform));
        // The == true comparison also covers an object without StructureSC, where the ?. gives
        // null.
        if (g.GetComponent<StructureSC>()?.Connected == true) d.Add("connected");
        // A slot prints nothing until a script enables its sprite; after that, its colour is
        // named.
        if (g.tag == "BGCell" && g.GetComponent<SpriteRenderer>().enabled) d.Add(Name(g.GetComponent<SpriteRenderer>().color));
        if (g.GetComponent<Animator>()?.state is string state) d.Add("plays " + state);
        if (g.GetComponent<Animation>()?.played is string clip) d.Add("plays " + clip);
        if (g.GetComponent<ConnectedTo>() is ConnectedTo solution) d.Add("solution on " + solution.ConnectedToBG.name);
        return string.Join(", ", d);
    }

    // x a shared dot (red), o a free one (black), + a free one that lights green.
    public static string Dots(Transform end) => string.Concat(end.Cast<Transform>().Select(t => Name(t.GetComponent<SpriteRenderer>().color)[0]))
        .Replace('r', 'x').Replace('b', 'o').Replace('g', '+');

    /// <summary>
    /// Any colour other than red, green or black is named white, which Dots shows as w.
    /// </summary>
    static string Name(Color c) => c == Color.red ? "red" : c == Color.green ? "green" : c == Color.black ? "black" : "white";

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        // The parent setter keeps the world position, so the local position is set after parenting
        // to place the object relative to its parent.
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Panel(string name, Transform parent)
    {
        var g = Obj(name, parent);
        g.AddComponent<Image>();
        return g;
    }

    static Text Label(string name, Transform parent) => Obj(name, parent).AddComponent<Text>();

    /// <summary>
    /// The panel carries script T and a Button whose onClick is the handler bound to that same
    /// script instance; the script is returned so the caller can fill in its fields.
    /// </summary>
    static T Button<T>(string name, Transform parent, Func<T, Action> handler) where T : Component, new()
    {
        var g = Panel(name, parent);
        var script = g.AddComponent<T>();
        g.AddComponent<Button>().onClick = handler(script);
        return script;
    }

    static AudioSource MainCamera()
    {
        // The tag MainCamera lets Camera.main find it, and Mouse subtracts its position.
        var camera = Obj("Camera", null, 0, 0, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Obj("MouseUp", null).AddComponent<AudioSource>();
        // The Clicked source is returned and given to Next and Back as their click sound.
        return Obj("Clicked", null).AddComponent<AudioSource>();
    }

    // The loading overlay, whose state ends in the event that it names.
    static LoadLevel Overlay(Transform canvas, string state, string message)
    {
        var g = Panel("Loading", canvas);
        // Once this animator is pending in the named state and 1 second of frame time has passed,
        // Step sends the message to the scripts on this object, LoadLevel among them.
        g.AddComponent<Animator>().events[state] = (1f, message);
        return g.AddComponent<LoadLevel>();
    }

    // Scene 0, the menu.
    static void Menu()
    {
        MainCamera();
        var canvas = Obj("Canvas", null).transform;
        var settings = Panel("SettingsPanel", canvas);
        Button<QuitOk>("Close", settings.transform, q => q.ButtonDownSettings).Mssg = settings;
        var play = Button<StartLoading>("Play", canvas, s => s.ButtonDown);
        var open = Button<StartLoading>("Settings", canvas, s => s.SettingsButton);
        Button<QuitOk>("Quit", canvas, q => q.ButtonDownQuit);
        // Play and Settings share one overlay and one settings panel.
        play.Loading = open.Loading = Overlay(canvas, "Loading", "LoadNextLevel").gameObject;
        play.Settings = open.Settings = settings;
        // These are built active and hidden last; while they are inactive, Screen and Find skip
        // them and everything under them.
        settings.SetActive(false);
        play.Loading.SetActive(false);
    }

    // Scene 1, the game.
    static void Play()
    {
        // The count is reset so that each load of the game scene names structures from S1 again.
        count = 0;
        var clicked = MainCamera();
        var canvas = Obj("Canvas", null).transform;
        var m = Obj("Manager", null).AddComponent<Manager1>();
        m.BGColors = new Color32[] { new Color32(30, 30, 60, 255), new Color32(60, 20, 40, 255), new Color32(20, 60, 40, 255) };
        m.LevelInt = 2;
        var bg = Panel("BG", canvas);
        bg.GetComponent<Image>().color = m.BGColors[0];
        m.BG = bg.transform;
        m.LevelTxt = Label("LevelTxt", canvas);
        m.CellCountTxt = Label("CellCountTxt", canvas);
        m.ConnectionsTxt = Label("ConnectionsTxt", canvas);
        m.StatusTxt = Label("StatusTxt", canvas);
        m.BigResults = Panel("BigResults", canvas).transform;
        m.BigResults.gameObject.AddComponent<AudioSource>();
        for (int i = 0; i < 3; i++)
        {
            var result = Obj("Result", m.BigResults);
            result.tag = "Result";
            result.AddComponent<Animator>();
        }
        m.BigResultTxt = Label("BigResultTxt", m.BigResults);
        var hint = Button<Hint>("Hint", canvas, h => h.ButtonDown);
        // Next is a child of BigResults, so it shows and hides along with it.
        var next = Button<NEXtBACk>("Next", m.BigResults, n => n.ButtonDown);
        var back = Button<NEXtBACk>("Back", canvas, n => n.ButtonDown);
        m.Next = next.transform;
        m.Rate = Button<Rate>("Rate", canvas, r => r.ButtonDown).transform;
        Button<Reset>("Reset", canvas, r => r.ResetLevel);
        Button<QuitOk>("Menu", canvas, q => q.BacktoMain);
        m.HowToPPlay = Panel("HowToPPlay", canvas).transform;
        hint.MssgP = Panel("HintMssg", canvas).transform;
        hint.MssgP.gameObject.AddComponent<Animator>();
        hint.Mssg = Label("Mssg", hint.MssgP);
        Button<QuitOk>("OK", hint.MssgP, q => q.ButtonDown).Mssg = hint.MssgP.gameObject;
        hint.Back = back.transform;
        hint.Results = m.BigResults;
        hint.manager = m;
        hint.TimeToHintInMins = 0.05f;
        foreach (var b in new[] { next, back })
        {
            b.HintSc = hint;
            b.manager = m;
            b.ClickedFX = clicked;
        }
        var loading = Overlay(canvas, "FadeOut", "FadeOut");
        m.Loading = loading.gameObject;
        loading.manager = m;
        m.Levels = hint.Levels = next.Levels = loading.Levels = Obj("Levels", null).transform;
        Level(m, "1", 1, 2, 1, 2);
        Level(m, "2", 1, 2, 2, 3, 1, 1);
        foreach (var t in new[] { m.BigResults, m.Next, back.transform, m.Rate, m.HowToPPlay, hint.MssgP })
            t.gameObject.SetActive(false);
    }

    // A row of upright structures with one piece for each, its dots given top and bottom; the ends
    // of neighbouring structures overlap and share their dots. The pieces wait below the row, and
    // the solution holds each piece as it sits on its structure, top end on slot A.
    static void Level(Manager1 m, string name, params int[] dots)
    {
        var level = Obj(name, m.Levels);
        level.AddComponent<LevelStart>().manager = m;
        // After 1 second in LevelOut, DisableObject is sent to the level's scripts.
        level.AddComponent<Animator>().events["LevelOut"] = (1f, "DisableObject");
        var cells = Obj("Cells", level.transform).transform;
        var structures = Obj("Structure", level.transform).transform;
        var solution = Obj("Solution", level.transform);
        solution.AddComponent<FiXSol>().Fix = true;
        BGSides top = null, bottom = null;
        for (int i = 0; i < dots.Length / 2; i++)
        {
            count++;
            // This centres the row on 0: two structures sit at x -0.5 and 0.5, and three at -1, 0
            // and 1.
            float x = i - (dots.Length / 2 - 1) / 2f;
            var s = Obj("S" + count, structures, x, 0, 0.5f);
            s.AddComponent<StructureSC>();
            s.AddComponent<Animator>();
            s.AddComponent<SpriteRenderer>();
            // Each side links both ways to the side at the same height on the previous structure,
            // top to top and bottom to bottom; the first structure's sides get no link.
            top = Side(s.transform, "2", 0.5f, top);
            bottom = Side(s.transform, "1", -0.5f, bottom);
            Slot(s.transform, "A", 0.5f);
            Slot(s.transform, "B", -0.5f);
            // The pieces wait at y -3, spaced twice as far apart as the structures, so two pieces
            // sit at x -1 and 1.
            var piece = Piece(cells, "P" + count, dots[2 * i], dots[2 * i + 1], new Vector3(2 * x, -3, 0));
            // The copy takes the piece's ends and dots with it, is moved onto its structure, and
            // records that structure in BGConnected.
            var copy = (GameObject)GameObject.Instantiate(piece.gameObject);
            copy.transform.parent = solution.transform;
            copy.transform.position = s.transform.position;
            copy.GetComponent<CreatCell>().BGConnected = s.transform;
        }
        level.SetActive(false);
    }

    static void Slot(Transform structure, string name, float y)
    {
        var slot = Obj(name, structure, 0, y, 0);
        slot.tag = "BGCell";
        slot.layer = LayerMask.NameToLayer("BGCells");
        slot.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.1f);
        slot.AddComponent<SpriteRenderer>().enabled = false;
        slot.AddComponent<Animator>();
        slot.AddComponent<Animation>();
    }

    static BGSides Side(Transform structure, string name, float y, BGSides neighbour)
    {
        var side = Obj(name, structure, 0, y, 0);
        side.tag = "Sides";
        var sides = side.AddComponent<BGSides>();
        if (neighbour != null)
        {
            sides.ConnectedTo.Add(neighbour.transform);
            neighbour.ConnectedTo.Add(side.transform);
        }
        return sides;
    }

    // A piece with its ends: board ends hold Dots and ConnectDots, free ones DotsSc.
    public static CreatCell Piece(Transform parent, string name, int dots1, int dots2, Vector3 at, bool dotsSc = false)
    {
        var piece = Obj(name, parent, at.x, at.y, at.z);
        piece.layer = LayerMask.NameToLayer("Cells");
        // The piece stays kinematic until a drag frees it; ConnectDots.OnMouseUpX sets this back
        // on release.
        piece.AddComponent<Rigidbody>().isKinematic = true;
        piece.AddComponent<Animator>();
        var cell = piece.AddComponent<CreatCell>();
        cell.DotNum1 = dots1;
        cell.DotNum2 = dots2;
        var dotsP = Obj("DotsP", piece.transform).transform;
        cell.ActiveObj1 = End(cell, dotsP, "1", 0.5f, dotsSc);
        cell.ActiveObj2 = End(cell, dotsP, "2", -0.5f, dotsSc);
        var circle = Obj("CellCirc", piece.transform).transform;
        for (int i = 0; i < 3; i++) Obj("Circ", circle).AddComponent<Animator>();
        return cell;
    }

    static GameObject End(CreatCell cell, Transform dotsP, string name, float y, bool dotsSc)
    {
        var end = Obj(name, dotsP, 0, y, 0);
        end.layer = LayerMask.NameToLayer("Dots");
        end.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.6f, 1);
        end.AddComponent<Rigidbody>();
        // Both scripts get parentCell and ParentCell, which ConnectDots reads on release.
        var connect = dotsSc ? end.AddComponent<DotsSc>() : end.AddComponent<ConnectDots>();
        connect.parentCell = cell;
        connect.ParentCell = cell.transform;
        if (!dotsSc)
        {
            var drag = end.AddComponent<Dots>();
            drag.parentCell = drag.Body = cell.transform;
        }
        return end;
    }
}
