/*
 * Shows one of two card faces each frame from the object's Y rotation: angles within 90 degrees of
 * zero show reverse and hide positive, other angles do the opposite, so rotating the card about Y
 * swaps faces.
 */
using AdvancedInspector;
using UnityEngine;

namespace CSGUI
{
    /// <summary>
    /// 翻转卡牌
    /// </summary>
    [AdvancedInspector.AdvancedInspector]
    public class CSGUIFlipCard : MonoBehaviour
    {
        // 卡牌正面
        [Inspect]
        public GameObject positive;
        // 卡牌反面
        [Inspect]
        public GameObject reverse;

        void Start()
        {

        }

        void Update()
        {
            //先取模，方便运算
            var yAngle = transform.eulerAngles.y % 360;

            //小于90度情况，是正面时
            //大于270度情况，是正面后在计算时出现比首次翻牌时大360度值
            if (0 <= yAngle && yAngle < 90 || 270 <= yAngle && yAngle < 360)
            {
                positive.SetActive(false);
                reverse.SetActive(true);
            }
            else
            {//反面
                // For example, y = 180 lands here, so positive is shown.
                positive.SetActive(true);
                reverse.SetActive(false);
            }
        }
    }
}
