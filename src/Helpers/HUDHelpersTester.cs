/*
 * Inspector tool: once Test is pressed, it spawns floating text above this object's Creature every
 * second until stopped or destroyed.
 */
using System.Collections;
using UnityEngine;

using Framework;
using GameLogic;
using AdvancedInspector;

namespace Helpers
{
    public class HUDHelpersTester : MonoBehaviour
    {
        public int which;
        public string text = "123456";
        public Vector3 direction = Vector3.zero;

        [Inspect]
        void Test()
        {
            // Stopping first keeps repeated presses from running several loops at once.
            StopAllCoroutines();
            StartCoroutine(DoTest());
        }

        private IEnumerator DoTest()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                HUDHelpers.SimpleFloatTextEntity(which, gameObject.GetComponent<Creature>(), text, direction);
            }
        }
    }
}
