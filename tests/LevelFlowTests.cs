/*
 * Plays whole levels through the host's scenes and the SDK manager, checking both the scene flow
 * and the ad-channel calls recorded by the host. Start builds a level, sets the channel symbol,
 * marks the platform as Android by default and runs 0.1 s so start-up has happened. Click fires a
 * canvas button by its path. The cases cover winning, reward videos that pay for skip and help,
 * faded scene loads, exit and the back key, and how ad request types turn into activity calls for
 * each symbol.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelFlowTests {
    private static Level Start(string scene = "Level1", string symbol = "", bool android = true) {
        Level level = Level.Build(scene);
        level.sdk.symbol = symbol;
        if (android) {
            // The ad calls below are only expected on Android, which is why this is the default.
            Application.platform = RuntimePlatform.Android;
        }
        Host.Run(0.1f);
        return level;
    }

    private static void Click(string path) {
        // Invokes onClick directly, so no pointer input goes through the event system.
        GameObject.Find("GameCanvas").transform.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    public void AllIslandsCountedShowTheEndScreenAndCountOneWin(int earlierWins, bool interstitial) {
        Level level = Start();
        level.sdk.winCount = earlierWins;
        // Setting the island count to 2 is enough to end the level within the next 0.5 s. No seed
        // needs to be dragged.
        level.graphHandler.islandCount = 2;
        Host.Run(0.5f);
        Assert.True(level.endPanel.activeSelf);
        Assert.Equal(earlierWins + 1, level.sdk.winCount);
        // With 0 earlier wins no 5001 interstitial is shown. With 1 earlier win, so this is the
        // second, exactly one is shown.
        Assert.Equal(interstitial ? 1 : 0, Host.ActivityCalls.Count(call => call == "showInterstitialAd(5001)"));
    }

    [Fact]
    public void SkipPaysWithARewardVideoAndWinsOnCompletion() {
        Level level = Start();
        Click("Skip");
        // The pending video state records which button asked for the video. Completion of slot
        // 3001 then pays out the skip, a win and the end panel, and clears the state back to "".
        Assert.Equal("跳过", level.sdk.videoState);
        Assert.Equal("showRewardVideo(3001)", Host.ActivityCalls.Last());
        level.sdk.onAdComplete("3001");
        Assert.Equal(1, level.sdk.winCount);
        Assert.True(level.endPanel.activeSelf);
        Assert.Equal("", level.sdk.videoState);
    }

    [Fact]
    public void FailedAdClearsThePendingRewardWithAToast() {
        Level level = Start();
        Click("Skip");
        // A failure message clears the pending reward. The completion that follows finds nothing
        // to pay out, and only the toast is left.
        level.sdk.onAdFailed("3001");
        level.sdk.onAdComplete("3001");
        Assert.Equal("广告未准备好，请稍后再试！", Host.Toasts.Single());
        Assert.Equal(0, level.sdk.winCount);
        Assert.False(level.endPanel.activeSelf);
    }

    [Fact]
    public void FreeHelpIsHiddenUntilARewardVideoCompletes() {
        Level level = Start();
        // The free-help objects stay inactive until a reward video bought with the add button
        // completes.
        Assert.All(level.sceneController.free, free => Assert.False(free.activeSelf));
        Click("FreeAdd");
        Assert.Equal("增加", level.sdk.videoState);
        Assert.Equal("showRewardVideo(3001)", Host.ActivityCalls.Last());
        level.sdk.onAdComplete("3001");
        Assert.All(level.sceneController.free, free => Assert.True(free.activeSelf));
    }

    [Theory]
    [InlineData("Menu", "Level3")]
    [InlineData("Level1", "Level2")]
    public void LoadSceneFadesThenLoadsTheSavedOrGivenLevel(string from, string expected) {
        Level level = Start(from);
        // The saved level name is read only when leaving the menu. From Menu, Level3 from the
        // prefs wins over the requested Level2. From Level1, the requested Level2 loads. Either
        // way the loaded name is written back.
        PlayerPrefs.SetString("关卡", "Level3");
        level.sceneController.LoadScene("Level2");
        // After 0.5 s the fade-out trigger is set but the old scene is still active. The load
        // comes by 1.1 s, and it destroys the old level's graph handler.
        Host.Run(0.5f);
        Assert.Equal(from, SceneManager.GetActiveScene().name);
        Assert.Contains("fadeOut", level.sceneController.fadeController.GetComponent<Animator>().triggers);
        Host.Run(0.6f);
        Assert.Equal(expected, SceneManager.GetActiveScene().name);
        Assert.Equal(expected, PlayerPrefs.GetString("关卡", ""));
        Assert.False(level.graphHandler);
    }

    [Fact]
    public void FromBuildIndexSixARandomLevelLoadsAtOnce() {
        Level level = Start("Level6");
        // From Level6 the load skips the fade and picks a random build index from 2 to 6 within
        // one frame. The prefs still store the requested name, Level7.
        level.sceneController.LoadScene("Level7");
        Host.Frame();
        Assert.InRange(SceneManager.GetActiveScene().buildIndex, 2, 6);
        Assert.Equal("Level7", PlayerPrefs.GetString("关卡", ""));
    }

    [Fact]
    public void ReloadAndMenuButtonAskForAnInterstitial() {
        Level level = Start("Level2");
        level.sceneController.ReloadScene();
        Host.Run(1.1f);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.False(level.graphHandler);
        level = Start("Level2");
        // The menu button loads build index 0 within one frame. It closes banner 101 and then
        // shows interstitial 1001, in that order.
        Click("EndPanel/Button Menu");
        Host.Frame();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(new[] { "closeBanner(101)", "showInterstitialAd(1001)" }, Host.ActivityCalls);
    }

    [Theory]
    [InlineData("", false)]
    [InlineData("VIVO", true)]
    public void ExitFadesAndQuits(string symbol, bool throughSdk) {
        Level level = Start("Level1", symbol);
        level.sceneController.ExitApplication();
        Host.Run(1.1f);
        // With no symbol the host quits after the fade. With a channel symbol, onQuitGame() goes
        // to the activity and the host does not quit.
        Assert.Equal(!throughSdk, Host.HasQuit);
        Assert.Equal(throughSdk, Host.ActivityCalls.Contains("onQuitGame()"));
    }

    [Fact]
    public void AdSdkRegistersTheChannelSlotsLogsInAndAsksForTheBanner() {
        Start("Level1", "VIVO");
        // Exactly five slots are registered on start, in this order. Login follows after about 1 s
        // more, and the banner after 0.5 s more.
        Assert.Equal(new[] { "initBanner(YOUR_VIVO_BANNER_ID, 13650, 101, -1)", "initRewardVideo(YOUR_VIVO_REWARD_VIDEO_ID, jili, 3001, -1)",
            "initSpecAd(YOUR_VIVO_NATIVE_ICON_ID, icon, 4001, -1)", "initInterstitialAd(video_YOUR_VIVO_VIDEO_INTERSTITIAL_ID, 13652, 5001, -1)",
            "initInterstitialAd(YOUR_VIVO_INTERSTITIAL_ID, 13651, 1001, -1)" }, Host.ActivityCalls);
        Host.Run(1f);
        Assert.Equal("login()", Host.ActivityCalls.Last());
        Host.Run(0.5f);
        Assert.Equal("showBanner(101)", Host.ActivityCalls.Last());
        Host.Run(30f);
        // Within the next 30 s the banner is shown a second time.
        Assert.Equal(2, Host.ActivityCalls.Count(call => call == "showBanner(101)"));

        Start("Level1", "爱奇艺");
        // For this symbol, login() is already the last call after the 0.1 s start.
        Assert.Equal("login()", Host.ActivityCalls.Last());

        Level level = Start("Level1", "锤子");
        Host.Run(1.5f);
        level.sdk.AdShowRequest_Unity(3, 1001);
        // This channel uses banner slot 201. Skip(4) passes over the four calls made before the
        // banner. A type 3 request closes the banner first and then shows interstitial 1001.
        Assert.Equal(new[] { "showBanner(201)", "closeBanner(201)", "showInterstitialAd(1001)" }, Host.ActivityCalls.Skip(4));
    }

    [Theory]
    [InlineData("", 4, 2001, "showFullVideo(2001)")]
    [InlineData("魅族", 4, 2001, "showInterstitialAd(2001)")]
    [InlineData("233", 4, 2001, "showRewardVideo(3001)")]
    [InlineData("233", 1, 101, "")]
    [InlineData("233", 3, 1001, "")]
    [InlineData("", 33, 4001, "showSpecAd(4001)")]
    public void AdRequestTypesBecomeTheActivityCalls(string symbol, int type, int param, string call) {
        Level level = Start("Level1", symbol);
        // Clears the start-up calls so that only the request's own calls are compared.
        Host.ActivityCalls.Clear();
        level.sdk.AdShowRequest_Unity(type, param);
        Assert.Equal(call, string.Join(" ", Host.ActivityCalls));
    }

    [Fact]
    public void OnlyTheFirstSdkManagerSurvivesSceneLoads() {
        Level level = Start();
        // A second manager created later is destroyed by the scene load, and GetInstance keeps
        // returning the first one.
        SDKManager second = new GameObject("SDK 2").AddComponent<SDKManager>();
        SceneManager.LoadScene(2);
        Host.Frame();
        Assert.False(second);
        Assert.True(level.sdk);
        Assert.Same(level.sdk, SDKManager.GetInstance());

        Host.Reset(Level.Scenes, 1);
        GameObject scene = new GameObject("SDK");
        // Both components are added while the object is inactive, so their Awake methods run on
        // activation in the order they were added.
        scene.SetActive(false);
        SdkUser user = scene.AddComponent<SdkUser>();
        SDKManager sdk = scene.AddComponent<SDKManager>();
        scene.SetActive(true);
        Assert.Same(sdk, user.found);
        Assert.Same(sdk, SDKManager.GetInstance());
    }

    /// <summary>Asks for the SDK manager in its Awake, before the manager's own Awake.</summary>
    private class SdkUser : MonoBehaviour {
        public SDKManager found;
        private void Awake() { this.found = SDKManager.GetInstance(); }
    }

    [Fact]
    public void BackKeyOnAListedChannelQuitsThroughTheSdk() {
        Start("Level1", "OPPO");
        // On this channel one Escape press closes the banner, shows interstitial 1001 and quits
        // through the SDK, all in one frame.
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(new[] { "closeBanner(101)", "showInterstitialAd(1001)", "onQuitGame()" }, Host.ActivityCalls);
    }

    [Theory]
    [InlineData(0.5f, true)]
    [InlineData(2.5f, false)]
    public void BackKeyElsewhereQuitsOnASecondPressWithinTheCooldown(float wait, bool quits) {
        Start();
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("再按一次退出", Host.Toasts.Single());
        Assert.Equal("showInterstitialAd(1001)", Host.ActivityCalls.Last());
        Assert.False(Host.HasQuit);
        // The two cases pin the second-press window to somewhere between 0.5 s and 2.5 s. A late
        // press shows the toast again rather than quitting.
        Host.Run(wait);
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(quits, Host.HasQuit);
        Assert.Equal(quits ? 1 : 2, Host.Toasts.Count);
    }
}
