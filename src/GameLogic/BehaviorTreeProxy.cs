/*
 * A component with a Group number; EnableBehavior and DisableBehavior only toggle its own enabled
 * flag.
 */
using UnityEngine;

namespace GameLogic
{
    public class BehaviorTreeProxy : MonoBehaviour
    {
        public int Group;

        public void EnableBehavior()
        {
            enabled = true;
        }

        public void DisableBehavior()
        {
            enabled = false;
        }
    }
}
