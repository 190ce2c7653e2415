/*
 * Plays the whole game through Session, which starts a scene at a chosen level, score and marble
 * layout, runs text commands (wait, swipe, key, press) and reports the screen through Show, Grid
 * and Board. Each test checks those reports and also SaveGameManager.SaveData, so scores, levels
 * and flags are checked as saved and not only as shown. Some tests turn on static flags of the
 * store, billing and ad classes (MarketPays, IranAppsBP, Pays, NoVideo) and turn them off again in
 * finally, since a static flag outlives the test that set it.
 */
using System.Linq;
using Skill.Android;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's jobs, played through the scenes the host builds.
/// </summary>
public class GameTests
{
    [Theory]
    [InlineData("fa_IR.UTF-8", "splash: SplashPersian 100% x 100%", "LevelText: مرحله | ۱")]
    [InlineData("en_US.UTF-8", "splash: SplashEnglish 50% x 50%", "LevelText: Level | 1")]
    public void SplashThenGameInTheSystemsLanguage(string lang, string splash, string levelText)
    {
        // The locale string picks the splash image and its size, and it also picks the level text,
        // where Persian writes level one with its own digit.
        Session.Start(lang);
        Session.Run("wait 0.1");
        Assert.Contains(splash, Session.Show());
        Session.Run("wait 2.5", "key Escape", "wait 0.1");
        Assert.Contains(levelText, Session.Show());
    }

    [Fact]
    public void ASwipeKnocksTheNextMarbleOnAndTheLastOneWinsTheLevel()
    {
        // After the level and the score come the marble cells as row and column pairs, here (2,1),
        // (2,5) and (6,4). Swiping (2,1) right stops it at (2,4), beside the marble it hits, and
        // that marble leaves the board, so Grid reads 2,4 6,4.
        Session.StartLevel(4, 0, 2, 1, 2, 5, 6, 4);
        Session.Run("swipe 2 1 right", "wait 1");
        Assert.Equal("2,4 6,4", Session.Grid());
        Session.Run("swipe 6 4 down", "wait 1");
        var shown = Session.Show();
        // Level 4, begun with a score of 0, should pay 20 when it is finished, and the saved score
        // must match what the page shows.
        Assert.Contains("page: LevelCompletePage", shown);
        Assert.Contains("LevelName: Level 4", shown);
        Assert.Contains("LevelScore: 20", shown);
        Assert.Equal(20, (int)SaveGameManager.SaveData.Score);
        // Next must open level 5, which should start with three marbles.
        Session.Run("press LevelCompletePage Next", "wait 0.1");
        Assert.Contains("LevelText: Level | 5", Session.Show());
        Assert.Equal(3, Session.Board().Length);
    }

    [Fact]
    public void AFoulIsUndoneAndPaidForAndTheThirdOpensHelp()
    {
        // Swiping (3,2) right hits (3,3) in the very next cell, which is the first foul, and
        // swiping it left meets no marble, the second. The third swipe is also a foul. Each foul
        // puts the grid back and takes 10, so the score goes from 100 to 90 and ends at 70.
        Session.StartLevel(5, 100, 3, 2, 3, 3, 3, 6);
        Session.Run("swipe 3 2 right", "wait 1");
        Assert.Equal("3,2 3,3 3,6", Session.Grid());
        Assert.Contains("Foul: A marble must not hit one right beside it.", Session.Show());
        Assert.Equal(90, (int)SaveGameManager.SaveData.Score);
        Session.Run("swipe 3 2 left", "wait 1");
        Assert.Contains("Foul: A marble must hit another marble.", Session.Show());
        Assert.Contains("page: StartPage", Session.Show());
        Session.Run("swipe 3 6 up", "wait 1");
        Assert.Equal("3,2 3,3 3,6", Session.Grid());
        Assert.Contains("page: HelpPage", Session.Show());
        Assert.Equal(70, (int)SaveGameManager.SaveData.Score);
    }

    [Fact]
    public void UndoTakesBackTheLastMoveForItsCost()
    {
        // (3,1) right stops at (3,3) and knocks (3,4) off the board. Undo must bring back all
        // three cells and cost 10.
        Session.StartLevel(5, 100, 3, 1, 3, 4, 6, 3);
        Session.Run("swipe 3 1 right", "wait 1");
        Assert.Equal("3,3 6,3", Session.Grid());
        Session.Run("press Board Undo true", "wait 0.1");
        Assert.Equal("3,1 3,4 6,3", Session.Grid());
        Assert.Equal(90, (int)SaveGameManager.SaveData.Score);
    }

    [Fact]
    public void AFullHintMakesTheSolversMoveForItsCost()
    {
        // The hint fill should be full after 1.1 s. Both hint tests fit a cost of 20 for each
        // marble on the board: here 3 × 20 = 60, which leaves 40 of the 100.
        Session.StartLevel(5, 100, 3, 1, 3, 4, 6, 3);
        Session.Run("wait 1.1");
        Assert.Contains("hint: 1.00", Session.Show());
        Session.Run("press HintButton Hint", "wait 1");
        Assert.Equal(2, Session.Board().Length);
        Assert.Equal(40, (int)SaveGameManager.SaveData.Score);
    }

    [Fact]
    public void AHintOnTenMarblesOrMoreIsSolvedOnAWorkerThread()
    {
        // Level 310 should open with ten marbles, the size at which the solve runs on a worker
        // thread.
        Session.StartLevel(310, 1000);
        int marbles = Session.Board().Length;
        Assert.Equal(10, marbles);
        var watch = System.Diagnostics.Stopwatch.StartNew();
        // The worker solves in real time while wait only moves game time. So the loop both runs
        // frames and sleeps, and it polls for up to 30 s until the hint fill shows full.
        while (watch.ElapsedMilliseconds < 30000 && !Session.Show().Contains("hint: 1.00"))
        {
            Session.Run("wait 0.1");
            System.Threading.Thread.Sleep(20);
        }
        Session.Run("wait 0.1", "press HintButton Hint", "wait 2");
        Assert.Equal(marbles - 1, Session.Board().Length);
        // Ten marbles at 20 each take 200 from 1000, which leaves 800.
        Assert.Equal(1000 - 20 * marbles, (int)SaveGameManager.SaveData.Score);
    }

    [Fact]
    public void AHintWithNoSolutionOrTooLittleScoreIsRefused()
    {
        // Two marbles side by side have no legal move, so the hint is refused as having no
        // solution.
        Session.StartLevel(5, 100, 3, 3, 3, 4);
        Session.Run("wait 1.1", "press HintButton Hint");
        Assert.Contains("Info: This layout has no solution. Undo a move.", Session.Show());
        // Here a hint would cost 2 × 20 = 40 against a score of 30. So the buy page opens, and the
        // grid and the score stay as they were.
        Session.StartLevel(5, 30, 3, 1, 3, 4);
        Session.Run("wait 1.1", "press HintButton Hint");
        var shown = Session.Show();
        Assert.Contains("page: BuyPage", shown);
        Assert.Contains("Info: You don't have enough score.", shown);
        Assert.Equal("3,1 3,4", Session.Grid());
        Assert.Equal(30, (int)SaveGameManager.SaveData.Score);
    }

    /// <summary>From level 30, plays six levels of five marbles without a hint: the challenge is offered.</summary>
    static void ReachChallenge()
    {
        Session.StartLevel(30, 1000);
        for (int i = 0; i < 6; i++)
        {
            Session.PlayLevel();
        }
        // The offer's 20 s, 400 reward and 100 cost are the numbers that the challenge tests below
        // depend on.
        var shown = Session.Show();
        Assert.Contains("page: ChallengePage", shown);
        Assert.Contains("ChallengeTime: 20", shown);
        Assert.Contains("ChallengeReward: 400", shown);
        Assert.Contains("ChallengeCost: 100", shown);
    }

    [Fact]
    public void AChallengeAcceptedAndWonPaysItsReward()
    {
        ReachChallenge();
        // The score is read after the offer, so the gain checked below counts only the accepted
        // challenge and the level played under it.
        int score = SaveGameManager.SaveData.Score;
        Session.Run("press ChallengePage Accept", "wait 1.5");
        // At 1.5 s into the 20 s timer, the display should read 19.
        Assert.Contains("TimerText: 19", Session.Show());
        while (Session.Board().Length > 1)
        {
            Session.PlayMove();
        }
        Assert.Contains("RewardScore: 400", Session.Show());
        // The 440 is 40 above the 400 reward. Once the level is won, the timer must be gone.
        Assert.Equal(score + 440, (int)SaveGameManager.SaveData.Score);
        Assert.DoesNotContain("TimerText", Session.Show());
    }

    [Fact]
    public void AChallengeRunOutCostsItsStake()
    {
        ReachChallenge();
        int score = SaveGameManager.SaveData.Score;
        // Waiting 20.5 s outlasts the 20 s timer, and losing must cost exactly the 100 stake.
        Session.Run("press ChallengePage Accept", "wait 20.5");
        Assert.Contains("Info: Time is up: you lost the challenge.", Session.Show());
        Assert.Equal(score - 100, (int)SaveGameManager.SaveData.Score);
    }

    [Fact]
    public void AChallengeRejectedGoesOnWithTheLevel()
    {
        ReachChallenge();
        Session.Run("press ChallengePage Reject", "wait 0.1");
        Assert.Contains("page: StartPage", Session.Show());
        Assert.DoesNotContain("TimerText", Session.Show());
        // Rejecting takes no stake and the level goes on, so a single move takes the five marbles
        // down to four.
        Assert.Equal(0, (int)SaveGameManager.SaveData.Cost);
        Session.PlayMove();
        Assert.Equal(4, Session.Board().Length);
    }

    [Fact]
    public void ProgressIsKeptWhenTheGameStartsAgain()
    {
        Session.StartLevel(5, 100, 3, 1, 3, 4, 6, 3);
        // The move is saved before Quit. After 5 s the quit flag must be set.
        Session.Run("swipe 3 1 right", "wait 1", "press Menu Quit", "wait 5");
        Assert.True(Engine.Quitting);
        // The restart must find what was saved: the grid after the move, level 5, the score still
        // at 100, and an undo that still reaches the first layout.
        Session.Start("en_US.UTF-8", true);
        Session.Run("wait 2.5");
        Assert.Equal("3,3 6,3", Session.Grid());
        Assert.Contains("LevelText: Level | 5", Session.Show());
        Assert.Contains("ScoreText: 100", Session.Show());
        Session.Run("press Board Undo true");
        Assert.Equal("3,1 3,4 6,3", Session.Grid());
    }

    [Fact]
    public void HelpOnLevelOneEscapeGoesBackAndQuitShowsTheAdvertisedGameForItsDelay()
    {
        // With no arguments the game should open on level one, which brings up the help page once
        // the splash is over.
        Session.Start();
        Session.Run("wait 2.5");
        Assert.Contains("page: HelpPage", Session.Show());
        Session.Run("key Escape");
        Assert.Contains("page: StartPage", Session.Show());
        // Quit shows an advertised game on the exit screen. The game must still be running 2.5 s
        // after the press and must have quit by 4.1 s.
        Session.Run("press Menu Quit", "wait 1");
        Assert.Contains("GameTitle: Stack Tower", Session.Show());
        Assert.Contains("device: open page com.example.stacktower", Session.Run("press ExitMenu OpenPage"));
        Session.Run("wait 1.5");
        Assert.False(Engine.Quitting);
        Session.Run("wait 1.6");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void TheExitScreenQuitsAtOnceWithNoAdvertisedGame()
    {
        // Built by hand outside any scene. The object stays inactive while its two Image fields
        // are filled, so the menu becomes active only once they are set. With no advertised game
        // it must quit within two frames.
        Engine.Reset();
        var go = new GameObject("Exit");
        go.SetActive(false);
        var exit = go.AddComponent<ExitMenu>();
        exit.Image = go.AddComponent<Image>();
        exit.ExitFill = go.AddComponent<Image>();
        go.SetActive(true);
        Engine.Frame();
        Engine.Frame();
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void ScorePackagesAreGivenOnlyWhenPaidAndNotWithACrackingTool()
    {
        Session.StartLevel(5, 100);
        // While the market doesn't pay, the purchase is refused and the score stays at 100.
        Assert.Contains("not paid", Session.Run("press Menu BuyPackage1"));
        Assert.Equal(100, (int)SaveGameManager.SaveData.Score);
        try
        {
            StoreInventory.MarketPays = true;
            Session.Run("press Menu BuyPackage2");
            // Package 2 adds 2500 to the 100 and also sets Adv, which turns banner ads off.
            Assert.Equal(2600, (int)SaveGameManager.SaveData.Score);
            Assert.True(SaveGameManager.SaveData.Adv);
            Assert.False(PlatformManager.BannerAdsEnabled);

            // With a cracking tool reported, the purchase is refused even though the market pays.
            AndroidUtil.Instance.CrackingToolInstalled = true;
            Session.Run("press Menu BuyPackage1");
            Assert.Contains("Info: Please remove the cheating tools.", Session.Show());
            Assert.Equal(2600, (int)SaveGameManager.SaveData.Score);
        }
        finally
        {
            // MarketPays is static, so it is turned off here even when an assertion fails.
            StoreInventory.MarketPays = false;
        }
    }

    [Fact]
    public void ScorePackagesThroughTheOtherBilling()
    {
        try
        {
            // Through this billing, package 3 adds 6000 only once Pays is set. Unpaid, the score
            // stays at 100.
            StoreSettings.IranAppsBP = true;
            Session.StartLevel(5, 100);
            Session.Run("press Menu BuyPackage3");
            Assert.Equal(100, (int)SaveGameManager.SaveData.Score);
            IranAppsInAppBillingHelper.Pays = true;
            Session.Run("press Menu BuyPackage3");
            Assert.Equal(6100, (int)SaveGameManager.SaveData.Score);
        }
        finally
        {
            StoreSettings.IranAppsBP = false;
            IranAppsInAppBillingHelper.Pays = false;
        }
    }

    [Fact]
    public void RatingTheGamePaysOnceAndAtBazzarNeedsALogin()
    {
        Session.StartLevel(5, 100);
        // Two presses leave 600, a single payment of 500 on top of the starting 100.
        Assert.Contains("device: open rate page", Session.Run("press Menu OpenComment"));
        Session.Run("press Menu OpenComment");
        Assert.Equal(600, (int)SaveGameManager.SaveData.Score);

        Session.StartLevel(5, 100);
        // With the market set to Bazzar, rating needs a login: no rate page opens and nothing is
        // paid.
        AndroidUtil.Instance.Market = AndroidUtil.MarketType.Bazzar;
        Assert.DoesNotContain("rate page", Session.Run("press Menu OpenComment"));
        Assert.Contains("Info: Please sign in to Bazaar first.", Session.Show());
        Assert.Equal(100, (int)SaveGameManager.SaveData.Score);
    }

    [Fact]
    public void TheCommentPageComesOnTheTenthLevel()
    {
        // Finishing level 9 reaches the tenth level, where the comment page should appear unless
        // the market is Bazzar.
        Session.StartLevel(9, 0, 2, 1, 2, 5);
        Session.PlayLevel();
        Assert.Contains("page: CommentPage", Session.Show());

        Session.StartLevel(9, 0, 2, 1, 2, 5);
        AndroidUtil.Instance.Market = AndroidUtil.MarketType.Bazzar;
        Session.PlayLevel();
        Assert.DoesNotContain("page: CommentPage", Session.Show());
    }

    [Fact]
    public void VideoAdOtherGamesPagesAndTheSignInLeaderboard()
    {
        Session.StartLevel(5, 100);
        Assert.Contains("ads: reward video shown", Session.Run("press Menu ShowAd"));
        try
        {
            // With NoVideo set, no ad is shown and the player is told to connect. The flag is
            // reset in finally.
            AdmobPlugin.NoVideo = true;
            Assert.DoesNotContain("ads:", Session.Run("press Menu ShowAd"));
            Assert.Contains("Info: Connect to the internet to watch an ad.", Session.Show());
        }
        finally
        {
            AdmobPlugin.NoVideo = false;
        }
        Assert.Contains("device: open page com.Better.MyGrave", Session.Run("press Menu OpenMyGrave"));
        // The first leaderboard press signs in, and the second posts the saved level's mixed
        // value.
        Assert.Contains("sign-in: signed in", Session.Run("press Menu ShowLeaderboardUI"));
        Assert.Contains("posted " + SaveGameManager.SaveData.Level.MixedValue, Session.Run("press Menu ShowLeaderboardUI"));
    }

    [Fact]
    public void MuteIsKeptAcrossRuns()
    {
        // Swiping (3,2) left meets no marble, which is a foul whose sound is shown. After muting
        // and restarting, the same foul must play no sound.
        Session.StartLevel(5, 100, 3, 2, 3, 6);
        Session.Run("swipe 3 2 left", "wait 1");
        Assert.Contains("sounds: Foul", Session.Show());
        Session.Run("press Global set_Mute true");
        Session.Start("en_US.UTF-8", true);
        Session.Run("wait 2.5", "swipe 3 2 left", "wait 1");
        Assert.DoesNotContain("sounds:", Session.Show());
    }
}
