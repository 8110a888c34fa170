/*
 * Switches the app's start-up state by adding the matching script to a persistent #Application
 * object, creating that object on first use. eInstall adds FirstInstallScript and eLoading adds
 * GameDLL.UpdateScript. Each call adds a new component, so calling twice with the same state adds
 * it twice.
 */
using UnityEngine;

namespace GameCore
{
    public static class ApplicationStateController
    {
        public enum eApplicationState
        {
            eInstall,
            eLoading,
        }

        public static void ChangeState(eApplicationState state)
        {
            Debug.Log("ApplicationStateController ChangeState " + state);
            // Reusing the object found by name keeps a single #Application across state changes
            // and scene loads.
            GameObject app = GameObject.Find("#Application");
            if (app == null)
            {
                app = new GameObject("#Application");
                Object.DontDestroyOnLoad(app);
            }
            switch (state)
            {
                case eApplicationState.eInstall:
                    app.AddComponent<FirstInstallScript>();
                    break;
                case eApplicationState.eLoading:
                    app.AddComponent<GameDLL.UpdateScript>();
                    break;
            }
        }
    }
}
