/*
 * Holds a creature's id and serverid attributes and works out where floating text sits above it.
 */
using UnityEngine;

namespace GameLogic
{
    public class CreatureAttribute
    {
        public int id;
        public int serverid;
    }

    public class Creature : MonoBehaviour
    {
        public CreatureAttribute attribute = new CreatureAttribute();
        public float floatingTextHeight = 2f;

        public Vector3 FloatingTextPosition
        {
            // Example: at position (1, 0, 3) with the default height of 2, the text goes at (1, 2,
            // 3).
            get { return transform.position + Vector3.up * floatingTextHeight; }
        }
    }
}
