using static Jalvavel.Config;
using UnityEngine;

public class Copyrights : MonoBehaviour
{
    [SerializeField]
    private UILabel label = null;

	void Start ()
	{
        var build = Root.Child("build");
        // Fills %VERSION% from the build config and %YEAR% from the local clock; missing keys give
        // empty text.
        string text = build.Str("copyright", string.Empty).Replace("%VERSION%", build.Str("version", string.Empty)).Replace("%YEAR%", System.DateTime.Now.Year.ToString());
        if (build.Bool("internal", false))
        {
            text += "\n[ff0000]INTERNAL[-]";
        }
        label.text = text;
	}
}
