/*
 * Wraps the code scanner plugin so that each Scan call gets at most one callback: the scanned
 * text, or null if the scanner closes or a newer Scan call replaces it.
 */
using Jalvavel;

public class Scanner : MonoSingleton<Scanner>
{
	public delegate void OnScanDelegate (string data);

	OnScanDelegate m_onScan;

	public void Scan (OnScanDelegate onScan)
	{
		if (m_onScan != null)
		{
			m_onScan(null);
			m_onScan = null;
		}

		m_onScan = onScan;
		EasyCodeScanner.launchScanner(true, "Scanning...", 64, true);
	} // Scan

	// MonoBehaviour
	void Awake ()
	{
		EasyCodeScanner.OnScannerMessage += onScannerMessage;
		EasyCodeScanner.OnScannerEvent += onScannerEvent;
		EasyCodeScanner.Initialize();
	} // Awake
	void OnDestroy ()
	{
		EasyCodeScanner.OnScannerMessage -= onScannerMessage;
		EasyCodeScanner.OnScannerEvent -= onScannerEvent;
	} // OnDestroy

	// private
	private void onScannerMessage (string data)
	{
		// The callback is cleared before it runs, so a callback that starts a new Scan keeps its
		// own registration.
		var callback = Instance.m_onScan;
		Instance.m_onScan = null;
		if (callback != null)
			callback(data);
	} // onScannerMessage

	private void onScannerEvent (string eventStr)
	{
		if (eventStr == "EVENT_CLOSED")
		{
			var callback = Instance.m_onScan;
			Instance.m_onScan = null;
			if (callback != null)
				callback(null);
		}
	} // onScannerEvent

} // class
