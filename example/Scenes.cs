// The scenes, built as their scene files would hold them: the objects and components with the
// names the scripts look up, the inspector fields, the objects that start inactive, and the NGUI
// wiring (each button's onClick, each tween's onFinished). The art is blank placeholders.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    /// <summary>The level's UI lies far from the room, seen by the UI camera.</summary>
    const float k_ui = -1000;

    static string ms_couponUrl;

    /// <summary>Registers the builders; every CodeManager asks the coupon server at the address.</summary>
    public static void Register(string couponUrl)
    {
        ms_couponUrl = couponUrl;
        Engine.Register("Intro", Intro);
        Engine.Register("Loading", Loading);
        Engine.Register("Menu", Menu);
        Engine.Register("Interior_Lit", Level);
    }

    static void Intro()
    {
        UITexture screen = Picture("Movie", null, "IntroMovie", 512, 384);
        screen.color = new Color(1, 1, 1, 0);
        GameObject movie = screen.gameObject;
        movie.AddComponent<MMT.MobileMovieTexture>();
        var intro = Go("IntroManager").AddComponent<VideoIntroManager>();
        intro.AlphaIn = Fade(movie, 0, 1, false);
        intro.AlphaOut = Fade(movie, 1, 0, false);
        intro.AlphaOut.onFinished = intro.TweenFinished;
    }

    static void Loading()
    {
        Go("LoadingManager").AddComponent<LoadingManager>();
        Label("LoadingLabel", null, "Loading...", 512, 384);
    }

    static void Menu()
    {
        // Woken first, so that it puts the order panel away before the panel wakes.
        var menu = Go("MenuManager").AddComponent<MenuManager>();
        CodeManager();

        menu.ColorChangers = new UIWidget[] { Picture("Background", null, "MenuBackground", 512, 384), Label("Title", null, "FlightSys", 512, 700) };
        UIButton ad = Button("AdButton", null, menu.AdButtonPressed, 880, 120);
        menu.Ad = Ad(ad.gameObject, "MenuAd1", "MenuAd2", "MenuAd3");
        Fade(Button("PlayButton", null, menu.PlayButtonPressed, 512, 300).gameObject, 1, 0, false);
        Fade(Button("VideoPlay", null, menu.VideoButtonPreseed, 512, 200).gameObject, 1, 0, false);
        Fade(Label("FlyLabel", null, "Press Play to fly", 512, 360).gameObject, 1, 0, false);
        Go("MenuPcb", null, 512, 500).AddComponent<MenuProp>().Speed = new Vector3(0, 30, 0);

        menu.GamePanel = Go("GamePanel");
        Transform panel = menu.GamePanel.transform;
        menu.PlayOpenFlightButton = Button("OpenFlightButton", panel, menu.PlayOpenFlightButtonPressed, 312, 300);
        Button("HoopsButton", panel, menu.PlayHoopGameButtonPressed, 512, 300);
        menu.PlayLandingButton = Button("LandingsButton", panel, menu.PlayLandingGameButtonPressed, 712, 300);
        menu.GameAdButton = Button("GameAdButton", panel, menu.AdButtonPressed, 880, 120);

        menu.FullVideo = Picture("FullVideo", null, "MenuVideo", 512, 384).gameObject;
        menu.Movie = menu.FullVideo.AddComponent<MMT.MobileMovieTexture>();
        menu.CouponBackground = Picture("CouponBackground", null, "CouponBackground", 512, 60);
        menu.CouponText = Label("CouponText", null, "Your coupon code: XXXXX", 512, 60);

        menu.PopUp = Picture("PopUp", null, "PopUpBackground", 512, 384);
        menu.PopUpTextWithCode = "Welcome! Your coupon code is XXXXX.";
        Label("PopUpLabel", menu.PopUp.transform, "Welcome! Land on the runway to earn a coupon.", 512, 384);
        Grow(menu.PopUp.gameObject, true).onFinished = menu.PopUpShown;

        menu.OrderPanel = OrderPanel().gameObject;
    }

    static void Level()
    {
        // Woken first: it finds its parts by name while they are all active, then hides them.
        var hud = Go("HUD").AddComponent<HUDManager>();
        GameObject camera = Go("Main Camera", null, 0, 4, -48);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var gameplay = camera.AddComponent<GameplayManager>();
        CodeManager();

        // The first start point, the one Landings always uses, faces the runway.
        Go("StartPoint1", null, 0, 0.3f, -40).AddComponent<StartPoint>().ViewerPoint = new Vector3(0, 4, -48);
        GameObject second = Go("StartPoint2", null, -40, 0.3f, 0);
        second.transform.rotation = Quaternion.Euler(0, 90, 0);
        second.AddComponent<StartPoint>().ViewerPoint = new Vector3(-48, 4, 0);

        GameObject plane = Go("Aircraft", null, 0, 0.3f, -40);
        plane.layer = LayerMask.NameToLayer("Plane");
        Box(plane, new Vector3(1, 0.3f, 1), false);
        plane.AddComponent<Rigidbody>();
        plane.AddComponent<Aircraft>().Rudder = Go("Rudder", plane.transform, 0, 0.5f, -40.5f).transform;

        // The room: walls that crash, a curtain that only bumps, a low table, the runway.
        Obstacle("NorthWall", new Vector3(0, 10, 50), new Vector3(100, 20, 1)).AddComponent<CrashTester>();
        Obstacle("SouthWall", new Vector3(0, 10, -50), new Vector3(100, 20, 1)).AddComponent<CrashTester>();
        Obstacle("EastWall", new Vector3(50, 10, 0), new Vector3(1, 20, 100)).AddComponent<CrashTester>();
        Obstacle("WestWall", new Vector3(-50, 10, 0), new Vector3(1, 20, 100)).AddComponent<CrashTester>();
        Obstacle("Curtain", new Vector3(-10, 10, 0), new Vector3(0.2f, 20, 10)).AddComponent<CrashTester>().CausesCrashState = false;
        Obstacle("Table", new Vector3(20, 0.5f, 0), new Vector3(8, 1, 6));
        GameObject runway = Go("Runway", null, 0, 0, -5);
        runway.layer = LayerMask.NameToLayer("TriggerCast");
        Box(runway, new Vector3(10, 0.2f, 50), true);

        gameplay.HoopsMiniGame = Go("HoopsGame");
        var hoops = gameplay.HoopsMiniGame.AddComponent<MiniGame>();
        hoops.TriggerItemPrefab = Item("Hoop", new Vector3(4, 4, 0.5f), false);
        hoops.Locations = new[] { Go("HoopSpot1", null, 0, 3, -20).transform, Go("HoopSpot2", null, 0, 6, 0).transform, Go("HoopSpot3", null, 0, 9, 20).transform };
        gameplay.LandingsMiniGame = Go("LandingsGame");
        var landings = gameplay.LandingsMiniGame.AddComponent<MiniGame>();
        landings.ScoringGame = false;
        landings.TriggerItemPrefab = Item("LandingMarker", new Vector3(4, 0.2f, 4), true);
        landings.Locations = new[] { Go("RunwaySpot", null, 0, 0.1f, -10).transform };

        // The shadow's start position is its offset from the aircraft.
        GameObject shadow = Go("PlaneShadow", null, 0, 3, 0);
        shadow.AddComponent<Projector>();
        shadow.AddComponent<PlaneShadow>();
        GameObject chase = Go("ChaseCamera", null, 0, 1.3f, -43);
        chase.AddComponent<Camera>();
        chase.AddComponent<CameraMove>().target = plane;
        Go("FreeCamera", null, 0, 10, -45).AddComponent<Camera>().gameObject.AddComponent<CameraMove>();

        // The HUD, seen by the UI camera; the sticks sit at the screen's sides, clear of a pinch.
        hud.TutorialText = Label("TutorialLabel", null, "", 512, 600);
        hud.TutorialText.gameObject.SetActive(false);
        var uiCamera = Go("UICamera", null, 512, 384, k_ui - 10).AddComponent<Camera>();
        var parts = new System.Collections.Generic.Dictionary<string, GameObject[]>();
        foreach (var (stick, x, swing) in new[] { ("Throttle", 110f, new Vector3(60, 0, 0)), ("Rudder", 914f, new Vector3(0, 0, 45)) })
        {
            GameObject control = Go(stick + "Control", null, x, 160, k_ui);
            control.AddComponent<UITexture>().mainTexture = new Texture(stick + "Stick");
            var joystick = control.AddComponent<Joystick>();
            joystick.UICamera = uiCamera;
            joystick.HitCollider = Box(control, new Vector3(200, 200, 10), true);
            var toggle = Picture(stick + "Toggle", null, stick + "Lever", x < 512 ? x + 110 : x - 110, 160).gameObject.AddComponent<Toggle>();
            toggle.MinRotation = swing;
            toggle.MaxRotation = -swing;
            UILabel hint = Label(stick + "Hint", null, stick == "Throttle" ? "^ drag up ^" : "< drag sideways >", x, 300);
            hint.gameObject.SetActive(false);
            parts[stick] = new[] { control, Picture(stick + "Base", null, stick + "Base", x, 160).gameObject, toggle.gameObject, hint.gameObject, hud.TutorialText.gameObject };
        }

        UIButton play = Button("PlayButton", null, hud.PlayButtonPressed, 512, 100);
        Button("CameraSwapButton", null, hud.SwapCameraButtonPressed, 900, 700);
        Button("Exit2Button", null, hud.ExitButtonPressed, 100, 700);
        Button("ResetButton", null, hud.ResetButtonPressed, 100, 700);
        Label("ScoreLabel", null, "", 512, 720);
        Label("CrashedLabel", null, "Crashed!", 512, 384);
        Transform adPanel = Go("AdPanel").transform;
        Button("AdButton", adPanel, hud.WebButtonPressed, 512, 420);
        Button("ExitButton", adPanel, hud.ExitButtonPressed, 312, 150);
        Button("ReplayButton", adPanel, hud.CloseAd, 712, 150);
        hud.Ads = new[] { new Texture("GameAd1"), new Texture("GameAd2") };
        hud.CouponBackground = Picture("CouponBackground", null, "CouponBackground", 512, 60);
        hud.CouponText = Label("CouponText", null, "You landed! Your coupon code: XXXXX", 512, 60);
        hud.OrderPanel = OrderPanel().gameObject;

        // The rudder comes first: the throttle stick is still at rest then, so its reading adds no
        // travel to the rudder tutorial.
        hud.Tutorials = new[]
        {
            new HUDManager.Tutorial { Text = "Drag the right stick sideways to steer.", Time = 20, Condition = HUDManager.TutorialCondition.Rudder,
                TimeScale = 0.5f, Components = parts["Rudder"], HiddenComponents = new[] { play.gameObject } },
            new HUDManager.Tutorial { Text = "Drag the left stick up to open the throttle.", Time = 20, Condition = HUDManager.TutorialCondition.Throttle,
                Components = parts["Throttle"], HiddenComponents = new[] { play.gameObject } },
            new HUDManager.Tutorial { Text = "Press a key to fly.", Time = 10, Components = new[] { hud.TutorialText.gameObject },
                HiddenComponents = new GameObject[0] },
        };
    }

    /// <summary>The order panel, as the menu and the level both hold it.</summary>
    static OrderManager OrderPanel()
    {
        GameObject panel = Go("OrderPanel", null, 512, 384);
        var order = panel.AddComponent<OrderManager>();
        panel.AddComponent<UITexture>().mainTexture = new Texture("OrderBackground");
        Fade(panel, 0, 1, false);
        order.Url = "http://shop.example/order.html";
        order.ExitButton = Button("OrderExitButton", panel.transform, order.Close, 900, 700);
        Fade(order.ExitButton.gameObject, 0, 1, false);
        order.OrderButton = Button("OrderButton", panel.transform, order.PlaceOrder, 512, 100);
        var pulse = order.OrderButton.gameObject.AddComponent<TweenScale>();
        pulse.to = new Vector3(1.1f, 1.1f, 1);
        pulse.enabled = false;
        order.OrderButton.gameObject.AddComponent<TweenColor>().enabled = false;
        order.Ad = Ad(Picture("OrderAd", panel.transform, null, 200, 400).gameObject, "OrderAd1", "OrderAd2", "OrderAd3");
        UITexture picture = Picture("Picture", panel.transform, "ProductPicture", 760, 400);
        picture.gameObject.AddComponent<UIButton>().onClick = () => order.ViewPressed(picture);
        order.FullView = Picture("FullView", panel.transform, null, 512, 384);
        Grow(order.FullView.gameObject, false).duration = 0.3f;
        order.PopUp = Picture("CodePopUp", panel.transform, "PopUpBackground", 512, 384);
        Grow(order.PopUp.gameObject, false).onFinished = order.PopUpShown;
        order.PopUpText = Label("CodePopUpText", order.PopUp.transform, "Your coupon code is XXXXX.", 512, 384);
        order.PostPopUpText = "Thanks for landing! Your coupon code is XXXXX.";
        order.NoCodePopUpText = "No coupon code yet: land on the runway to earn one.";
        order.CouponText = Label("OrderCouponText", panel.transform, "Coupon: XXXXX", 512, 160);
        return order;
    }

    static void CodeManager()
    {
        var codes = Go("CodeManager").AddComponent<CodeManager>();
        codes.PreCodeURL = ms_couponUrl + "?action=redeem&coupon=1";
        codes.PostCodeURL = ms_couponUrl + "?action=redeem&coupon=2";
    }

    /// <summary>A switching ad on the picture's object, its fade wired back to it.</summary>
    static SwitchingAd Ad(GameObject picture, params string[] ads)
    {
        var ad = picture.AddComponent<SwitchingAd>();
        ad.Ads = ads.Select(a => new Texture(a)).ToArray();
        picture.GetComponent<UITexture>().mainTexture = ad.Ads[0];
        Fade(picture, 0, 1, true).onFinished = ad.AdTweenFinished;
        return ad;
    }

    static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    static UILabel Label(string name, Transform parent, string text, float x, float y)
    {
        var label = Go(name, parent, x, y, k_ui).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static UITexture Picture(string name, Transform parent, string texture, float x, float y)
    {
        var picture = Go(name, parent, x, y, k_ui).AddComponent<UITexture>();
        picture.mainTexture = texture == null ? null : new Texture(texture);
        return picture;
    }

    static UIButton Button(string name, Transform parent, Action onClick, float x, float y)
    {
        var button = Picture(name, parent, name, x, y).gameObject.AddComponent<UIButton>();
        button.onClick = onClick;
        return button;
    }

    static TweenAlpha Fade(GameObject g, float from, float to, bool playing)
    {
        var fade = g.AddComponent<TweenAlpha>();
        fade.from = from;
        fade.to = to;
        fade.enabled = playing;
        return fade;
    }

    /// <summary>Grows the object from nothing; it starts at nothing.</summary>
    static TweenScale Grow(GameObject g, bool playing)
    {
        g.transform.localScale = Vector3.zero;
        var grow = g.AddComponent<TweenScale>();
        grow.from = Vector3.zero;
        grow.duration = 0.5f;
        grow.enabled = playing;
        return grow;
    }

    static Collider Box(GameObject g, Vector3 size, bool trigger)
    {
        var box = g.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static GameObject Obstacle(string name, Vector3 position, Vector3 size)
    {
        GameObject g = Go(name, null, position.x, position.y, position.z);
        g.layer = LayerMask.NameToLayer("Walls");
        Box(g, size, false);
        return g;
    }

    /// <summary>A trigger item prefab: inactive, with its effects; the collected one lasts a second.</summary>
    static GameObject Item(string name, Vector3 size, bool manualCollection)
    {
        GameObject item = Go(name);
        item.layer = LayerMask.NameToLayer("TriggerItem");
        Box(item, size, true);
        var trigger = item.AddComponent<TriggerItem>();
        trigger.ManualCollection = manualCollection;
        trigger.MainEffects = new[] { Go(name + "Glow", item.transform).AddComponent<ParticleSystem>() };
        trigger.CollectedEffect = Go(name + "Sparks", item.transform).AddComponent<ParticleSystem>();
        item.SetActive(false);
        return item;
    }
}
