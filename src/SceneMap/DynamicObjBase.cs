/*
 * A component whose SetObjActive toggles the active state of its own GameObject.
 */
using UnityEngine;

namespace SceneMap
{
    public class DynamicObjBase : MonoBehaviour
    {
        public void SetObjActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
