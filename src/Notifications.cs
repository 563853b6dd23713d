/*
 * Shows a timed message on a single panel. Show forwards to the last instance that woke, and
 * ShowMessage cancels any running display, waits the given seconds, then fades the object out and
 * hides the panel. coroutine stays non-null from the start of a display until the fade ends, which
 * is what IsShowing reports.
 */
using UnityEngine;
using System.Collections;

public class Notifications : MonoBehaviour
{
	public UIPanel panel;
	public UILabel label;

	static Notifications instance;

    private float duration;

    private IEnumerator coroutine;
    private TweenAlpha fade;

	private void Awake ()
	{
		panel.gameObject.SetActive(false);
		instance = this;
    }
	
	private void OnDestroy ()
	{
		instance = null;
    }

    public static void Show (string message, float duration)
	{
		// Does nothing when no instance exists, for example after it has been destroyed.
		if (instance)
			instance.ShowMessage(message, duration);
    }

    // Show message with timeout
    public void ShowMessage (string message, float duration)
    {
        if (coroutine != null)
        {
            StopProcess();
        }

        label.text = message;
        panel.gameObject.SetActive(true);
        this.duration = duration;

        coroutine = DoShowingProcess();
        StartCoroutine(coroutine);
    }

    private IEnumerator DoShowingProcess ()
    {
        yield return new WaitForSeconds(duration);

        fade = TweenAlpha.Begin(gameObject, 1f, 0f, 0f);
        fade.SetOnFinished(FadeFinished);
    }

    private void FadeFinished ()
    {
        // Resetting the tween restores the starting alpha, so the next message is visible again.
        fade.ResetToBeginning();
        fade = null;

        panel.gameObject.SetActive(false);
        coroutine = null;
    }

    private void StopProcess ()
    {
        if (fade != null)
        {
            fade.ResetToBeginning();
            fade.enabled = false;
            fade = null;
        }

        StopCoroutine(coroutine);
        coroutine = null;
    }
	
	public bool IsShowing ()
	{
		return (coroutine != null);
	}

} // class
