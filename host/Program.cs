// The start: loads the scene, runs frames at 60 a second and reads commands, one a line, from
// standard input; prints what a player would see and hear.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using MyColors;
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
    public const string Help = "commands: wait N | click 0|1 | key R|C|Escape|U | press Type.Method [argument] | pause | resume | show";

    public static int Main(string[] args)
    {
        Engine.Log += line => Console.WriteLine("  " + line);
        var scene = Build(args.Contains("--mobile"));
        Console.WriteLine(Help);
        Console.WriteLine(scene.Show());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                string output = scene.Do(line);
                if (output != null) Console.WriteLine(output);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        if (Engine.QuitRequested) Console.WriteLine("quit");
        return 0;
    }

    /// <summary>
    /// Runs one command; returns what it prints, if anything.
    /// </summary>
    public string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        switch (words[0])
        {
            case "wait":
                Wait(int.Parse(words[1]));
                return null;
            case "click":
                Input.QueueMouseUp(int.Parse(words[1]));
                Wait(1);
                return null;
            case "key":
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                Input.QueueKeyDown(key);
                Input.QueueKeyUp(key);
                Wait(1);
                return null;
            case "press":
                Press(words[1], words.Length > 2 ? words[2] : null);
                return null;
            case "pause":
            case "resume":
                Engine.Pause(words[0] == "pause");
                return null;
            case "show":
                return Show();
        }
        return Help;
    }

    /// <summary>
    /// A button or toggle of the screen: calls that public method of the scene's component.
    /// </summary>
    public void Press(string target, string argument)
    {
        var parts = target.Split('.');
        var component = Components.First(c => c.GetType().Name == parts[0]);
        var method = component.GetType().GetMethod(parts[1]);
        var parameters = method.GetParameters();
        var args = parameters.Length == 0 ? null
            : new[] { Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
        method.Invoke(component, args);
    }

    public string Show()
    {
        var s = new StringBuilder();
        var ui = Get<GameUIController>();
        s.AppendFormat("frame {4} level {0} | rubies {1} | record {2} | games played {3}\n", Get<Game>().Level, ui.RubyCount,
            ui.Record, Get<PlayerStats>().GamesPlayed, Time.frameCount);
        s.Append("visible:");
        foreach (var go in objects.Where(g => g.activeInHierarchy && Panels.Contains(g.name)))
            s.Append(' ').Append(go.name);
        foreach (var text in Components.OfType<Text>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)))
            s.AppendFormat(" {0}=\"{1}\"", text.gameObject.name, text.text.Replace("\n", "\\n"));
        var quality = Get<QualitySettingsMenuController>();
        if (quality.gameObject.activeInHierarchy)
            foreach (var toggle in Components.OfType<ToggleButton>())
                s.Append(toggle.IsOn ? " [x]" : " [ ]").Append(toggle.name);
        s.Append('\n');

        var camera = Camera.main;
        s.AppendFormat("graphics: screen {0}x{1}, quality {2}, shadows {3}, antialiasing {4}, bloom {5}, HDR {6}, MSAA {7}\n",
            Screen.width, Screen.height, QualitySettings.GetQualityLevel(), QualitySettings.shadows, QualitySettings.antiAliasing,
            camera.GetComponent<Bloom>().enabled, camera.allowHDR, camera.allowMSAA);

        var ball = Get<BallMovement>();
        s.AppendFormat(CultureInfo.InvariantCulture, "ball: over ring position {0:0.000}, height {1:0.00}, {2}, streak {3}/{4}{5}{6}, skin {7}\n",
            (1 - ball.CurrentPos) % 1, ball.transform.position.y, ball.IsInteractable ? "alive" : "game over",
            ball.SuperJumpStrike, ball.SuperJumpCount, ball.IsSuperJumpAvaliable ? ", super jump banked" : "",
            ball.GetComponent<MeshRenderer>().enabled ? "" : ", destroyed", Get<BallStoreManager>().ActiveBall.name);

        var helix = Get<Helix>();
        for (int i = helix.CurrentIndex; i <= helix.CurrentIndex + 1 && i < helix.Height; i++)
            s.Append(ShowRing(helix, i)).Append('\n');
        return s.ToString().TrimEnd('\n');
    }

    /// <summary>
    /// One line a ring: its height, a map of its 32 segments from ring position 0 (# solid, . open)
    /// and its openings with their items.
    /// </summary>
    private string ShowRing(Helix helix, int index)
    {
        var ring = helix.GetCylinder(index);
        var s = new StringBuilder();
        s.AppendFormat(CultureInfo.InvariantCulture, "ring {0}/{1}{2} y {3:0.00} ", index + 1, helix.Height,
            index == helix.CurrentIndex ? " (current)" : " (next)", ring.Position.y);
        for (int i = 0; i < 32; i++)
            s.Append(ring.IsOnCylinder((i + 0.5f) / 32) ? '#' : '.');
        if (Rings.TryGetValue(index, out var gaps) && gaps != null)
            foreach (var gap in gaps.Select(g => g.Gap))
            {
                s.AppendFormat(CultureInfo.InvariantCulture, " | open {0:0.000}-{1:0.000}", gap.Center - gap.HalfFreeLength,
                    gap.Center + gap.HalfFreeLength);
                if (gap is AnimatedGap) s.Append(" animated");
                if (gap.Item != null && gap.Item.gameObject.activeSelf) s.Append(' ').Append(gap.Item.GetType().Name.ToLower());
            }
        return s.ToString();
    }

    private static readonly string[] Panels =
    {
        "Points", "SecondChance", "FinalMenu", "RateGame", "ExitHint", "BallStore", "PriceInfo", "Buy",
        "AchievementInfo", "UnlockedIndicator", "QualityMenu"
    };
}
