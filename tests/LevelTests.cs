/*
 * Plays the level through its input script, as a player would. Each test loads Interior_Lit
 * through GameTest.Level with a gameplay type, sends key, click and touch commands, and reads
 * scene objects, game state, cameras and printed output. Touch commands give a finger index and
 * screen coordinates. The assertions on each stick show that touches near x 110 drive the throttle
 * stick and touches from x 914 drive the rudder stick. Timing rests either on game seconds in wait
 * commands or on RunUntil, which fails if its condition is still false at its limit.
 */
using UnityEngine;
using Xunit;

/// <summary>The level, loaded as the menu loads it.</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// These are the two start points; the camera swap button moves the plane between them.
    /// </summary>
    static readonly Vector3 k_start = new Vector3(0, 0.3f, -40), k_secondStart = new Vector3(-40, 0.3f, 0);

    /// <summary>
    /// Each stick object is named after the stick plus Control, such as ThrottleControl.
    /// </summary>
    static Joystick Stick(string name) => Get<Joystick>(name + "Control");

    /// <summary>
    /// True when the camera's forward axis and the direction to the point differ by less than 0.01
    /// as unit vectors, which is about 0.6 degrees.
    /// </summary>
    static bool LooksAt(Transform camera, Vector3 point) =>
        Vector3.Distance(camera.forward, (point - camera.position).normalized) < 0.01f;

    /// <summary>Takes off at full throttle, flies on for the seconds, then throttles back to land.</summary>
    static void FlyAndLand(float seconds)
    {
        // The flag is captured by a handler added to the static OnLanded, which the base
        // constructor clears before the next test.
        bool landed = false;
        Aircraft.OnLanded += () => landed = true;
        // Two seconds on the up arrow start the flight and 1.2 seconds on the down arrow throttle
        // back; RunUntil then allows up to 30 game seconds for the landing.
        Play("hold UpArrow", "wait 2", "release UpArrow", "wait " + seconds, "hold DownArrow", "wait 1.2", "release DownArrow");
        RunUntil(() => landed);
    }

    [Fact]
    public void TheLevelOpensReadyThenTheKeysFlyWithTheCameraWatchingUntilEscape()
    {
        // A fresh level waits in Start, with the swap button but no throttle stick and no crash
        // label.
        GameplayManager game = Level(GameplayType.OpenFlight);
        Assert.Equal(GameState.Start, game.CurrentGameState);
        Assert.NotNull(Find("CameraSwapButton"));
        Assert.Null(Find("ThrottleControl"));
        Assert.Null(Find("CrashedLabel"));
        Play("click CameraSwapButton");
        // Each click toggles the plane between k_secondStart and k_start.
        Assert.Equal(k_secondStart, Plane.position);
        Play("click CameraSwapButton");
        Assert.Equal(k_start, Plane.position);

        // Holding the up arrow starts the flight, pushes the throttle stick to the top and tilts
        // its toggle to -60 degrees about x.
        Play("hold UpArrow", "wait 1.5", "release UpArrow");
        Assert.Equal(GameState.Flight, game.CurrentGameState);
        Assert.Null(Find("PlayButton"));
        Assert.Equal(1, Stick("Throttle").Normalized.y);
        Assert.Equal(Quaternion.Euler(-60, 0, 0).eulerAngles, Find("ThrottleToggle").transform.rotation.eulerAngles);
        // After ten seconds in all, the plane is above 5, the main camera aims at it, and the
        // field of view has narrowed below 58 degrees.
        Play("wait 8.5");
        Assert.True(Plane.position.y > 5);
        Assert.True(LooksAt(Camera.main.transform, Plane.position));
        Assert.True(Camera.main.fieldOfView < 58);
        // Escape leaves the level for the menu.
        Play("press Escape", "wait 0.1");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void DraggingTheSticksFliesAndTheRudderStickRightTurnsRight()
    {
        Level(GameplayType.OpenFlight);
        // Finger 0 drags the throttle stick 150 pixels, from y 160 to 310, which must lift the
        // plane above 1 within three seconds.
        Play("click PlayButton", "touch 0 110 160", "wait 0.1", "touch 0 110 310", "wait 3");
        Assert.True(Plane.position.y > 1);
        // Finger 1 drags the rudder stick 150 pixels right, and the heading must end between 20
        // and 90 degrees, a right turn.
        Play("touch 1 914 160", "wait 0.1", "touch 1 1064 160", "wait 1");
        Assert.InRange(Plane.rotation.eulerAngles.y, 20, 90);
    }

    [Fact]
    public void TwoFingersPinchingApartInTheMiddleZoomIn()
    {
        Level(GameplayType.OpenFlight);
        // Two fingers in the middle of the screen move from 200 to 400 pixels apart, which must
        // narrow the field of view below 59.5.
        Play("click PlayButton", "touch 0 400 384", "touch 1 600 384", "wait 0.1", "touch 0 300 384", "touch 1 700 384", "wait 0.5");
        Assert.True(Camera.main.fieldOfView < 59.5f);
    }

    [Fact]
    public void AFingerThatTheOtherStickLatchesIsLetGoEachTimeTheLevelLoads()
    {
        // The second pass shows that a finger left over from the first load is not still held by a
        // stick.
        for (int load = 0; load < 2; load++)
        {
            Level(GameplayType.OpenFlight);
            Play("click PlayButton", "touch 0 110 160", "wait 0.1", "touch 0 110 310", "wait 0.1");
            Assert.Equal(1, Stick("Throttle").Normalized.y);
            // The same finger 0 then drags the rudder stick: the rudder reads 1 and the throttle
            // drops back to its centre, 0.5 on both axes.
            Play("touch 0 914 160", "wait 0.1", "touch 0 1064 160", "wait 0.1");
            Assert.Equal(1, Stick("Rudder").Normalized.x);
            Assert.Equal(new Vector2(0.5f, 0.5f), Stick("Throttle").Normalized);
            Play("lift 0");
        }
    }

    [Fact]
    public void LandingsHideTheCameraSwap()
    {
        // Landings mode drops the swap button but keeps the play button.
        Level(GameplayType.Landings);
        Assert.Null(Find("CameraSwapButton"));
        Assert.NotNull(Find("PlayButton"));
    }

    [Fact]
    public void AWallCrashesTheAircraftThenTheAdShowsAndItsPictureOpensTheOrderPanel()
    {
        GameplayManager game = Level(GameplayType.OpenFlight);
        // This run starts from the second start point.
        Play("click CameraSwapButton", "hold UpArrow", "wait 1.5", "release UpArrow", "wait 4");
        // Through the curtain: a bump only.
        Assert.True(Plane.position.x > -9);
        Assert.Equal(GameState.Flight, game.CurrentGameState);
        RunUntil(() => game.CurrentGameState == GameState.Crashed);
        // The crash prints a timing line for the OpenFlight mode.
        Assert.Contains("timing: OpenFlight", Output);
        Assert.NotNull(Find("CrashedLabel"));
        // The crash label lasts about two seconds and is then replaced by the ad panel, which
        // shows GameAd1.
        Play("wait 1.9");
        Assert.Null(Find("AdPanel"));
        Play("wait 0.2");
        Assert.Null(Find("CrashedLabel"));
        Assert.Equal("GameAd1", Get<UITexture>("AdButton").mainTexture.name);

        // Clicking the ad's picture fades the order panel fully in within 1.1 seconds, and replay
        // is disabled while the panel is open.
        Play("click AdButton", "wait 1.1");
        Assert.Equal(1, Alpha("OrderPanel"));
        Assert.False(Enabled("ReplayButton"));
        // Closing the order panel also closes the ad and returns the game to Start at the second
        // start point, where this run began.
        Play("press Space", "wait 1", "click OrderExitButton", "wait 0.1");
        Assert.Null(Find("AdPanel"));
        Assert.Equal(GameState.Start, game.CurrentGameState);
        Assert.Equal(k_secondStart, Plane.position);
    }

    [Fact]
    public void FlyingThroughTheHoopScoresAndMovesItOn()
    {
        // In Hoops mode the spawned hoop clone lies ahead in z, and RunUntil waits until the plane
        // is one unit past it.
        Level(GameplayType.Hoops);
        Transform hoop = Find("Hoop(Clone)").transform;
        Vector3 at = hoop.position;
        Play("hold UpArrow", "wait 1.5", "release UpArrow");
        RunUntil(() => Plane.position.z > at.z + 1);
        Assert.True(Get<ParticleSystem>("HoopSparks").isPlaying);
        // The sparks play at once, but the score label stays empty at first and reads Score: 1
        // within a second, by when the hoop has moved.
        Assert.Equal("", Text("ScoreLabel"));
        Play("wait 1");
        Assert.Equal("Score: 1", Text("ScoreLabel"));
        Assert.NotEqual(at, hoop.position);
    }

    [Fact]
    public void ResetShowsTheAdAndReplayPutsTheAircraftBackWithTheScoreCleared()
    {
        Level(GameplayType.Hoops);
        Play("click PlayButton", "wait 0.5");
        // Placing the plane at the hoop scores without flying there.
        Plane.position = Find("Hoop(Clone)").transform.position;
        Play("wait 1.2");
        Assert.Equal("Score: 1", Text("ScoreLabel"));
        Play("click ResetButton");
        Assert.NotNull(Find("AdPanel"));
        // Reset opens the ad. Replay puts the plane back at k_start with the MiniGame score at 0,
        // and the label is blank again once play starts.
        Play("click ReplayButton", "wait 0.1");
        Assert.Equal(k_start, Plane.position);
        Assert.Equal(0, Object.FindObjectOfType<MiniGame>().Score);
        Play("click PlayButton");
        Assert.Equal("", Text("ScoreLabel"));
    }

    [Fact]
    public void LandingOnTheRunwayCompletesTheMissionAndShowsThePostCode()
    {
        // FlyAndLand(1) gives one second of cruise and lands on the runway.
        GameplayManager game = Level(GameplayType.Landings);
        FlyAndLand(1);
        Play("wait 0.1");
        Assert.True(game.LandingMissionComplete);
        Assert.True(Get<ParticleSystem>("LandingMarkerSparks").isPlaying);
        // The landing code starts with 2- and has five hex digits, and the PostCode pref is stored
        // as 1.
        Assert.Matches("^You landed! Your coupon code: 2-[0-9A-F]{5}$", Text("CouponText"));
        Assert.Equal(1, PlayerPrefs.GetInt("PostCode", 0));
    }

    [Fact]
    public void LandingAwayFromTheRunwayCompletesNothing()
    {
        GameplayManager game = Level(GameplayType.Landings);
        // Four seconds of cruise carry the plane past z 28, off the runway.
        FlyAndLand(4);
        Play("wait 0.1");
        Assert.True(Plane.position.z > 28);
        Assert.False(game.LandingMissionComplete);
        Assert.Null(Find("CouponText"));
    }

    /// <summary>
    /// These are the exact texts of the first two tutorial steps.
    /// </summary>
    const string k_rudderTutorial = "Drag the right stick sideways to steer.", k_throttleTutorial = "Drag the left stick up to open the throttle.";

    /// <summary>
    /// Finger 1 swings the rudder stick right, then left past centre, then right again in
    /// 0.05-second steps before lifting.
    /// </summary>
    static void SteerThroughTheRudderTutorial() =>
        Play("touch 1 914 160", "wait 0.05", "touch 1 1064 160", "wait 0.05", "touch 1 794 160", "wait 0.05", "touch 1 1064 160", "wait 0.05", "lift 1");

    [Fact]
    public void TheFirstFlightPlaysTheTutorialsInOrderThenFliesAndTheyNeverPlayAgain()
    {
        // With the tutorials not done, the rudder step comes first, with time at half speed, the
        // listener volume at 0.1 and no play button.
        GameplayManager game = Level(GameplayType.OpenFlight, tutorialsDone: false);
        Assert.Equal(k_rudderTutorial, Text("TutorialLabel"));
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0.1f, AudioListener.volume);
        Assert.NotNull(Find("RudderHint"));
        Assert.Null(Find("PlayButton"));
        SteerThroughTheRudderTutorial();
        // Steering through that step moves to the throttle step at normal time.
        Assert.Equal(k_throttleTutorial, Text("TutorialLabel"));
        Assert.Null(Find("RudderHint"));
        Assert.NotNull(Find("ThrottleHint"));
        Assert.Equal(1, Time.timeScale);
        // A full throttle drag ends the throttle step. The key then starts the flight, and two
        // seconds later the volume is back at 1.
        Play("touch 0 110 160", "wait 0.1", "touch 0 110 310", "wait 0.1", "lift 0");
        Assert.Equal("Press a key to fly.", Text("TutorialLabel"));
        Play("press Space", "wait 0.1");
        Assert.Null(Find("TutorialLabel"));
        Assert.Equal(GameState.Flight, game.CurrentGameState);
        Play("wait 2");
        Assert.Equal(1, AudioListener.volume);

        // Loading again with tutorialsDone false still skips the tutorials, so finishing them once
        // is kept across loads.
        game = Level(GameplayType.OpenFlight, tutorialsDone: false);
        Assert.Null(Find("TutorialLabel"));
        Assert.NotNull(Find("PlayButton"));
        Assert.Equal(GameState.Start, game.CurrentGameState);
    }

    [Fact]
    public void TheThrottleTutorialWaitsForTheStickPastThreeQuartersOrItsTimer()
    {
        Level(GameplayType.OpenFlight, tutorialsDone: false);
        SteerThroughTheRudderTutorial();
        // The throttle finger moves 60 pixels, less than the 150 that gave full throttle, and a
        // key press does not skip the step.
        Play("touch 0 110 160", "wait 0.1", "touch 0 110 220", "wait 0.1", "touch 0 110 100", "wait 0.1", "touch 0 110 220", "wait 0.1",
            "touch 0 110 100", "wait 0.1", "press Space", "wait 0.1");
        Assert.Equal(k_throttleTutorial, Text("TutorialLabel"));
        // Only the step's timer, within these 20 seconds, moves it on.
        Play("wait 20");
        Assert.Equal("Press a key to fly.", Text("TutorialLabel"));
    }

    [Fact]
    public void TheChaseCameraFollowsFromBehindUntilTAndTheFreeOneMovesByTheKeys()
    {
        Level(GameplayType.OpenFlight);
        // After four seconds of flight, the chase camera is within 1.5 of a point three units
        // behind and one unit above the plane.
        Transform chase = Find("ChaseCamera").transform, free = Find("FreeCamera").transform;
        Play("click PlayButton", "wait 4");
        Assert.True(Vector3.Distance(chase.position, Plane.position - 3 * Plane.forward + Plane.up) < 1.5f);
        // T stops the chase camera moving, but it keeps looking at the plane.
        Play("press T", "wait 0.1");
        Vector3 stopped = chase.position;
        Play("wait 1");
        Assert.Equal(stopped, chase.position);
        Assert.True(LooksAt(chase, Plane.position));

        Vector3 from = free.position;
        // The left arrow turns the free camera to a yaw of 300 to 305 without moving it, PageDown
        // pitches it down 10 to 40 degrees, and the up arrow moves it about 5 units in a second.
        Play("hold LeftArrow", "wait 1", "release LeftArrow");
        Assert.Equal(from, free.position);
        Assert.InRange(free.rotation.eulerAngles.y, 300, 305);
        Play("hold PageDown", "wait 0.5", "release PageDown");
        Assert.InRange(free.rotation.eulerAngles.x, 10, 40);
        Play("hold UpArrow", "wait 1", "release UpArrow");
        Assert.Equal(5, Vector3.Distance(from, free.position), 1);
    }

    [Fact]
    public void TheShadowKeepsItsOffsetAndHidesOverTheTable()
    {
        Level(GameplayType.OpenFlight);
        Play("click PlayButton", "wait 1");
        // The shadow projector stays 3 units above the plane.
        Assert.Equal(Plane.position + new Vector3(0, 3, 0), Find("PlaneShadow").transform.position);
        Assert.True(Get<Projector>("PlaneShadow").enabled);
        // Moving the plane over the table, at x 20 and height 1.5, turns the projector off.
        Plane.position = new Vector3(20, 1.5f, 0);
        Play("wait 0.1");
        Assert.False(Get<Projector>("PlaneShadow").enabled);
    }

    [Fact]
    public void ScreensButtonPressesAndFlightsInTheSessionGoToAnalytics()
    {
        Level(GameplayType.Hoops);
        // Leaving the Hoops level and clicking the menu ad must print, in this order: the Hoops
        // screen, a flights-in-session count of 1 and flight events, the MainMenu screen, and the
        // ad click.
        Play("pause", "press Escape", "wait 0.1");
        Menu();
        Play("click AdButton");
        Assert.Matches("screen: Hoops(.|\n)*Hoops / Flights / Flights in session / 1(.|\n)*Hoops / Flights(.|\n)*screen: MainMenu(.|\n)*AdInMenu / Clicked", Output);
    }
}
