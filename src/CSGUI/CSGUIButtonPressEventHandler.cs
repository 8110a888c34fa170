/*
 * Repeats a numeric callback while a UI element is held down, raising the number the longer the
 * hold lasts. Pointer down resets the timers, fires once with 1 and starts the Update work;
 * pointer up or exit stops it. After press_delay_interval, Update fires the callback roughly every
 * event_interval seconds. Every multi_interval seconds it also raises the multiplier that is
 * passed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using LuaInterface;

namespace CSGUI
{
    [Serializable]
    public class OnNumberHandler : UnityEngine.Events.UnityEvent<int>
    {
    }

    public class CSGUIButtonPressEventHandler : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerExitHandler
    {
        private float start_press_time = 0.0f;      // 整体的事件触发间隔
        private float start_multiplier_time = 0.0f; // 事件*10的触发间隔
        private float press_delay = 0.0f;           // 连续点击的触发间隔
        private int multiplier = 1; // *10次数
        private int multiplier_count = 1;

        public float event_interval = 0.1f;
        public float multi_interval = 1.0f;
        public int multiplier_factor = 10;    // *10
        public float press_delay_interval;

        private bool is_updating = false;        // Update是否开启

        public OnNumberHandler OnPressingCallback = new OnNumberHandler(); // 连续触发回调函数

        void Reset()
        {
            start_press_time = 0.0f;
            start_multiplier_time = 0.0f;
            multiplier = 1;
            multiplier_count = 1;
            press_delay = 0.0f;
        }

        [NoToLua]
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Reset();
            is_updating = true;
            OnPressingCallback.Invoke(multiplier);
        }

        [NoToLua]
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            is_updating = false;
        }

        [NoToLua]
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            is_updating = false;
        }

        void Update()
        {
            if (!is_updating)
                return;

            // Unscaled time keeps the repeat running when Time.timeScale is 0.
            press_delay += Time.unscaledDeltaTime;

            if (press_delay < press_delay_interval)
                return;

            ProcessPressing();
        }

        private void ProcessPressing()
        {
            start_press_time += Time.unscaledDeltaTime;
            if (start_press_time > event_interval)
            {
                OnPressingCallback.Invoke(multiplier);
                start_press_time = 0.0f;
            }
            start_multiplier_time += Time.unscaledDeltaTime;
            if (start_multiplier_time > multi_interval)
            {
                // multiplier_count starts at 1 and is post-incremented, so with a factor of 10 the
                // passed value becomes 10, then 20, then 30 after each multi_interval.
                multiplier = multiplier_count++ * multiplier_factor;
                start_multiplier_time = 0.0f;
            }
        }
    }
}
