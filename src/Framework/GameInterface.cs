/*
 * Shows a player notice as a three-second toast.
 */
namespace Framework
{
    public static class GameInterface
    {
        public static void SendPlayerNotify(string msg)
        {
            CSGUI.CSGUIManager.Instance.ShowToast(msg, 3f);
        }
    }
}
