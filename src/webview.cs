using UnityEngine;

// The "www" panel's page: the page itself is shown by the device's browser.
public class webview : MonoBehaviour
{
	public void URL(string url)
	{
		Application.OpenURL(url);
	}
}
