/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace CSGUI
{
    public class CSUISkillSlot : MonoBehaviour
    {
    }
}
