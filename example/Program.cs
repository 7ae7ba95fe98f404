// The start: plays the engine's host part for the game's scripts. It starts the coupon server
// stand-in, builds the scenes, loads the intro and reads typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        using var coupons = new CouponServer();
        Scenes.Register(coupons.Url);
        Engine.Load("Intro");
        Console.WriteLine("Type a command a line (help lists them); quit ends.");
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            Host.Do(line);
        }
        Engine.Broadcast("OnApplicationQuit");
    }
}

public static class Host
{
    const string k_help = "wait S | press KEY | hold KEY | release KEY | touch ID X Y | lift ID | click NAME | pause | show [NAME] | quit\n" +
        "KEY: Space, P, T, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, PageUp, PageDown, LeftShift, Mouse0";

    public static void Do(string line)
    {
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (a.FirstOrDefault())
            {
                case null: break;
                case "wait": Engine.Run(Number(a[1])); break;
                case "press": Input.Press(Enum.Parse<KeyCode>(a[1], true)); break;
                case "hold": Input.Hold(Enum.Parse<KeyCode>(a[1], true)); break;
                case "release": Input.Release(Enum.Parse<KeyCode>(a[1], true)); break;
                case "touch": Input.SetTouch(int.Parse(a[1]), new Vector2(Number(a[2]), Number(a[3]))); break;
                case "lift": Input.Lift(int.Parse(a[1])); break;
                case "click": Click(string.Join(' ', a.Skip(1))); break;
                case "pause": Engine.Broadcast("OnApplicationPause", true); break;
                case "show": Show(a.Length > 1 ? string.Join(' ', a.Skip(1)) : null); break;
                default: Console.WriteLine(k_help); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine(k_help);
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Click(string name)
    {
        UIButton button = GameObject.Find(name)?.GetComponent<UIButton>();
        if (!button) Console.WriteLine("No button " + name + " is showing.");
        else if (!button.enabled) Console.WriteLine(name + " is disabled.");
        else button.Click();
    }

    static void Show(string name)
    {
        if (name == null)
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "scene {0}, time {1:0.##} s, time scale {2}, volume {3:0.##}",
                Application.loadedLevelName, Time.time, Time.timeScale, AudioListener.volume));
        foreach (GameObject g in Engine.Live().Where(g => name == null || g.name == name)) Console.WriteLine("  " + Describe(g));
    }

    public static string Describe(GameObject g)
    {
        Transform t = g.transform;
        var s = new StringBuilder($"{g.name} at {t.position} turned {t.rotation.eulerAngles}");
        if (Vector3.Distance(t.localScale, Vector3.one) > 0.001f) s.Append($" scale {t.localScale}");
        foreach (Component c in g.GetComponents<Component>())
        {
            switch (c)
            {
                case UILabel label: s.Append($" label \"{label.text}\""); break;
                case UITexture texture: s.Append(" picture " + (texture.mainTexture ? texture.mainTexture.name : "none")); break;
                case UIButton button: s.Append(button.enabled ? " button on" : " button off"); break;
                case Camera camera: s.Append($" field of view {camera.fieldOfView:0.#}"); break;
                case Projector projector: s.Append(projector.enabled ? " projector on" : " projector off"); break;
                case ParticleSystem effect when effect.isPlaying: s.Append(" effect playing"); break;
                case MMT.MobileMovieTexture movie: s.Append($" movie at {movie.playPosition:0.#} s"); break;
            }
            if (c is UIWidget widget) s.Append($" alpha {widget.color.a:0.##}");
        }
        return s.ToString();
    }
}
