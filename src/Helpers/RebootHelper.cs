/*
 * Restarts the app on Android through a Java object's doRestart, quits it on iOS, and on other
 * platforms only sends the player a notice.
 */
using Framework;
using UnityEngine;

namespace Helpers
{
    public static class RebootHelper
    {
        /// <summary>
        /// 重启软件
        /// </summary>
        public static void Reboot()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                {
                    using (AndroidJavaClass cls = new AndroidJavaClass("j1.JF9"))
                    {
                        // Both Java handles are disposed by the using blocks once doRestart has
                        // been called.
                        using (AndroidJavaObject someObject = cls.CallStatic<AndroidJavaObject>("GetStance"))
                        {
                            someObject.Call("doRestart",2000);
                        }
                    }
                }
                    break;
                case RuntimePlatform.IPhonePlayer:
                    // iOS has no restart path here; the app only quits.
                    Application.Quit();
                    break;
                default:
                    GameInterface.SendPlayerNotify("Reboot只对Android有效");
                    break;
            }
        }
    }
}
