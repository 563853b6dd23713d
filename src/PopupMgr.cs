using UnityEngine;

// Shows one popup at a time: a title, a text (or a picture) and the buttons of its style.
// The view is built here from NGUI objects; each of its buttons holds a PopupMgr that answers the button's click.
public class PopupMgr : MonoBehaviour
{
	public enum Style
	{
		done,			// the text and one button that closes it
		help,			// the text (or the picture) and a "don't show again" choice stored under prefsKey
		confirmation,	// yes or no, handed to onClose
		process			// no buttons: shown until HidePopup
	}

	public delegate void OnCloseDelegate(bool confirmed);

	private static GameObject popup;
	private static GameObject shownPicture;

	private System.Action onClick;

	public static bool PopupIsShowing
	{
		get
		{
			return popup != null;
		}
	}

	public static void ShowPopup(string title, string text, Style style)
	{
		ShowPopup(title, text, style, null, null, null);
	}

	public static void ShowPopup(string title, string text, Style style, string prefsKey, OnCloseDelegate onClose, GameObject picture)
	{
		HidePopup();

		popup = new GameObject("Popup", typeof(UIPanel));
		popup.GetComponent<UIPanel>().depth = 100;

		AddLabel("Title", title, 0, 150);
		if (text != null)
		{
			AddLabel("Text", text, 0, 0);
		}
		else if (picture != null)
		{
			picture.SetActive(true);
			shownPicture = picture;
		}

		switch (style)
		{
			case Style.done:
				AddButton("OK", "OK", 0, () => Close(onClose, true));
				break;
			case Style.confirmation:
				AddButton("Yes", "Yes", -150, () => Close(onClose, true));
				AddButton("No", "No", 150, () => Close(onClose, false));
				break;
			case Style.help:
				AddButton("OK", "OK", -150, () => Close(onClose, true));
				AddButton("DontShowAgain", "Don't show again", 150, () => { PlayerPrefs.SetInt(prefsKey, 0); Close(onClose, true); });
				break;
		}
	}

	public static void HidePopup()
	{
		if (shownPicture != null)
		{
			shownPicture.SetActive(false);
			shownPicture = null;
		}
		if (popup != null)
		{
			Destroy(popup);
			popup = null;
		}
	}

	private static void Close(OnCloseDelegate onClose, bool confirmed)
	{
		HidePopup();
		if (onClose != null)
		{
			onClose(confirmed);
		}
	}

	private static GameObject AddLabel(string name, string text, float x, float y)
	{
		GameObject obj = new GameObject(name);
		obj.transform.parent = popup.transform;
		obj.transform.localPosition = new Vector3(x, y, 0);
		obj.AddComponent<UILabel>().text = text;
		return obj;
	}

	private static void AddButton(string name, string caption, float x, System.Action onClick)
	{
		GameObject button = AddLabel(name, caption, x, -150);
		button.AddComponent<BoxCollider>().size = new Vector3(250, 80, 1);
		button.AddComponent<UIButton>();
		button.AddComponent<PopupMgr>().onClick = onClick;
	}

	// NGUI sends "OnClick" to the clicked button's object.
	private void OnClick()
	{
		onClick();
	}
}
