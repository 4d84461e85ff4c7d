/*
 * Reads commands from standard input and turns them into input for the engine. Main registers
 * three scenes on a 1080 by 1920 screen and loads Start. It then loops until "quit", end of input
 * or Engine.QuitRequested. Run splits each line into a verb and one argument, also parsed as a
 * number, and steps two frames after each input so its effects are visible to the next command.
 * Play steers a finger under the ball frame by frame, and Show prints what is on screen. Both
 * click and Show find buttons through Buttons and Caption, so a button can be named by its object
 * name or its text.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The start: plays the Unity player's part. It registers the scene builders, loads the title scene, then
// reads typed commands, one a line, and passes them in as taps, keys and frames.
public static class Program
{
    public static void Main()
    {
        Register();
        Engine.PrefsFile = "retro.prefs";
        Engine.LoadScene("Start");
        // Runs two frames before the first prompt, as every input command below does after acting.
        Engine.Step(2);
        // The prompt is written only for a keyboard, so piped command files give output without
        // prompts.
        bool terminal = !Console.IsInputRedirected;
        while (!Engine.QuitRequested)
        {
            if (terminal)
                Console.Write("> ");
            string line = Console.ReadLine();
            // Null means input has ended, for example at the end of a piped file, and it ends the
            // loop the same way as "quit".
            if (line == null || line.Trim() == "quit")
                break;
            Run(line);
        }
    }

    public static void Register()
    {
        Engine.SetScreen(1080, 1920);
        Engine.AddScene("Start", StartScene.Create);
        Engine.AddScene("Map", MapScene.Create);
        Engine.AddScene("Game", GameScene.Create);
    }

    public static void Run(string line)
    {
        // Splits into at most two parts, so "click Level 1" keeps "Level 1" whole as the argument.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        // A failed parse leaves number at 0. Invariant culture makes "1.5" read the same on every
        // machine.
        float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
        // A blank line leaves no entries, so FirstOrDefault gives null and the case below returns.
        switch (words.FirstOrDefault())
        {
            case null:
                return;
            case "click":
                // Takes the first active button whose object name or caption text equals the
                // argument.
                Button button = Buttons().FirstOrDefault(b => b.name == argument || Caption(b) == argument);
                if (button == null)
                    Console.WriteLine("no button '" + argument + "' on screen");
                else if (!Engine.Click(button))
                    Console.WriteLine("'" + argument + "' cannot be tapped now");
                Engine.Step(2);
                return;
            case "touch":
                Engine.Touch(number);
                Engine.Step(2);
                return;
            case "release":
                Engine.Release();
                Engine.Step(2);
                return;
            case "key":
                // The parse is case-sensitive, and a numeric string such as "5" also succeeds, as
                // the enum value 5.
                if (Enum.TryParse(argument, out KeyCode key))
                    Engine.Key(key);
                else
                    Console.WriteLine("unknown key '" + argument + "'; keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))));
                Engine.Step(2);
                return;
            case "wait":
                // Converts seconds to frames at 60 a second, so "wait 1.5" steps 90 frames;
                // fractions of a frame are cut off.
                Engine.Step((int)(number * 60));
                return;
            case "play":
                Play((int)(number * 60));
                return;
            case "show":
                Show();
                return;
            case "prefs":
                foreach (var pref in Engine.Prefs)
                    Console.WriteLine(pref.Key + " = " + pref.Value);
                return;
            default:
                Console.WriteLine("unknown command '" + line.Trim() + "'; commands: click LABEL, touch X, release, key NAME, wait SECONDS, play SECONDS, show, prefs, quit");
                return;
        }
    }

    // launches the ball if it waits, then keeps a finger near the ball, a little off its centre, until the level ends
    static void Play(int frames)
    {
        GameManager game = GameManager.Instance;
        if (game == null)
        {
            Console.WriteLine("no level on screen");
            return;
        }
        // GameManager.Update starts the ball only on a touch in phase Ended. The touch and the
        // release are therefore one frame apart.
        if (game.CurrentGameState == GameManager.GameState.NONE)
        {
            Engine.Touch(Screen.width / 2f);
            Engine.Step(1);
            Engine.Release();
            Engine.Step(1);
        }
        Camera camera = Camera.main;
        // This is the width of the orthographic view: height (2 × size) times aspect. For example,
        // size 5 on 1080 by 1920 gives 10 × 0.5625 = 5.625 units.
        float worldWidth = 2 * camera.orthographicSize * Screen.width / Screen.height;
        for (int frame = 0; frame < frames && !Engine.QuitRequested; frame++)
        {
            GameManager.GameState state = game.CurrentGameState;
            // The loop stops once the level is won, lost, paused or reset to NONE.
            if (state != GameManager.GameState.Playing && state != GameManager.GameState.PreWin)
                break;
            // A ±0.2 swing flips every 90 frames, and a shift of -0.1, 0 or +0.1 changes every
            // 400. At frame 100: 100/90 = 1 gives -0.2, and 100/400 = 0 gives -0.1, so the total
            // is -0.3.
            float offset = (frame / 90 % 2 == 0 ? 0.2f : -0.2f) + (frame / 400 % 3 - 1) * 0.1f;
            float x = UnityEngine.Object.FindObjectOfType<BallScript>().transform.position.x + offset;
            // Maps the world x back to pixels. An x equal to the camera's x gives 0.5 × 1080 =
            // 540.
            Engine.Touch(((x - camera.transform.position.x) / worldWidth + 0.5f) * Screen.width);
            Engine.Step(1);
        }
        Engine.Release();
        Engine.Step(1);
        // The game is a Unity object, so this check is false once it has been destroyed, for
        // example by a scene change during play.
        if (game != null)
            Console.WriteLine("state " + game.CurrentGameState + ", score " + game.Score + ", moves " + LevelsManager.Instance.LimitLevel
                + ", bricks " + game.bricksNumber + "/" + game.startBricks);
    }

    static void Show()
    {
        Console.WriteLine("scene " + Engine.SceneName);
        // Objects whose parent is a button are left out; their text and images show in the button
        // line instead.
        var shown = Engine.Objects.Where(o => o.activeInHierarchy && o.transform.parent?.GetComponent<Button>() == null).ToList();
        foreach (GameObject go in shown)
        {
            // Uses a Text first and falls back to TextMeshPro. Newlines are flattened so each
            // object stays on one line.
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text;
            if (!string.IsNullOrEmpty(text))
                Console.WriteLine("  " + go.name + ": " + text.Replace("\n", " "));
        }
        // Buttons are excluded here even if they have an Image, since they are listed on their own
        // below.
        string images = string.Join(", ", shown.Where(o => o.GetComponent<Image>() != null && o.GetComponent<Button>() == null).Select(o => o.name));
        if (images.Length > 0)
            Console.WriteLine("  images: " + images);
        Console.WriteLine("  buttons: " + string.Join(", ", Buttons().Select(b => b.name + (string.IsNullOrEmpty(Caption(b)) ? "" : " (" + Caption(b) + ")")
            + Marks(b) + (Engine.Clickable(b) ? "" : " [off]"))));
    }

    // what a button shows beside its text: its active child images, e.g. a level's stars or a bought booster's check
    static string Marks(Button button)
    {
        // Skips Text children, which form the caption, and children that are switched off.
        // Children named A and B give " [A B]".
        var marks = button.transform.Cast<Transform>().Where(c => c.gameObject.activeSelf && c.GetComponent<Text>() == null).Select(c => c.name).ToList();
        return marks.Count > 0 ? " [" + string.Join(" ", marks) + "]" : "";
    }

    static System.Collections.Generic.IEnumerable<Button> Buttons() =>
        Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Button>()).Where(b => b != null);

    /// <summary>
    /// Null for a button with no active Text below it; Show then prints only the name.
    /// </summary>
    static string Caption(Button button) => button.GetComponentInChildren<Text>()?.text;
}
