/*
 * Interface with a single method for passing in the app version string.
 */
namespace Helpers
{
    public interface IBugly
    {
        void SetAppVersion(string appVersion);
    }
}
