/*
 * Declares SoundManager as an empty MonoBehaviour component with no members.
 */
using UnityEngine;

namespace GameCore
{
    public class SoundManager : MonoBehaviour
    {
    }
}
