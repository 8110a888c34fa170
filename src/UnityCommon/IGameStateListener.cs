/*
 * Four callbacks: application startup, entering game state, leaving game state, and quitting.
 */
namespace UnityCommon
{
    public interface IGameStateListener
    {
        void StartupApplication();
        void EnterGameState();
        void LeaveGameState();
        void QuitApplication();
    }
}
