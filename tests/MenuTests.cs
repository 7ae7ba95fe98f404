/*
 * Checks the intro, loading and menu scenes by timed input scripts, reading widget alpha, y scale
 * and enabled state. Menu stores the PopUp pref first unless firstStart is set, so most tests
 * start without the welcome pop-up. Codes come from the coupon server that GameTest registers. A
 * plain code starts with 1-, and with the PostCode pref set it starts with 2-. Answering and an
 * address that gives no code cover the failing answers.
 */
using UnityEngine;
using Xunit;

/// <summary>The intro, the loading screen and the menu.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// The CodeManager is looked up again on each use, so it always belongs to the scene that is
    /// loaded now.
    /// </summary>
    static CodeManager Codes => Object.FindObjectOfType<CodeManager>();
    /// <summary>
    /// Pop-ups grow and shrink by y scale, where 0 means hidden and 1 means shown.
    /// </summary>
    static float Scale(string name) => Find(name).transform.localScale.y;

    [Fact]
    public void IntroFadesInAfterASecondAndAKeyAfterMinTimeFadesIntoTheMenu()
    {
        // The movie stays transparent for 0.9 seconds. A key at 2 seconds does not skip it, and at
        // 3.5 seconds it is fully in, still in the intro.
        Engine.Load("Intro");
        Play("wait 0.9");
        Assert.Equal(0, Alpha("Movie"));
        Play("wait 1.1", "press Space", "wait 1.5");
        Assert.Equal(1, Alpha("Movie"));
        Assert.Equal("Intro", Application.loadedLevelName);
        // A key at 5 seconds fades the movie out over about a second into the menu.
        Play("wait 1.5", "press Space", "wait 0.5");
        Assert.InRange(Alpha("Movie"), 0.1f, 0.9f);
        Play("wait 0.6");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void TheMovieReachingMovieTimeOpensTheMenuWithoutAKey()
    {
        // With no key, the intro switches to the menu between 13.9 and 15.1 seconds.
        Engine.Load("Intro");
        Play("wait 13.9");
        Assert.Equal("Intro", Application.loadedLevelName);
        Play("wait 1.2");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void LoadingOpensTheMenuAfterMinTimeWhenNoLevelIsSet()
    {
        // With no next level set, loading lasts between 3.9 and 4.1 seconds and then opens the
        // menu.
        Engine.Load("Loading");
        Play("wait 3.9");
        Assert.Equal("Loading", Application.loadedLevelName);
        Play("wait 0.2");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void TheFirstStartsPopUpGrowsBlocksTheMenuUntilAKeyAndLaterStartsSkipIt()
    {
        // On a first start the pop-up is full size by 0.6 seconds, the play, ad and video buttons
        // are disabled, and there is no menu aircraft.
        Menu(firstStart: true);
        Play("wait 0.6");
        Assert.Equal(1, Scale("PopUp"));
        Assert.False(Enabled("PlayButton") || Enabled("AdButton") || Enabled("VideoPlay"));
        Assert.Null(Find("MenuPcb"));
        // A code that comes while the pop-up is open goes into its text.
        Codes.RefreshCode(false);
        Play("wait 0.1");
        // The welcome text carries a 1- code.
        Assert.Matches(@"^Welcome! Your coupon code is 1-[0-9A-F]{5}\.$", Text("PopUpLabel"));

        // A key shrinks the pop-up within a second and brings back the buttons and the aircraft;
        // reloading the menu keeps it closed.
        Play("press Space", "wait 1");
        Assert.Equal(0, Scale("PopUp"));
        Assert.True(Enabled("PlayButton") && Enabled("AdButton") && Enabled("VideoPlay"));
        Assert.NotNull(Find("MenuPcb"));
        Engine.Load("Menu");
        Play("wait 0.1");
        Assert.Equal(0, Scale("PopUp"));
        Assert.NotNull(Find("MenuPcb"));
    }

    [Fact]
    public void ShiftPBringsThePopUpBackForTheNextStart()
    {
        Menu();
        // P alone stores PopUp as 1, and Shift with P stores 0, so the next menu shows the pop-up
        // again.
        Play("press P", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("PopUp", 0));
        Play("hold LeftShift", "press P", "wait 0.1", "release LeftShift");
        Assert.Equal(0, PlayerPrefs.GetInt("PopUp", 1));
        Engine.Load("Menu");
        Play("wait 0.6");
        Assert.Equal(1, Scale("PopUp"));
    }

    [Fact]
    public void PlayOpensTheGamePanelAndAModeButtonLoadsTheLevelThroughLoading()
    {
        Menu();
        // Play fades out the button and the background and disables the ad.
        Play("click PlayButton", "wait 1.1");
        Assert.NotNull(Find("GamePanel"));
        Assert.Equal(0, Alpha("PlayButton"));
        Assert.Equal(0, Alpha("Background"));
        Assert.False(Enabled("AdButton"));
        // A mode button sets the gameplay type and reaches the level through Loading in about four
        // seconds, with only that mode's game object present.
        Play("click HoopsButton", "wait 0.1");
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.Equal(GameplayType.Hoops, GameOptions.TypeOfGameplay);
        Play("wait 4.1");
        Assert.Equal("Interior_Lit", Application.loadedLevelName);
        Assert.NotNull(Find("HoopsGame"));
        Assert.Null(Find("LandingsGame"));
    }

    [Fact]
    public void TheVideoPlaysFullScreenAndAKeyHidesItThenBringsTheMenuBack()
    {
        Menu();
        // After a second of full-screen video, the play position is near one second and the menu
        // aircraft is hidden.
        Play("click VideoPlay", "wait 1");
        Assert.InRange(Get<MMT.MobileMovieTexture>("FullVideo").playPosition, 0.9, 1.1);
        Assert.Null(Find("MenuPcb"));
        // A key removes the video at once, but the ad button and the aircraft come back only about
        // a second later.
        Play("press Space", "wait 0.2");
        Assert.Null(Find("FullVideo"));
        Assert.False(Enabled("AdButton"));
        Play("wait 1");
        Assert.NotNull(Find("MenuPcb"));
        Assert.True(Enabled("AdButton"));
    }

    [Fact]
    public void TheMenuShowsTheCouponWithTheCodeFromTheServer()
    {
        Menu();
        Assert.Matches("^Your coupon code: 1-[0-9A-F]{5}$", Text("CouponText"));
        Assert.NotNull(Find("CouponBackground"));
    }

    [Fact]
    public void AFailedOrBadlyFormattedAnswerIsLoggedAndSetsNoCode()
    {
        Menu();
        // A 400 answer and a body with no code are each logged, and neither leaves a code.
        Codes.DeleteCode();
        Codes.PreCodeURL = CouponUrl + "?action=unknown";
        Codes.RefreshCode(false);
        Play("wait 0.1");
        Assert.Contains("There was an error getting the code: 400", Output);
        Assert.False(Codes.IsCodeAvailable);
        Codes.PreCodeURL = Answering("Sorry, no coupons today");
        Codes.RefreshCode(false);
        Play("wait 0.1");
        Assert.Contains("Badly formatted code", Output);
        Assert.False(Codes.IsCodeAvailable);
    }

    [Fact]
    public void AStoredPostCodeFlagAsksForThePostCodeAndDeleteCodeClearsIt()
    {
        // A stored PostCode flag gives a 2- code, and DeleteCode clears the code and sets the flag
        // to 0.
        PlayerPrefs.SetInt("PostCode", 1);
        Menu();
        Assert.StartsWith("2-", Codes.Code);
        Codes.DeleteCode();
        Assert.False(Codes.IsCodeAvailable);
        Assert.Equal(0, PlayerPrefs.GetInt("PostCode", 1));
    }

    [Fact]
    public void TheAdButtonOpensTheOrderPanelWithTheCodeAndExitGivesTheMenuBack()
    {
        Menu();
        // The code pop-up on the order panel blocks its buttons and play until a click shrinks it.
        Play("click AdButton", "wait 1.1");
        Assert.Equal(1, Alpha("OrderPanel"));
        Assert.Matches(@"^Your coupon code is 1-[0-9A-F]{5}\.$", Text("CodePopUpText"));
        Assert.False(Enabled("OrderExitButton") || Enabled("OrderButton") || Enabled("PlayButton"));
        Play("press Mouse0", "wait 1");
        Assert.Equal(0, Scale("CodePopUp"));

        // The picture opens a full view of the product, and a click closes it. The order button
        // prints its press and the address it opens.
        Play("click Picture", "wait 0.5");
        Assert.Equal("ProductPicture", Get<UITexture>("FullView").mainTexture.name);
        Assert.Equal(1, Scale("FullView"));
        Assert.False(Enabled("OrderExitButton") || Enabled("OrderButton"));
        Play("press Mouse0", "wait 0.5", "click OrderButton");
        Assert.Equal(0, Scale("FullView"));
        Assert.Contains("Order Button Pressed on Menu", Output);
        Assert.Contains("Open URL: http://shop.example/order.html", Output);

        // Exit fades the panel out and restores the menu buttons and the aircraft.
        Play("click OrderExitButton", "wait 1.1");
        Assert.Equal(0, Alpha("OrderPanel"));
        Assert.True(Enabled("PlayButton") && Enabled("AdButton"));
        Assert.NotNull(Find("MenuPcb"));
    }

    [Fact]
    public void TheOrderPopUpSaysSoWithoutACodeAndThanksOnceThePostCodeIsStored()
    {
        // With scenes pointed at an address that gives no code, the pop-up says so and the order
        // coupon text stays empty.
        Scenes.Register("http://127.0.0.1:1/");
        Menu();
        Play("click AdButton", "wait 0.1");
        Assert.Equal("No coupon code yet: land on the runway to earn one.", Text("CodePopUpText"));
        Assert.Equal("", Text("OrderCouponText"));

        // Back on the coupon server with PostCode set, the text thanks the player and shows a 2-
        // code.
        Scenes.Register(CouponUrl);
        PlayerPrefs.SetInt("PostCode", 1);
        Menu();
        Play("click AdButton", "wait 0.1");
        Assert.Matches(@"^Thanks for landing! Your coupon code is 2-[0-9A-F]{5}\.$", Text("CodePopUpText"));
    }

    [Fact]
    public void TheAdSwitchesEveryAdTimeAndWrapsToTheFirst()
    {
        Menu();
        // By 6.5 seconds the first ad is fading, by 7.5 the second one shows, and by 21.5 the ads
        // have wrapped to the first.
        Play("wait 6.5");
        Assert.Equal("MenuAd1", Get<UITexture>("AdButton").mainTexture.name);
        Assert.True(Alpha("AdButton") < 1);
        Play("wait 1");
        Assert.Equal("MenuAd2", Get<UITexture>("AdButton").mainTexture.name);
        Play("wait 14");
        Assert.Equal("MenuAd1", Get<UITexture>("AdButton").mainTexture.name);
    }

    [Fact]
    public void TheAdPausesWhileTheOrderPanelIsOpenAndResumesAfter()
    {
        Menu();
        // While the order panel is open, nine seconds pass with no change or fade. Six seconds
        // after exit the ad is fading again.
        Play("click AdButton", "wait 1.1", "press Space", "wait 9");
        Assert.Equal("MenuAd1", Get<UITexture>("AdButton").mainTexture.name);
        Assert.Equal(1, Alpha("AdButton"));
        Play("click OrderExitButton", "wait 6");
        Assert.True(Alpha("AdButton") < 1);
    }

    [Fact]
    public void TheMenuAircraftTurnsAtItsSpeed()
    {
        Menu();
        Play("wait 1");
        // After one second the menu aircraft has turned 32 to 34 degrees about y.
        Assert.InRange(Find("MenuPcb").transform.rotation.eulerAngles.y, 32, 34);
    }
}
