/*
 * A component that only stores a game mode name string.
 */
using UnityEngine;

namespace GameState
{
    public class ARPGMode : MonoBehaviour
    {
        public string GameModeName;
    }
}
