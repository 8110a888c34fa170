/*
 * Stores a slot index; Unity adds CSUISkillSlot wherever this component is attached.
 */
using CSGUI;
using UnityEngine;

[RequireComponent(typeof(CSUISkillSlot))]
public class SkillSlotCollector : MonoBehaviour
{
    public int slotIndex = 0;

    private void Awake()
    {
      
    }
}
