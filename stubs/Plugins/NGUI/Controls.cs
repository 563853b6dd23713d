// Stands in for NGUI's input controls and scrolling: UIToggle, UIInput, UIScrollView, UIDragScrollView,
// UIDraggableCamera and UIDragCamera. Toggles and inputs keep the value that the user or a script gives them;
// nothing is dragged here, so scroll views stay where they start.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	[SerializeField]
	protected bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set { mIsActive = value; }
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;

	[SerializeField]
	protected string mValue = "";

	// The typed text; null is kept as empty text, as NGUI does.
	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}
}

public class UIScrollView : MonoBehaviour
{
	// Scrolls back to the start. Nothing drags the content here, so it is always at the start.
	public void ResetPosition()
	{
	}

	// Asks for the content's bounds to be measured again. No bounds are kept here: there is no dragging to limit.
	public void InvalidateBounds()
	{
	}
}

// Lets a drag on its object scroll a scroll view; switched off while a code is dragged out of the list.
public class UIDragScrollView : MonoBehaviour
{
}

// The camera that UIDragCamera drags.
public class UIDraggableCamera : MonoBehaviour
{
}

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
}
