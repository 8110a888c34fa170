/*
 * Receives SDK results on the persistent GameObject that IOSSDKHelper.InitSDK creates under the
 * name it searches for. Each method takes one string, logs it and forwards it to the matching
 * callback stored in IOSSDKHelper. When that callback is unset, nothing happens beyond the log, so
 * a result that arrives before any callback is registered is only logged.
 */
using UnityEngine;

namespace Helpers
{
    public class IOSObserver : MonoBehaviour
    {
        public void OnSDKInit(string info)
        {
            Debug.LogFormat("OnSDKInit:{0}", info);
            if (IOSSDKHelper.onInitCallback != null)
            {
                IOSSDKHelper.onInitCallback(info);
            }
        }

        public void OnSDKLoginSuccess(string userInfo)
        {
            Debug.LogFormat("OnSDKLoginSuccess:{0}", userInfo);
            if (IOSSDKHelper.onLoginSuccessCallback != null)
            {
                IOSSDKHelper.onLoginSuccessCallback(userInfo);
            }
        }

        public void OnSDKLoginFailed(string errorMsg)
        {
            Debug.LogFormat("OnSDKLoginFailed:{0}", errorMsg);
            if (IOSSDKHelper.onLoginFailedCallback != null)
            {
                IOSSDKHelper.onLoginFailedCallback(errorMsg);
            }
        }

        public void OnSDKLogout()
        {
            Debug.LogFormat("OnSDKLogout");
            if (IOSSDKHelper.onLogoutCallback != null)
            {
                // Logout carries no payload, so its callback receives an empty string.
                IOSSDKHelper.onLogoutCallback(string.Empty);
            }
        }

        public void OnSDKPaySuccess(string info)
        {
            Debug.LogFormat("OnSDKPaySuccess:{0}", info);
            if (IOSSDKHelper.onPaySuccessCallback != null)
            {
                IOSSDKHelper.onPaySuccessCallback(info);
            }
        }

        public void OnSDKPayFailed(string info)
        {
            Debug.LogFormat("OnSDKPayFailed:{0}", info);
            if (IOSSDKHelper.onPayFailedCallback != null)
            {
                IOSSDKHelper.onPayFailedCallback(info);
            }
        }
    }
}
