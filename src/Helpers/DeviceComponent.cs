/*
 * Per-frame pump for native integrations: each Update delivers at most one queued device event and
 * ticks the SDK platform, and OnGUI passes the key-code name of each key event to DeviceHelper.
 */
using UnityEngine;

namespace Helpers
{
    public class DeviceComponent : MonoBehaviour
    {
        void Update()
        {
            DeviceHelper.ProcessDeviceEvent();
            SDKPlatform.Instance.OnUpdate();
        }

        void OnGUI()
        {
            if (Input.anyKeyDown)
            {
                Event current = Event.current;
                if (current != null && current.isKey)
                {
                    DeviceHelper.OnKeyPressEvent(current.keyCode.ToString());
                }
            }
        }
    }
}
