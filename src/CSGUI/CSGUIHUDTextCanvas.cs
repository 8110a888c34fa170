/*
 * Spawns floating text labels under a chosen child of this canvas. Each label moves along a
 * direction for one second and is then destroyed. The last instance to wake becomes Instance,
 * which is cleared only if that same instance is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CSGUI
{
    /// <summary>
    /// 飘字画布：文字沿方向移动一秒后销毁。
    /// </summary>
    public class CSGUIHUDTextCanvas : MonoBehaviour
    {
        public static CSGUIHUDTextCanvas Instance { get; private set; }

        const float LifeTime = 1f;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void SpawnSpriteText(int which, Vector3 pos, string text, Vector3 direction, int parentIndex)
        {
            GameObject go = new GameObject("HUDText_" + which);
            // parentIndex selects an existing child transform; an index at or past the child count
            // makes GetChild throw.
            go.transform.SetParent(transform.GetChild(parentIndex), false);
            go.transform.localPosition = pos;
            go.AddComponent<Text>().text = text;
            StartCoroutine(Float(go.transform, direction));
        }

        IEnumerator Float(Transform t, Vector3 direction)
        {
            float passed = 0;
            while (passed < LifeTime)
            {
                // Because the coroutine yields first, a label starts moving on the next frame.
                // direction is in units per second, so (0, 50, 0) lifts the label about 50 units
                // over its life.
                yield return null;
                passed += Time.deltaTime;
                t.localPosition = t.localPosition + direction * Time.deltaTime;
            }
            Destroy(t.gameObject);
        }
    }
}
