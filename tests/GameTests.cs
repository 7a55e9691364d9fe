using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share static state such as PlayerPrefs, pending reminders and trigger contacts, so the
/// assembly turns off parallel runs.
/// </summary>
public class GameTests
{
    private static PlayerController Player => Get<PlayerController>("Player");
    private static GameController Game => Get<GameController>("GameController");

    private static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();

    /// <summary>The example's scene on a fresh account, through its first frame.</summary>
    private static void Launch(Action account = null)
    {
        // The host and the prefs are cleared first and the account set-up runs before Build, so
        // the scene's first frame reads those values.
        EngineHost.Clear();
        PlayerPrefs.DeleteAll();
        account?.Invoke();
        Scene.Build();
        EngineHost.Frame();
    }

    private static void StartRun(Action account = null)
    {
        Launch(account);
        Scene.Click("GameController", "StartGame");
        Scene.Frames(1);
    }

    private static void Die()
    {
        Scene.Place("ObstacleCollider", 1, 3);
        Scene.Frames(10);
    }

    private static float Jump()
    {
        Scene.Swipe("up");
        var top = 0f;
        for (int i = 0; i < 80; i++)
        {
            Scene.Frames(1);
            top = Math.Max(top, Player.transform.position.y);
        }
        return top;
    }

    [Fact]
    public void CoinRowTurnsItsDirectChildrenOnly()
    {
        Launch();
        var coin = Scene.Place("Coin", 0, 50);
        var shine = new GameObject("Shine");
        shine.transform.parent = coin.transform;
        Scene.Frames(1);
        // One frame turns the coin 2 degrees about y, so its forward x is sin 2°; the child keeps
        // the identity rotation.
        Assert.Equal(Math.Sin(2 * Mathf.Deg2Rad), coin.transform.forward.x, 4);
        Assert.Equal(1, shine.transform.localRotation.w);
    }

    [Fact]
    public void WindowOpensWithItsTweenAndClosesAfterPlayingBack()
    {
        Launch();
        var screen = Scene.Find("DiceScreen");
        var panel = Scene.Find("DicePanel").transform;
        Scene.Run("open DiceScreen");
        Scene.Frames(20);
        Assert.Equal(1, panel.localScale.x);
        Scene.Click("DicePanel", "CloseWindow");
        // Five frames into the closing tween the scale lies between its ends, and the screen stays
        // active until the tween is done.
        Scene.Frames(5);
        Assert.True(screen.activeSelf);
        Assert.InRange(panel.localScale.x, 0.1f, 0.9f);
        Scene.Frames(15);
        Assert.False(screen.activeSelf);
        Scene.Run("open DiceScreen");
        Scene.Frames(20);
        Assert.True(screen.activeSelf);
    }

    [Fact]
    public void DailyLoginPaysTheNextDayAndResetsAfterAGap()
    {
        // Pay by days in a row before this login: 500, 750, 1000, then 5000 from the fourth day
        // on; the lit day picture stops at Day3.
        foreach (var (row, pay) in new[] { (0, 500), (1, 750), (2, 1000), (3, 5000), (6, 5000) })
        {
            Launch(() => { Account.LastLoginDate = DateTime.Today.AddDays(-1); Account.LoginDaysRow = row; });
            Assert.Equal(row + 1, Account.LoginDaysRow);
            Assert.Equal(pay, Account.Coins);
            Assert.Equal(1, Get<UITexture>("Day" + Math.Min(row, 3)).alpha);
        }
        // A two-day gap resets the row to 0; a second login on the same day keeps it at 2. Neither
        // shows the window or pays.
        foreach (var (days, row) in new[] { (-2, 0), (0, 2) })
        {
            Launch(() => { Account.LastLoginDate = DateTime.Today.AddDays(days); Account.LoginDaysRow = 2; });
            Assert.Equal(row, Account.LoginDaysRow);
            Assert.False(Scene.Find("DailyRewardWindow").activeSelf);
            Assert.Equal(0, Account.Coins);
        }
        // 86100 s is one day of 86400 s less 300 s.
        Assert.StartsWith("in 86100 s", EtceteraAndroid.pending[1488]);
        Assert.Contains("LastLoginDate=" + DateTime.Today.ToString("yyyy-MM-dd"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")));
    }

    [Fact]
    public void DiceRollPaysTheSettledFaceAndTheNextPressCloses()
    {
        // A face turned 180° about x pays 750 and lights reward picture 1; -90° pays 1000 and
        // lights picture 2. The screen then closes on a second roll press or on back.
        foreach (var (face, coins, texture, close) in new[] { (180, 750, 1, "click DiceScreen OnDiceRoll"), (-90, 1000, 2, "back") })
        {
            Launch();
            var screen = Get<DiceScreen>("DiceScreen");
            var closed = 0;
            screen.OnScreenClosed += () => closed++;
            Scene.Run("open DiceScreen");
            Scene.Click("DiceScreen", "OnDiceRoll");
            Assert.False(screen.dice.rigidbody.isKinematic);
            // Settles with the face up at once; a second roll would throw it again.
            screen.dice.rigidbody.isKinematic = true;
            screen.dice.transform.rotation = Quaternion.Euler(new Vector3(face, 0, 0));
            Scene.Run("back");
            Scene.Frames(80);
            Assert.Equal(coins, Account.Coins);
            Assert.Same(screen.highlighted, screen.rewardBgTextures[texture].mainTexture);
            Assert.Equal(0, closed);
            Scene.Run(close);
            Assert.Equal(1, closed);
            Assert.False(screen.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ContinueTakesHeartsOrLeadsToTheShop()
    {
        StartRun();
        var screen = Get<ContinueScreen>("ContinueScreen");
        var label = Get<UILabel>("PriceLabel");
        int ok = 0, closed = 0;
        screen.OnOkPressed += () => ok++;
        screen.OnClosePressed += () => closed++;
        Die();
        // The label reads price(hearts) and follows later changes to Account.Hearts while the
        // screen is shown.
        Assert.Equal("1(3)", label.text);
        Account.Hearts = 5;
        Assert.Equal("1(5)", label.text);
        Scene.Click("ContinueScreen", "OkPressed");
        Assert.Equal((1, 4, 2, true), (ok, Account.Hearts, Game.ContinuesInRow, Game.IsGameStarted));
        Assert.True(Scene.Find("TransitionScreen").activeSelf);

        Account.Hearts = 1;
        Die();
        // The next continue costs 2, more than the one heart left, so each press opens the dialog
        // and closing it returns here.
        Assert.Equal("2(1)", label.text);
        for (int i = 0; i < 2; i++)
        {
            Scene.Click("ContinueScreen", "OkPressed");
            Assert.Equal("Not enough hearts. Get more in the shop?", Get<UILabel>("DialogText").text);
            Scene.Click("DialogScreen", "ClosePressed");
            Assert.True(screen.gameObject.activeSelf);
        }
        Assert.False(Scene.Find("DialogScreen").activeSelf);
        Scene.Click("ContinueScreen", "ClosePressed");
        Assert.Equal((1, 1, 1), (ok, Account.Hearts, closed));
        Assert.False(screen.gameObject.activeSelf);

        Scene.Click("GameController", "StartGame");
        Account.Hearts = 0;
        Die();
        Assert.Equal("1(0)", label.text);
        Scene.Click("ContinueScreen", "OkPressed");
        Scene.Click("DialogScreen", "OkPressed");
        Assert.True(Scene.Find("ShopPremiumTab").activeSelf);
        Assert.True(screen.gameObject.activeSelf);

        EngineHost.Clear();
        Account.Hearts = 2;
        // Once the host is cleared, the label no longer follows Account.Hearts.
        Assert.Equal("1(0)", label.text);
    }

    [Fact]
    public void RewardedAdContinuesOnceAVideo()
    {
        StartRun();
        for (int continues = 2; continues <= 3; continues++)
        {
            Die();
            Scene.Click("ContinueScreen", "OkAdsPressed");
            Scene.Frames(1);
            // Each video continues the run without spending hearts, which stay at 3.
            Assert.Equal((continues, true, 3), (Game.ContinuesInRow, Game.IsGameStarted, Account.Hearts));
        }
    }

    [Fact]
    public void SwipesChangeLanesUnlessBlocked()
    {
        StartRun();
        // The middle lane is at x 50, with lanes 2.1 to each side; a swipe past an outer lane
        // leaves the runner where it is.
        foreach (var (swipe, x) in new[] { ("left", 47.9f), ("left", 47.9f), ("right", 50), ("right", 52.1f) })
        {
            Scene.Swipe(swipe);
            Scene.Frames(10);
            Assert.Equal(x, Player.transform.position.x);
        }
        Scene.Place("ObstacleCollider", 1, 3);
        Scene.Swipe("left");
        Scene.Frames(10);
        Assert.Equal(PlayerController.PlayerPosition.Right, Player.playerPosition);
    }

    [Fact]
    public void JumpsClimbAndComeDown()
    {
        StartRun();
        Scene.Frames(10);
        Assert.InRange(Jump(), 1.5f, 1.7f);
        Assert.Equal(0, Player.transform.position.y);
        Scene.Place("HighJump", 1, 2);
        Scene.Frames(5);
        Scene.Swipe("up");
        Scene.Frames(5);
        // No jump starts in the air.
        Assert.InRange(Jump(), 3.75f, 4.05f);
        Scene.Swipe("up");
        Scene.Frames(5);
        Scene.Swipe("down");
        Assert.Equal(-25, Player.GetComponent<Rigidbody>().velocity.y);
    }

    [Fact]
    public void ObstacleKillsUnlessProtected()
    {
        StartRun();
        var deaths = new List<bool>();
        Player.OnPlayerDead += deaths.Add;
        Scene.Click("MainScreen", "ProtectionPressed");
        Die();
        // The protected hit reports true and the run goes on; the next hit reports false and ends
        // it.
        Assert.Equal(new[] { true }, deaths);
        Assert.True(Game.IsGameStarted);
        Assert.False(Player.IsInvulnerable);
        Die();
        Assert.Equal(new[] { true, false }, deaths);
        Assert.False(Game.IsGameStarted);
        Assert.True(Scene.Find("ContinueScreen").activeSelf);
    }

    [Fact]
    public void BonusesRunTheirTimersAndCoinsCount()
    {
        StartRun();
        var timers = new List<float>();
        Player.OnTimerMagnetChanged += timers.Add;
        Player.OnTimerHighJumpChanged += timers.Add;
        Player.OnTimerRocketChanged += timers.Add;
        foreach (var (bonus, seconds, on) in new (string, float, Func<bool>)[] { ("Magnet", Account.MagnetTime, Player.IsMagnetEnabled),
            ("HighJump", Account.HighJumpTime, Player.IsHighJumpEnabled), ("Rocket", Account.RocketTime, Player.IsRocketEnabled) })
        {
            Scene.Place(bonus, 1, 2);
            // At 50 frames a second this stops 5 frames, 0.1 s, short of the bonus time, and the
            // next 10 frames pass it.
            Scene.Frames((int)(seconds * 50) - 5);
            Assert.True(on());
            Scene.Frames(10);
            Assert.False(on());
            Assert.Equal(0, timers[timers.Count - 1]);
        }
        Scene.Frames(50);
        Scene.Place("Protection", 1, 2);
        Scene.Frames(1995);
        var halo = Scene.Find("Halo");
        var shown = new List<bool>();
        for (int i = 0; i < 100; i++)
        {
            Scene.Frames(1);
            if (shown.Count == 0 || shown[shown.Count - 1] != halo.activeSelf)
            {
                shown.Add(halo.activeSelf);
            }
        }
        // Near the end of the protection the halo blinks three times before it goes away.
        Assert.Equal(new[] { true, false, true, false, true, false }, shown);
        Assert.False(Player.IsInvulnerable);

        Scene.Place("Coin", 1, 2);
        Scene.Frames(5);
        Assert.Equal(1, Account.Coins);
    }

    [Fact]
    public void HeadstartFliesTheRocketForTenSeconds()
    {
        StartRun();
        var finished = 0;
        Player.OnHeadstartFinished += () => finished++;
        Scene.Click("MainScreen", "HeadstartPressed");
        Assert.Equal(0, Account.Headstarts);
        // 490 frames are 9.8 s, still in the flight; 20 more pass the ten seconds.
        Scene.Frames(490);
        Assert.Equal(6.75f, Player.transform.position.y, 3);
        Scene.Frames(20);
        Assert.False(Player.IsRocketEnabled());
        Assert.Equal(1, finished);
        Scene.Click("MainScreen", "HeadstartPressed");
        Assert.False(Player.IsRocketEnabled());
    }

    [Fact]
    public void PreparePlayerPutsALiveRunnerBackAtTheStart()
    {
        StartRun(() => PlayerPrefs.SetInt("PlayerIndex", 1));
        Scene.Swipe("left");
        Scene.Place("ObstacleCollider", 0, 5);
        Scene.Frames(10);
        Scene.Click("MainScreen", "ProtectionPressed");
        Player.PreparePlayer();
        // PlayerIndex 1 shows Model1; the lane, the protection and the dead flag are all reset.
        Assert.Equal("(50.00, 0.30, 15.00)", Player.transform.position.ToString());
        Assert.Equal(PlayerController.PlayerPosition.Middle, Player.playerPosition);
        Assert.False(Player.IsInvulnerable);
        Assert.False(Scene.Find("Model0").activeSelf);
        Assert.True(Scene.Find("Model1").activeSelf);
        Assert.False(Player.GetComponentInChildren<Animator>().GetBool(Get<AnimationHash>("GameController").Dead));
    }

    [Fact]
    public void CameraSizeFollowsTheOrientation()
    {
        Launch();
        foreach (var (orientation, size) in new[] { ("landscape", 6), ("portrait", 10) })
        {
            Scene.Run("orientation " + orientation);
            Scene.Frames(1);
            Assert.Equal(size, Camera.main.orthographicSize);
        }
    }
}
