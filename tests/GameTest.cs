using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The engine's state is static, as Unity's is: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test afresh: the engine, the game's statics, its own player prefs file, and
/// the scenes as the example builds them, pointed at the coupon server stand-in.</summary>
public abstract class GameTest : IDisposable
{
    static readonly CouponServer ms_coupons = new CouponServer();
    protected static string CouponUrl => ms_coupons.Url;
    readonly string m_prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    readonly StringWriter m_output = new StringWriter();
    readonly TextWriter m_console = Console.Out;

    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.Path = m_prefs;
        GameOptions.TypeOfGameplay = GameplayType.OpenFlight;
        LoadingManager.NextLevel = null;
        Aircraft.OnTakeOff = Aircraft.OnCrash = Aircraft.OnLanded = null;
        typeof(CodeManager).GetField("ms_code", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Scenes.Register(CouponUrl);
        Console.SetOut(m_output);
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(m_console);
        File.Delete(m_prefs);
    }

    /// <summary>What was printed: Debug.Log lines, analytics hits, opened addresses.</summary>
    protected string Output => m_output.ToString();

    protected static void Play(params string[] commands)
    {
        foreach (string command in commands) Host.Do(command);
    }

    /// <summary>Steps frames until done, for at most the seconds of game time.</summary>
    protected static void RunUntil(Func<bool> done, float seconds = 30)
    {
        for (float end = Time.time + seconds; !done() && Time.time < end;) Engine.Step();
        Assert.True(done());
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<UILabel>(name).text;
    protected static bool Enabled(string button) => Get<UIButton>(button).enabled;
    protected static float Alpha(string widget) => Get<UIWidget>(widget).color.a;

    /// <summary>The menu, on a later start unless firstStart.</summary>
    protected static void Menu(bool firstStart = false)
    {
        if (!firstStart) PlayerPrefs.SetInt("PopUp", 1);
        Engine.Load("Menu");
        Play("wait 0.1");
    }

    /// <summary>The level as the menu loads it: the gameplay type set, through the Loading scene.</summary>
    protected static GameplayManager Level(GameplayType type, bool tutorialsDone = true)
    {
        if (tutorialsDone) PlayerPrefs.SetInt("TutorialsDone", 1);
        GameOptions.TypeOfGameplay = type;
        LoadingManager.NextLevel = "Interior_Lit";
        Engine.Load("Loading");
        Play("press Space", "wait 0.1");
        Assert.Equal("Interior_Lit", Application.loadedLevelName);
        return UnityEngine.Object.FindObjectOfType<GameplayManager>();
    }

    protected static Transform Plane => Find("Aircraft").transform;

    /// <summary>An address that answers one request with the body, as a server might.</summary>
    protected static string Answering(string body)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            using TcpClient client = listener.AcceptTcpClient();
            using NetworkStream stream = client.GetStream();
            stream.Read(new byte[4096]);
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}"));
            listener.Stop();
        });
        return $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
    }
}
