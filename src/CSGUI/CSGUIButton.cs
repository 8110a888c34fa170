/*
 * Switches a tab button's image between a selected and an unselected sprite through
 * Image.overrideSprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CSGUI
{
    // 页签 里的按钮事件，当选中的时候 切换图片
    public class CSGUIButton : MonoBehaviour
    {

        // 按钮的 图片设置
        [AdvancedInspector.Inspect, AdvancedInspector.Group("components")]
        public Sprite selecteSprite;
        [AdvancedInspector.Inspect, AdvancedInspector.Group("components")]
        public Sprite UnSelecteSprite;
        [AdvancedInspector.Inspect, AdvancedInspector.Group("components")]
        public Image btnImage;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Sets overrideSprite only when the sprite for the requested state is assigned; if it is
        /// null, the image keeps what it last showed.
        /// </summary>
        public void SetOnSelected(bool isSelected)
        {
            if (isSelected && selecteSprite != null)
            {
                this.btnImage.overrideSprite = this.selecteSprite;
            }

            if (!isSelected && UnSelecteSprite != null)
            {
                this.btnImage.overrideSprite = UnSelecteSprite;
            }
        }
    }
}
