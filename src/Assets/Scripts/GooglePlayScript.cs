/*
 * Wraps Google Play Games sign-in, leaderboards and achievements behind a singleton component that
 * is found in the scene or created on first request. Signin and Signout activate the platform on
 * first use, then record the login state both in a static field and in the "GPlayLogin"
 * PlayerPrefs key, so it persists across restarts. Leaderboard and achievement calls go straight
 * to Social and ignore the result callbacks.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;


public class GooglePlayScript : MonoBehaviour
{
    private static GooglePlayScript _instance;
    public static GooglePlayScript getInstance()
    {
        // Unity's object bool check is false for a destroyed component too, so a destroyed
        // instance is looked up or recreated again.
        if (!_instance)
        {
            _instance = FindObjectOfType(typeof(GooglePlayScript)) as GooglePlayScript;
            if (!_instance)
            {
                var container = new GameObject();
                container.name = "GooglePlayScriptContainer";
                _instance = container.AddComponent(typeof(GooglePlayScript)) as GooglePlayScript;
            }
        }
        return _instance;
    }

    private static bool googleplayInited = false;

    /// <summary>
    /// -1 means not yet read from PlayerPrefs, 0 means signed out and 1 means signed in.
    /// </summary>
    private static int googleplayLogined = -1;

    public delegate void loginCallback(bool success);

    public void Init()
    {
        // Loading the saved state first means googleplayLogined is no longer -1 once the platform
        // is active.
        getLoginned();
        PlayGamesPlatform.Activate();
        googleplayInited = true;
    }

    public void Signin(loginCallback cbfunc)
    {
        if (googleplayInited == false)
        {
            Init();
        }

        // Both outcomes are saved, so a failed attempt overwrites an earlier success with 0 before
        // the callback runs.
        Social.localUser.Authenticate((bool success) => {
            if (success == true)
            {
                PlayerPrefs.SetInt("GPlayLogin", 1);
                googleplayLogined = 1;
            }
            else
            {
                PlayerPrefs.SetInt("GPlayLogin", 0);
                googleplayLogined = 0;
            }
            PlayerPrefs.Save();
            if(cbfunc != null) {
                cbfunc(success);
            }
        });
    }

    public void Signout()
    {
        if (googleplayInited == false)
        {
            Init();
        }

        // The platform is asked to sign out only when the cached state is 1. The cast relies on
        // Social.Active being the platform set by Activate in Init.
        if (googleplayLogined == 1)
        {
            PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
            platform.SignOut();

            PlayerPrefs.SetInt("GPlayLogin", 0);
            googleplayLogined = 0;
            PlayerPrefs.Save();
        }
    }

    public bool getLoginned()
    {
        if (googleplayLogined < 0)
        {
            // A missing key defaults to 0, so the first launch reports signed out.
            googleplayLogined = PlayerPrefs.GetInt("GPlayLogin", 0);
        }
        if (googleplayLogined > 0)
        {
            return true;
        }
        return false;
    }

    public void openLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    public void saveLeaderBoard(string id, long score)
    {
        Social.ReportScore(score, id, (bool success) =>
        {
        });
    }

    public void openAchivement()
    {
        Social.ShowAchievementsUI();
    }

    public void saveAchievement(string id, double percent)
    {
        Social.ReportProgress(id, percent, (bool success) =>
        {
        });
    }
}
