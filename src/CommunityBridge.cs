/*
 * Opens the game's community page. The public handler only opens a fixed web URL. The private
 * Android routine uses the package manager to test whether a community app's package is installed.
 * If it is not, it opens a web landing page; otherwise it starts a VIEW intent on a custom-scheme
 * link that carries a back scheme.
 */
using UnityEngine;
public class CommunityBridge
{
    private static void OpenOfficialCommunity_android()
    {
        // NOTE: androidのLobiアプリが入っていない場合は、WebのLobiを開きます。
        using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
                {
                    AndroidJavaObject lobiIntent = null;

                    // getLaunchIntentForPackage returns null when the package is not installed,
                    // and any exception from the Java call is swallowed, so both cases reach the
                    // web fallback.
                    try { lobiIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.kayac.nakamap"); }
                    catch (System.Exception)
                    {
                    }

                    if (lobiIntent == null)
                    {
                        // 未インストール
                        Application.OpenURL("https://web.lobi.co/special/community-lp/alteil_chronicle?backScheme=alchro:");
                    }
                    else
                    {
                        // インストール済み
                        lobiIntent.Dispose();

                        using (var intent = new AndroidJavaObject("android.content.Intent"))
                        {
                            using (var uri = new AndroidJavaClass("android.net.Uri"))
                            {
                                // setAction and setData return the Intent itself, so each result
                                // is requested as an object and discarded.
                                intent.Call<AndroidJavaObject>("setAction", "android.intent.action.VIEW");
                                intent.Call<AndroidJavaObject>("setData", uri.CallStatic<AndroidJavaObject>("parse", "lobi://game_community?gameId=alteil_chronicle&backScheme=alchro:"));
                                currentActivity.Call("startActivity", intent);
                            }
                        }
                    }
                }
            }
        }

    }

    public static void officialCommunityHandler()
    {
		Application.OpenURL("https://community.example/official");
    }

}
