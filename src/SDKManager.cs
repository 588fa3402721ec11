/*
 * Connects a Unity game to an Android ad plugin, which it reaches through the current activity of
 * com.unity3d.player.UnityPlayer. One persistent SDKManager reads `symbol` in Start and, for each
 * recognized value, registers that channel's ads with the activity and schedules a repeating
 * banner request. Game code asks for ads through AdShowRequest_Unity, passing an integer type code
 * and a slot. The plugin reports back through the on-Ad methods, and onAdComplete uses the public
 * `videoState` field to decide which reward to grant on a scene object. Update handles the back
 * key, either handing the exit to the plugin or requiring a second press within
 * `backButtonCooldown` seconds.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;
using static UnityEngine.GameObject;

public class SDKManager : MonoBehaviour
{
    /// <summary>
    /// Holds the first manager whose Awake ran; any later copy destroys itself in Awake, so only
    /// this one survives scene loads.
    /// </summary>
    private static SDKManager instance;
    public int winCount;
    /// <summary>
    /// `ao` keeps the activity for Login, InitializeAds and the toast code; it stays null until
    /// Start runs on Android, so those calls must come after that.
    /// </summary>
    private AndroidJavaClass ac = null;
    private AndroidJavaObject ao = null;
    private SDKManager() { }
    /// <summary>
    /// `instance` is only assigned in Awake, so a component found or created here becomes the
    /// singleton through its own Awake.
    /// </summary>
    public static SDKManager GetInstance()
    {
        if (instance == null)
        {
            // Before its Awake the scene's manager is found; without one, one is made.
            return FindObjectOfType<SDKManager>() ?? new GameObject("SDKManager").AddComponent<SDKManager>();
        }
        return instance;
    }
    private void Awake()
    {
        gameObject.name = "SDKManager";
        // Unity's bool conversion treats a destroyed manager as absent; DestroyImmediate removes
        // the duplicate at once, so its Start and Update never run.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else
            DontDestroyOnLoad(gameObject);
        instance = this;
    }
    void Start()
    {
        // Off Android nothing here runs, so no ads are registered and `ao` stays null.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                ao = ac.GetStatic<AndroidJavaObject>("currentActivity");
                // Each branch's param becomes the slot later used for showing: 201 for the banner,
                // 1001 for the interstitial, 2001 for the full video and 3001 for the reward
                // video; a symbol matching no branch, including the default "", registers nothing
                // and schedules no banner.
                if (symbol=="锤子")
                {
                    InitializeAds("initBanner", "12255", "12255", 201, -1);
                    InitializeAds("initInterstitialAd", "12254", "12254", 1001, -1);
                    InitializeAds("initFullVideo", "12253", "12253", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    // Runs ShowB by name 1.5 s after Start and then every 30 s, so renaming ShowB
                    // silently stops the banner.
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "BMQD")
                {
                    InitializeAds("initBanner", "12252", "12252", 201, -1);
                    InitializeAds("initInterstitialAd", "12251", "12251", 1001, -1);
                    InitializeAds("initFullVideo", "12250", "12250", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "糖果")
                {
                    InitializeAds("initBanner", "12258", "12258", 201, -1);
                    InitializeAds("initInterstitialAd", "12257", "12257", 1001, -1);
                    InitializeAds("initFullVideo", "12256", "12256", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "海启分")
                {
                    InitializeAds("initBanner", "12468", "12468", 201, -1);
                    InitializeAds("initInterstitialAd", "12467", "12467", 1001, -1);
                    InitializeAds("initFullVideo", "12466", "12466", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "爱奇艺")
                {
                    InitializeAds("initBanner", "12432", "12432", 201, -1);
                    InitializeAds("initInterstitialAd", "12431", "12431", 1001, -1);
                    InitializeAds("initFullVideo", "12430", "12430", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    ao.Call("login");
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "233")
                {
                    // This channel registers only the reward video and schedules no banner, and
                    // AdShowRequest_Unity also skips banner and interstitial calls for it.
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                }
                else if (symbol == "易用汇")
                {
                    InitializeAds("initBanner", "12742", "12742", 201, -1);
                    InitializeAds("initInterstitialAd", "12744", "12744", 1001, -1);
                    InitializeAds("initFullVideo", "12743", "12743", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "酷比")
                {
                    InitializeAds("initBanner", "13295", "13295", 201, -1);
                    InitializeAds("initInterstitialAd", "13296", "13296", 1001, -1);
                    InitializeAds("initFullVideo", "13297", "13297", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "2345")
                {
                    InitializeAds("initBanner", "13548", "13548", 201, -1);
                    InitializeAds("initInterstitialAd", "13549", "13549", 1001, -1);
                    InitializeAds("initFullVideo", "13550", "13550", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "VIVO")
                {
                    // This branch registers its banner under 101, two interstitials under the
                    // separate params 5001 and 1001, and a spec ad under 4001; Login is deferred
                    // by one second through Invoke.
                    InitializeAds("initBanner", "YOUR_VIVO_BANNER_ID", "13650", 101, -1);
                    InitializeAds("initRewardVideo", "YOUR_VIVO_REWARD_VIDEO_ID", "jili", 3001, -1);
                    InitializeAds("initSpecAd", "YOUR_VIVO_NATIVE_ICON_ID", "icon", 4001, -1);
                    InitializeAds("initInterstitialAd", "video_YOUR_VIVO_VIDEO_INTERSTITIAL_ID", "13652", 5001, -1);
                    InitializeAds("initInterstitialAd", "YOUR_VIVO_INTERSTITIAL_ID", "13651", 1001, -1);
                    Invoke("Login", 1f);
                    InvokeRepeating("ShowB", 1.5f, 30f);

                }
            }
        }
    }

    /// <summary>
    /// Invoked by name from Start; relies on `ao`, which Start sets.
    /// </summary>
    public void Login()
    {
        ao.Call("login");
    }

    /// <summary>
    /// Start reads this once, so it must be set before Start runs; Update and AdShowRequest_Unity
    /// read it again on every call.
    /// </summary>
    public string symbol = "";

    public float backButtonCooldown; // 两次按键之间的时间间隔
    /// <summary>
    /// Counts up from 0 after a first press; reaching backButtonCooldown clears backButtonPressed.
    /// </summary>
    private float backButtonTimer;
    private bool backButtonPressed;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // For these symbols every press requests interstitial 1001 and then hands the exit to
            // the plugin, with no second press needed.
            if (symbol=="OPPO" || symbol == "VIVO" || symbol== "爱奇艺" || symbol== "联想" || symbol=="美图")
            {
                AdShowRequest_Unity(3, 1001);
                Quit_Unity();
            }
            else
            {
                // Example with a cooldown of 2: the first press at t=0 resets the timer, and a
                // second press at 1.2 s quits; after 2 s the flag clears, so the next press counts
                // as a first one again. With a cooldown of 0 the flag never clears, so any later
                // press quits.
                if (backButtonPressed)
                {
                    Debug.Log("OTHER第二次点击退出");
                    Application.Quit();
                }
                else
                {
                    Debug.Log("OTHER第一次点击退出");
                    AdShowRequest_Unity(3, 1001);
                    backButtonPressed = true;
                    backButtonTimer = 0f;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        AndroidJavaClass makeToast = new AndroidJavaClass("android.widget.Toast");
                        // The toast is built inside runOnUiThread because Android views must be
                        // created on the UI thread.
                        ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                           makeToast.CallStatic<AndroidJavaObject>("makeText", ao, "再按一次退出", makeToast.GetStatic<int>("LENGTH_SHORT")).Call("show")));
                    }
                }
            }
        }
        // Clamping to the cooldown stops this branch until the next first press sets the timer
        // back to 0.
        if (backButtonTimer < backButtonCooldown)
        {
            backButtonTimer += Time.deltaTime;
            if (backButtonTimer >= backButtonCooldown)
            {
                backButtonTimer = backButtonCooldown;
                backButtonPressed = false;
            }
        }
    }

    public void ShowB()
    {
        // Uses the slot recorded by the last banner registration, or 101 if none was registered.
        AdShowRequest_Unity(1, bannerSlot);
    }

    // The slot the channel registered its banner under.
    private int bannerSlot = 101;

    /// <summary>
    /// Passes all four arguments to the activity method named by Method; for banners it also
    /// records param, so ShowB and the close-before-interstitial step target the same slot.
    /// </summary>
    void InitializeAds(string Method, string adId, string openId, int param, int limit)
    {
        if (Method == "initBanner")
            bannerSlot = param;
        ao.Call(Method, adId, openId, param, limit);
    }

    /// <summary>
    /// Type selects the call: 1 and 2 show and close the banner, 11 and 22 the native banner, 3 the
    /// interstitial, 4 the full video, 5 the reward video, 33 the spec ad and 6 the splash ad;
    /// other codes, and any platform but Android, do nothing. It looks up the activity itself
    /// rather than using `ao`.
    /// </summary>
    public void AdShowRequest_Unity(int Type, int param)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                //创建activity 对象
                AndroidJavaObject javaobj = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                if (javaobj != null)
                {
                    //给sdk下发指令
                    if (Type == 1)
                    {
                        if(symbol != "233")
                        javaobj.Call("showBanner", param);
                    }
                    else if (Type == 2)
                    {
                        if(symbol != "233")
                        javaobj.Call("closeBanner", param);
                    }
                    else if (Type == 11)
                    {
                        javaobj.Call("showNativeBanner", param);
                    }
                    else if (Type == 22)
                    {
                        javaobj.Call("closeNativeBanner", param);
                    }
                    else if (Type == 3)
                    {
                        if(symbol != "233")
                        {
                            // The banner is closed before any interstitial is shown.
                            javaobj.Call("closeBanner", bannerSlot);
                            javaobj.Call("showInterstitialAd", param);
                        }
                    }
                    else if (Type == 4)
                    {
                        // Type 4 becomes an interstitial for "魅族", and for "233" the reward video
                        // at its fixed slot 3001 regardless of param.
                        if (symbol == "魅族")
                            javaobj.Call("showInterstitialAd", param);
                        else if (symbol == "233")
                            javaobj.Call("showRewardVideo", 3001);
                        else
                            javaobj.Call("showFullVideo", param);
                    }
                    else if (Type == 5)
                    {
                        javaobj.Call("showRewardVideo", param);
                    }
                    else if(Type==33)
                    {
                        javaobj.Call("showSpecAd", param);
                    }
                    else if (Type == 6)
                    {
                        javaobj.Call("showSplashAd");
                    }
                }
            }
        }

    }
    public void Quit_Unity()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                //创建activity 对象
                AndroidJavaObject javaobj = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                // Shutdown is left to the plugin's onQuitGame; Application.Quit is not called on
                // this path.
                javaobj.Call("onQuitGame");
            }
        }
    }

    //unity回调sdk侧的方法
    //广告加载准备成功回调方法
    public void onAdReady(Object obj)
    {
        Debug.Log("WDunity_onAdReady:" + obj.ToString());
    }

    //广告关闭回调方法
    public void onAdClose(Object obj)
    {
        Debug.Log("WDunity_onAdClose:" + obj.ToString());
    }

    //广告显示方法回调方法
    public void onAdShow(Object obj)
    {
        Debug.Log("WDunity_onAdShow:" + obj.ToString());
    }
    //广告显示失败方法回调方法
    public void onAdFailed(Object obj)
    {
        Debug.Log("WDunity_onAdFailed:" + obj.ToString());
        // Only when a reward request is pending does a failure show a toast; clearing the state
        // means a later completion grants nothing.
        if (videoState == "增加" || videoState=="跳过")
        {
            AndroidJavaClass makeToast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                makeToast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", makeToast.GetStatic<int>("LENGTH_SHORT")).Call("show")));
            videoState = "";
        }
        
    }
    //广告点击回调方法
    public void onAdClick(Object obj)
    {
        Debug.Log("WDunity_onAdClick:" + obj.ToString());
    }

    public void onAdComplete(Object obj)
    {
        // A completion with any other state, such as one from an interstitial, grants nothing.
        // Each reward is found by object name, so the scene must contain an object with that exact
        // name and component.
        if (videoState == "增加")
        {
            Find("SceneController").GetComponent<SceneController>().FreeAdd2();
            // Clearing the state right after granting keeps one completion from granting twice.
            videoState = "";
        }
        if (videoState == "跳过")
        {
            Find("Level").GetComponent<GraphHandler>().Skip2();
            videoState = "";
        }
    }

    /// <summary>
    /// Only "增加" and "跳过" have meaning; it is cleared to "" after the reward is granted or the ad
    /// fails.
    /// </summary>
    public string videoState="";
}

public class callBackInfo
{
    public string type;
    public string param;
    public string msg;
}

/// <summary>
/// Names for ad actions; AdShowRequest_Unity takes a plain int with its own codes, not these
/// values.
/// </summary>
public enum AdType
{
    Null = 0,
    ShowBanner = 1,
    CloseBanner = 2,
    ShowNativeBanner = 3,
    CloseNativeBanner = 4,
    ShowInterstitialAd = 5,
    ShowReward = 6,//激励视频
    ShowFullScreenVideo = 7,
    ShowNativeInterstitialAd = 8,
    ShowSplashAd = 9
}
