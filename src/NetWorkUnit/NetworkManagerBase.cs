/*
 * Declares the error and timeout callback delegate types, both taking the connection number.
 */
namespace NetWorkUnit
{
    public class NetworkManagerBase
    {
        public delegate void OnSocketErrorEventDelegate(int which, string error);
        public delegate void OnSocketTimeoutDelegate(int which);
    }
}
