// Stand-in for the UIMotion UI-transition plug-in: the switches the game sets and StopTransition.
using UnityEngine;

namespace UIMotion
{
    public class UITransition : MonoBehaviour
    {
        public bool CallEntryWhenEnanbled = true;

        [System.Obsolete("use CallEntryWhenEnanbled and the explicit exit call")]
        public bool CallExitWhenDisable = true;

        public bool IsPlaying { get; private set; }

        public void StopTransition() { IsPlaying = false; }
    }
}
