/*
 * Implements IBugly by storing the version string. AppVersion stays null until SetAppVersion is
 * called.
 */
namespace Helpers
{
    /// <summary>
    /// 非 Android 平台：不上报，只记下版本号。
    /// </summary>
    public class BuglyForDefault : IBugly
    {
        public string AppVersion { get; private set; }

        public void SetAppVersion(string appVersion)
        {
            AppVersion = appVersion;
        }
    }
}
