/*
 * Steps whichever carousel is visible one choice left or right, checking the About scroll before
 * the home scroll, and sets its ignoreTouchForFrameHack flag after the step.
 */
using UnityEngine;

public class ScrolBtnsController : MonoBehaviour {
    [SerializeField]
    private RotateCollider aboutScroll;
    [SerializeField]
    private RotateCollider homescroll;

    private void moveLeft()
    {
        // Only one scroll is moved, and if neither is active in the hierarchy the call does
        // nothing.
        if (aboutScroll.gameObject.activeInHierarchy)
        {
            aboutScroll.PreviousGameChoice();
            aboutScroll.ignoreTouchForFrameHack = true;
            return;
        }
        else if (homescroll.gameObject.activeInHierarchy)
        {
            homescroll.PreviousGameChoice();
            homescroll.ignoreTouchForFrameHack = true;
        }
    }

    private void moveRight()
    {
        if (aboutScroll.gameObject.activeInHierarchy)
        {
            aboutScroll.NextGameChoice();
            aboutScroll.ignoreTouchForFrameHack = true;
            return;
        }
        else if (homescroll.gameObject.activeInHierarchy)
        {
            homescroll.NextGameChoice();
            homescroll.ignoreTouchForFrameHack = true;
        }
    }
}
