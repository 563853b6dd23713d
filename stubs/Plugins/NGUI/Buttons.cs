// Stands in for NGUI's UIButton and UIButtonMessage. A click is the "OnClick" message that NGUI sends to the
// clicked object (SendMessage("OnClick") on the button's GameObject): UIButton runs its onClick list,
// UIButtonMessage sends its function to its target.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	[SerializeField]
	protected string mNormalSprite;

	[SerializeField]
	protected bool mIsEnabled = true;

	// The sprite the button shows when it is not pressed; an enabled button shows it on its UISprite at once.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			if (isEnabled)
			{
				ShowSprite(value);
			}
		}
	}

	// A disabled button ignores clicks and shows its disabledSprite.
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled == value)
			{
				return;
			}
			mIsEnabled = value;
			ShowSprite(value ? mNormalSprite : disabledSprite);
		}
	}

	void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}

	void ShowSprite(string sprite)
	{
		if (string.IsNullOrEmpty(sprite))
		{
			return;
		}
		UISprite target = GetComponent<UISprite>();
		if (target != null)
		{
			target.spriteName = sprite;
		}
	}
}

/// <summary>
/// Only clicks send here, whereas NGUI's UIButtonMessage can also send on press, hover or
/// double-click.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	// Sends functionName to the target (this object when none is set) with the clicked object.
	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			target = gameObject;
		}
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
