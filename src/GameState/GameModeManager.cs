/*
 * Publishes the most recently awakened GameModeManager as Instance. It forwards application
 * lifecycle to every IGameStateListener component on the same GameObject: StartupApplication in
 * Start and QuitApplication on application quit.
 */
using UnityCommon;
using UnityEngine;

namespace GameState
{
    public class GameModeManager : MonoBehaviour
    {
        public static GameModeManager Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            foreach (IGameStateListener listener in GetComponents<IGameStateListener>())
            {
                listener.StartupApplication();
            }
        }

        void OnApplicationQuit()
        {
            foreach (IGameStateListener listener in GetComponents<IGameStateListener>())
            {
                listener.QuitApplication();
            }
        }

        void OnDestroy()
        {
            // Instance is cleared only if it still points here, so destroying an older copy after
            // a newer one has awoken keeps the newer reference.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
