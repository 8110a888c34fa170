// Stand-in for the "Book - Page Curl" asset: the page state and the two calls a reader's drag makes,
// StartFlip and EndFlip, around the virtual page-turn hooks that a subclass overrides. No curl is drawn.
using UnityEngine;
using UnityEngine.UI;

public enum FlipMode { RightToLeft, LeftToRight }

public class Book : MonoBehaviour
{
    public Image Left;
    public Image Right;
    public Image LeftNext;
    public Image RightNext;
    public Image Shadow;
    public Image ShadowLTR;
    public int currentPage = 0;
    protected FlipMode mode;

    public void StartFlip(FlipMode flipMode)
    {
        mode = flipMode;
        PageTurnStart();
    }

    public void EndFlip(bool turned)
    {
        if (!turned)
        {
            PageUnTurn();
            return;
        }
        currentPage += mode == FlipMode.LeftToRight ? -2 : 2;
        PageTurnEnd();
    }

    public virtual void PageTurnStart() { }
    public virtual void PageTurnEnd() { }
    public virtual void PageUnTurn() { }
}
