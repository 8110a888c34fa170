/*
 * Turns each pointer click that the event system delivers to this object into an invocation of
 * OnClickEvent's listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CSGUI
{
    public class CSGUIClickHandler : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent OnClickEvent = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClickEvent.Invoke();
        }
    }
}
