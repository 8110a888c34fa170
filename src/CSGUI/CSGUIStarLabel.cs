/*
 * Draws a row of stars as two Images whose width is a multiple of their sprite width: a frame
 * image sized for the total count and a solid image sized for the lit count. InitStar sets both at
 * once. SetStarNum either sets the lit count at once or, when an effect star is assigned, moves it
 * one star per step. Each step animates the effect star over the slot being added or removed, then
 * calls back to redraw the count and continue until the target is reached. _destSolidNum holds the
 * target and _starSolidNum holds the count currently drawn.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CSGUI
{
    /// <summary>
    /// UGUI星星组件
    /// </summary>
    public class CSGUIStarLabel: MonoBehaviour, IStarLabel
    {
        public Image _starFrame;
        public Image _starSolid;
        public RectTransform _EffectStar;

        public int _starTotalNum = 1; // 星星总数量
        public int _starSolidNum;     // 亮星星数量
        /// <summary>
        /// Target of the step animation, compared with _starSolidNum after every step; _SetStarNum
        /// does not update it.
        /// </summary>
        private int _destSolidNum;    // 目标亮星数量
        /// <summary>
        /// Together with _unitHeight, the on-screen size of one star; each image is scaled by this
        /// over its sprite's pixel size.
        /// </summary>
        public float _unitWidth;      // 单个星星宽度
        public float _unitHeight;     // 单个星星高度
        /// <summary>
        /// Duration of each one-star tween, so going from 1 to 4 lit stars takes three steps of
        /// this length.
        /// </summary>
        public float _delayTime = 0.5f;  // 每步时间延迟


        public  void SetStarActive(bool active)
        {
            this.gameObject.SetActive(active);
        }

        #region 外部接口

        /// <summary>
        /// 初始化星星面板的显示
        /// </summary>
        public void InitStar(int totalNum, int SolidNum)
        {
            this.SetTotalNum(totalNum);
            this._SetStarNum(SolidNum);
        }

        /// <summary>
        /// 设置总的星星数目
        /// </summary>
        /// <param name="num">数目大小</param>
        public void SetTotalNum(int num)
        {
            _starTotalNum = num;
            if (_starFrame != null && _starFrame.sprite != null)
            {
                Rect frameRect = _starFrame.sprite.rect;
                // The width covers the count in sprite pixels and the scale maps one sprite cell
                // to _unitWidth: a 40-pixel sprite with 5 stars and _unitWidth 30 gives
                // sizeDelta.x 200 and scale.x 0.75, a row 150 units wide.
                _starFrame.rectTransform.sizeDelta = new Vector2(frameRect.width * _starTotalNum, frameRect.height);
                _starFrame.rectTransform.localScale = new Vector3(_unitWidth / frameRect.width, _unitHeight / frameRect.height, 1f);
            }
            return;
        }


        /// <summary>
        /// 设置亮星的数目
        /// </summary>
        /// <param name="num">数目</param>
        public void SetStarNum(int num)
        {
            // Equal counts start no animation, so the effect star is not shown. Only the target is
            // recorded, which also ends a step loop already running at its next callback.
            if (num == this._starSolidNum)  // 目标值就是当前显示值
            {
                _destSolidNum = num;
                return;
            }

            _destSolidNum = num;

            if (_EffectStar != null)
            {
                // Shown here and hidden by OnAddShowSolidStar once the drawn count reaches the
                // target.
                _EffectStar.gameObject.SetActive(true);
                DoAddSolidStar(_delayTime);
                return;
            }

            // Without an effect star the count jumps straight to the target.
            _SetStarNum(num);
            return;
        }

        /// <summary>
        /// 设置星星的数目
        /// </summary>
        /// <param name="totalNum">星星总数目</param>
        /// <param name="starNum">亮星的数目</param>
        public void SetStarLabel(int totalNum, int starNum)
        {
            this.SetTotalNum(totalNum);
            SetStarNum(starNum);
        }
        #endregion

        #region 内部实现
        private void Awake()
        {
            this.Init();
        }

        private void OnDestroy()
        {
            // Kills the effect star's tweens so their OnAddShowSolidStar callback does not run
            // after the component is gone.
            _EffectStar.DOKill();
        }

        #region 初始化
        protected void Init()
        {
            // Draws the inspector-set counts on wake, before any external call.
            this.SetTotalNum(this._starTotalNum);
            this._SetStarNum(this._starSolidNum);
        }
        #endregion

        #region 亮星逐只增加显示
        private void DoAddSolidStar(float duration)
        {
            // This is only reached while the counts differ, so the else branch means the drawn
            // count is above the target.
            if(_starSolidNum < _destSolidNum) // 累加
            {
                _starSolidNum += 1;
                // 设置特效星星的初始位置
                Vector2 startPos = _EffectStar.anchoredPosition;
                // This is the centre of the slot being lit. With _unitWidth 30 and the count going
                // from 2 to 3, x = 30 * 2.5 = 75, the middle of the third star.
                startPos.x = _unitWidth * (_starSolidNum - 0.5f);
                startPos.y = _unitHeight * 0.5f;
                _EffectStar.anchoredPosition = startPos;
                _EffectStar.localScale = Vector3.zero;
                Image effectStarImg = _EffectStar.GetComponent<Image>();
                if (effectStarImg != null)
                {
                    Rect effectStarRect = effectStarImg.sprite.rect;
                    Vector3 scale = new Vector3(_unitWidth / effectStarRect.width, _unitHeight / effectStarRect.height, 1);
                    _EffectStar.DOKill(false);
                    // The effect star grows from zero to one star's size with overshoot. The solid
                    // image is redrawn only in OnComplete, so the new star appears lit when the
                    // tween ends.
                    _EffectStar.DOScale(scale, duration).SetEase(Ease.OutBack).OnComplete(OnAddShowSolidStar);
                    // Adds two full turns to the current rotation over the same duration.
                    _EffectStar.DORotate(new Vector3(0, 0, 360 * 2), duration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad);
                }
                else
                {
                    // Without an Image on the effect star, the count jumps straight to the target
                    // and no tween is started.
                    _SetStarNum(_destSolidNum);
                }
            }
            else // 递减
            {
                _starSolidNum -= 1;
                // 设置特效星星的初始位置
                Vector2 startPos = _EffectStar.anchoredPosition;
                // This is the centre of the slot being removed. Going from 3 to 2 with _unitWidth
                // 30 gives x = 30 * 2.5 = 75, again the third star.
                startPos.x = _unitWidth * (_starSolidNum + 0.5f);
                startPos.y = _unitHeight * 0.5f;
                _EffectStar.anchoredPosition = startPos;
                Image effectStarImg = _EffectStar.GetComponent<Image>();
                if (effectStarImg != null)
                {
                    // For removal, the solid row shrinks at once. The effect star then starts at
                    // full size over the freed slot and shrinks to zero.
                    _SetStarNum(_starSolidNum);
                    Rect effectStarRect = effectStarImg.sprite.rect;
                    _EffectStar.localScale = new Vector3(_unitWidth / effectStarRect.width, _unitHeight / effectStarRect.height, 1);
                    _EffectStar.DOKill(false);
                    _EffectStar.DOScale(Vector3.zero, duration).SetEase(Ease.InQuad).OnComplete(OnAddShowSolidStar);
                    _EffectStar.DORotate(new Vector3(0, 0, 360 * 2), duration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad);
                }
                else
                {
                    _SetStarNum(_destSolidNum);
                }
            }
        }

        /// <summary>
        /// Runs when a step's scale tween completes. The count has already moved by one, so this
        /// redraws it and then either starts the next step or hides the effect star. A target
        /// changed by SetStarNum during the step is picked up here.
        /// </summary>
        private void OnAddShowSolidStar()
        {
            // 增加1亮星
            _SetStarNum(_starSolidNum);
            if(_starSolidNum != _destSolidNum) // 当增加了亮星之后，值又不相等了，则要继续动画
            {
                DoAddSolidStar(_delayTime);
            }
            else
            {
                // 隐藏特效星星；停留动画，注，ps默认了此次特效星星至少要进行1次变化
                _EffectStar.gameObject.SetActive(false);
            }
        }

        #endregion

        /// <summary>
        /// Sets the drawn count and resizes the solid image immediately, with the same width and
        /// scale rule as SetTotalNum.
        /// </summary>
        private void _SetStarNum(int num)
        {
            this._starSolidNum = num;
            if (_starSolid != null && _starSolid.sprite != null)
            {
                Rect solidRect = _starSolid.sprite.rect;
                _starSolid.rectTransform.sizeDelta = new Vector2(solidRect.width * _starSolidNum, solidRect.height);
                _starSolid.rectTransform.localScale = new Vector3(_unitWidth / solidRect.width, _unitHeight / solidRect.height, 1f);
            }
        }

        #endregion
    }

}
