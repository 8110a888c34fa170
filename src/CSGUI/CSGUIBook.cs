/*
 * Swaps page content objects between a holding container and the four page slots inherited from
 * Book as pages turn. PageItems lists the content in page order, and the inherited currentPage and
 * flip mode pick which four consecutive items go to the LeftNext, Left, Right and RightNext slots.
 * PageTurnStart first parks every held item in PageContainer and reassigns the four content fields
 * for the new spread. PageTurnEnd or PageUnTurn then moves the items that stay visible into the
 * static slots and parks the rest. These calls share the four content fields, so PageTurnEnd and
 * PageUnTurn act on whatever the last PageTurnStart assigned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CSGUI
{
    public class CSGUIBook : Book
    {

        /// <summary>
        /// Holding parent for content that is in no slot; every item taken out of a slot is
        /// reparented here.
        /// </summary>
        public Transform PageContainer;

        /// <summary>
        /// Content placed in, or meant for, the inherited Left slot. After PageTurnEnd it can sit
        /// under a different slot, because only its parent changes and not this field.
        /// </summary>
        public Transform LeftContent;

        public Transform RightContent;

        public Transform LeftNextContent;

        public Transform RightNextContent;

        [AdvancedInspector.Inspect]
        public FlipMode FileMode
        {
            get { return mode; }
        }
        [AdvancedInspector.Inspect]
        protected void InitialPageItems()
        {
            if (currentPage >= PageItems.Count)
            {
                
            }
        }
        /// <summary>
        /// An index outside this list leaves the matching slot empty instead of failing.
        /// </summary>
        public List<Transform> PageItems = new List<Transform>();

        /// <summary>
        /// Rebuilds the slot assignment for a left-to-right turn. All four held items are parked
        /// and their fields cleared first, so no item stays under an old slot. Items currentPage-3
        /// through currentPage then fill LeftNext, Left, Right and RightNext.
        /// </summary>
        protected void TurnPageLeftToRight(bool turning)
        {
            if (LeftContent != null)
            {
                LeftContent.SetParent(PageContainer.transform, false);
                LeftContent = null;
            }

            if (RightContent != null)
            {
                RightContent.SetParent(PageContainer.transform, false);
                RightContent = null;
            }

            if (LeftNextContent != null)
            {
                LeftNextContent.SetParent(PageContainer.transform, false);
                LeftNextContent = null;
            }

            if (RightNextContent != null)
            {
                RightNextContent.SetParent(PageContainer.transform, false);
                RightNextContent = null;
            }

            // 赋值新的pageItem
            // current page N - 3
            int currentPageIndex = currentPage - 3;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                LeftNextContent = PageItems[currentPageIndex];
            }

            currentPageIndex = currentPage - 2;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                LeftContent = PageItems[currentPageIndex];
            }

            currentPageIndex = currentPage - 1;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                RightContent = PageItems[currentPageIndex];
            }

            currentPageIndex = currentPage;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                RightNextContent = PageItems[currentPageIndex];
            }

            // Left and Right, the turning leaves, are parented only when turning is true; the Next
            // slots are always parented.
            if (turning)
            {
                if (LeftContent != null)
                {
                    LeftContent.SetParent(Left.transform, false);
                }
                if (RightContent != null)
                {
                    RightContent.SetParent(Right.transform, false);
                }
            }
            if (LeftNextContent != null)
            {
                LeftNextContent.SetParent(LeftNext.transform, false);
            }

            if (RightNextContent != null)
            {
                RightNextContent.SetParent(RightNext.transform, false);
            }
        }

        /// <summary>
        /// Same sequence for a right-to-left turn, but the window runs from currentPage-1 to
        /// currentPage+2. With currentPage 4 the slots take items 3, 4, 5 and 6, and near the end
        /// of the list the higher slots stay empty.
        /// </summary>
        protected void TurnPageRightToLeft(bool turning)
        {
            if (LeftContent != null)
            {
                LeftContent.SetParent(PageContainer.transform, false);
                LeftContent = null;
            }

            if (RightContent != null)
            {
                RightContent.SetParent(PageContainer.transform, false);
                RightContent = null;
            }

            if (LeftNextContent != null)
            {
                LeftNextContent.SetParent(PageContainer.transform, false);
                LeftNextContent = null;
            }

            if (RightNextContent != null)
            {
                RightNextContent.SetParent(PageContainer.transform, false);
                RightNextContent = null;
            }

            int currentPageIndex = currentPage - 1;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                LeftNextContent = PageItems[currentPageIndex];
            }
            currentPageIndex = currentPage;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                LeftContent = PageItems[currentPageIndex];
            }
            currentPageIndex = currentPage + 1;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                RightContent = PageItems[currentPageIndex];
            }
            currentPageIndex = currentPage + 2;
            if (currentPageIndex >= 0 && currentPageIndex < PageItems.Count)
            {
                RightNextContent = PageItems[currentPageIndex];
            }
            if (turning)
            {
                if (LeftContent != null)
                {
                    LeftContent.SetParent(Left.transform, false);
                }
                if (RightContent != null)
                {
                    RightContent.SetParent(Right.transform, false);
                }
            }
            if (LeftNextContent != null)
            {
                LeftNextContent.SetParent(LeftNext.transform, false);
            }

            if (RightNextContent != null)
            {
                RightNextContent.SetParent(RightNext.transform, false);
            }
        }

        /// <summary>
        /// Moves every child of page0 under page1 except the Shadow and ShadowLTR objects. Children
        /// are walked from the last index down because each SetParent removes a child from page0
        /// and shifts the later indices, so counting upward would skip some.
        /// </summary>
        public void ReparentChildren(Transform page0, Transform page1)
        {
            int children = page0.childCount;
            for (int i = children - 1; i >= 0; i--)
            {
                Transform t = page0.GetChild(i);
                if (t != Shadow && t != ShadowLTR)
                {
                    // Passing false keeps the child's local position, rotation and scale, so it
                    // sits at the same offset inside page1.
                    t.SetParent(page1, false);
                }
            }
        }

        /// <summary>
        /// Runs when a turn begins and passes true so the turning leaves get their content too.
        /// </summary>
        public override void PageTurnStart()
        {
            if (mode == FlipMode.LeftToRight)
            {
                TurnPageLeftToRight(true);
            }
            else
            {
                TurnPageRightToLeft(true);
            }
        }

        // 当翻页执行完毕时调用（动画执行完成）
        public override void PageTurnEnd()
        {
            // After a left-to-right turn that started at currentPage 6, items 3 and 4 stay
            // visible: 3 under LeftNext and 4, held in LeftContent, under RightNext. Items 5 and 6
            // are parked and their fields cleared.
            if (mode == FlipMode.LeftToRight)
            {
                if (LeftNextContent != null)
                {
                    LeftNextContent.SetParent(LeftNext.transform, false);
                }

                if (LeftContent != null)
                {
                    LeftContent.SetParent(RightNext.transform, false);
                }

                if (RightContent != null)
                {
                    RightContent.SetParent(PageContainer, false);
                    RightContent = null;
                }

                if (RightNextContent != null)
                {
                    RightNextContent.SetParent(PageContainer, false);
                    RightNextContent = null;
                }
            }
            else
            {
                // Mirror of the branch above: the former Right item becomes the visible page under
                // LeftNext, RightNext keeps its item, and the Left pair is parked and cleared.
                if (RightContent != null)
                {
                    RightContent.SetParent(LeftNext.transform, false);
                }

                // A Unity object converts to false when it is null or destroyed, so this test
                // matches the != null checks elsewhere.
                if (RightNextContent)
                {
                    RightNextContent.SetParent(RightNext.transform, false);
                }
                if (LeftContent != null)
                {
                    LeftContent.SetParent(PageContainer, false);
                    LeftContent = null;
                }

                if (LeftNextContent != null)
                {
                    LeftNextContent.SetParent(PageContainer, false);
                    LeftNextContent = null;
                }
            }
        }

        /// <summary>
        /// Settles the slots the opposite way from PageTurnEnd. For left-to-right, the Left pair is
        /// parked and cleared, the Right item moves under LeftNext and RightNext keeps its item;
        /// with currentPage 6 that leaves items 5 and 6 showing. Right-to-left mirrors this, with
        /// the Left item moving under RightNext.
        /// </summary>
        public override void PageUnTurn()
        {
            if (mode == FlipMode.LeftToRight)
            {
                if (LeftContent != null)
                {
                    LeftContent.SetParent(PageContainer.transform, false);
                    LeftContent = null;
                }

                if (LeftNextContent != null)
                {
                    LeftNextContent.SetParent(PageContainer.transform, false);
                    LeftNextContent = null;
                }

                if (RightContent)
                {
                    RightContent.SetParent(LeftNext.transform, false);
                }

                if (RightNextContent)
                {
                    RightNextContent.SetParent(RightNext.transform, false);
                }
            }
            else
            {
                if (RightContent != null)
                {
                    RightContent.SetParent(PageContainer.transform, false);
                    RightContent = null;
                }

                if (RightNextContent != null)
                {
                    RightNextContent.SetParent(PageContainer.transform, false);
                    RightNextContent = null;
                }

                if (LeftContent)
                {
                    LeftContent.SetParent(RightNext.transform, false);
                }

                if (LeftNextContent)
                {
                    LeftNextContent.SetParent(LeftNext.transform, false);
                }
            }
        }
    }

}
