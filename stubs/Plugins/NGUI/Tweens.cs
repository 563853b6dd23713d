// Stands in for NGUI's tweens: UITweener and TweenAlpha, TweenPosition, TweenRotation, TweenScale. An enabled tween
// moves its value from `from` to `to` over `duration` seconds as frames pass (linearly, once), then disables
// itself and calls its finished callback. PlayReverse moves it back from `to` to `from`.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float delay;
	float startTime;
	bool started;
	float factor;
	int direction = 1;
	EventDelegate.Callback finished;

	void Update()
	{
		float delta = Time.deltaTime;
		if (!started)
		{
			delta = 0f;
			started = true;
			startTime = Time.time + delay;
		}
		if (Time.time < startTime)
		{
			return;
		}

		factor += (duration > 0f) ? direction * delta / duration : direction;

		if (duration <= 0f || factor > 1f || factor < 0f)
		{
			factor = Mathf.Clamp01(factor);
			OnUpdate(factor);
			enabled = false;
			if (finished != null)
			{
				finished();
			}
		}
		else
		{
			OnUpdate(factor);
		}
	}

	// Sets the value at this point between from (0) and to (1).
	protected abstract void OnUpdate(float factor);

	public void PlayForward()
	{
		Play(1);
	}

	public void PlayReverse()
	{
		Play(-1);
	}

	// Puts `from` back and starts the time again.
	public void ResetToBeginning()
	{
		started = false;
		factor = 0f;
		OnUpdate(factor);
	}

	// The callback to call when the tween finishes (it replaces the one set before).
	public void SetOnFinished(EventDelegate.Callback del)
	{
		finished = del;
	}

	void Play(int way)
	{
		direction = way;
		if (!enabled)
		{
			enabled = true;
			started = false;
		}
		Update();
	}

	// Readies the tween to play forward from its start, as NGUI's Begin does.
	protected void Restart(float duration, float delay)
	{
		this.duration = duration;
		this.delay = delay;
		started = false;
		factor = 0f;
		direction = 1;
		finished = null;
		enabled = true;
	}
}

// Fades the alpha of the UIPanel or UIWidget on its object (or, with none there, the first one under it).
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// Fades the object's alpha from what it is now to `alpha` over `duration` seconds, after `delay` seconds.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = go.GetComponent<TweenAlpha>();
		if (comp == null)
		{
			comp = go.AddComponent<TweenAlpha>();
		}
		comp.Restart(duration, delay);

		UIRect rect = comp.Target();
		comp.from = (rect != null) ? rect.alpha : 1f;
		comp.to = alpha;

		if (duration <= 0f)
		{
			comp.OnUpdate(1f);
			comp.enabled = false;
		}
		return comp;
	}

	protected override void OnUpdate(float factor)
	{
		UIRect rect = Target();
		if (rect != null)
		{
			rect.alpha = Mathf.Lerp(from, to, factor);
		}
	}

	UIRect Target()
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect == null)
		{
			rect = GetComponentInChildren<UIRect>();
		}
		return rect;
	}
}

// Moves its object's local position.
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

// Turns its object's local rotation, angle by angle between the Euler angles `from` and `to`.
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localRotation = Quaternion.Euler(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.z, to.z, factor));
	}
}

// Scales its object's local scale.
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}
