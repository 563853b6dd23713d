using System.Collections;
using UnityEngine;

namespace Luck
{
	// Fades its object's NGUI panel (or widget) in and out.
	// The fades are coroutines that the caller starts on itself, so hiding this object doesn't stop them.
	public class AnimationController : MonoBehaviour
	{
		[SerializeField] private float fadeTime = 0.25f;

		// Shows the object, lets the scene's controllers fill it, then fades it in.
		public IEnumerator PlayFadeIn(System.Action callback = null)
		{
			gameObject.SetActive(true);
			foreach (BaseSceneController sceneController in FindObjectsOfType<BaseSceneController>())
			{
				sceneController.PopulatePanel(gameObject);
			}

			float start = Time.time;
			while (Time.time - start < fadeTime)
			{
				SetAlpha((Time.time - start) / fadeTime);
				yield return null;
			}
			SetAlpha(1f);

			if (callback != null)
			{
				callback();
			}
		}

		// Fades the object out, hides it and tells the scene's controllers.
		public IEnumerator PlayFadeOut(System.Action callback = null)
		{
			float start = Time.time;
			while (Time.time - start < fadeTime)
			{
				SetAlpha(1f - (Time.time - start) / fadeTime);
				yield return null;
			}
			gameObject.SetActive(false);
			SetAlpha(1f);	// shown again as it was when next activated

			if (callback != null)
			{
				callback();
			}
			foreach (BaseSceneController sceneController in FindObjectsOfType<BaseSceneController>())
			{
				sceneController.OnAnimationEnd(gameObject);
			}
		}

		private void SetAlpha(float alpha)
		{
			UIPanel panel = GetComponent<UIPanel>();
			if (panel)
			{
				panel.alpha = alpha;
				return;
			}
			UIWidget widget = GetComponent<UIWidget>();
			if (widget)
			{
				widget.alpha = alpha;
			}
		}
	}
}
