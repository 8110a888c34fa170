/*
 * Declares CommandPool as an empty MonoBehaviour with no members.
 */
using UnityEngine;

namespace GameState.Command
{
    public class CommandPool : MonoBehaviour
    {
    }
}
