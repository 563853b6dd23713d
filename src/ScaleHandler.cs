using UnityEngine;

public class ScaleHandler : MonoBehaviour 
{

	#region SerializeVariables

	[SerializeField] bool evenScale = false;

	#endregion

	#region local variables

	float width = 2048; // original width of imported image with reference DPI of iPad1/2
	float height = 1536; // original height of imported image with reference DPI of iPad1/2

	#endregion

	// Use this for initialization
	void Start ()
	{
		float currentWidth = Screen.width;
		float currentHeight = Screen.height;

		// This is the screen aspect divided by 2048:1536; at 1920x1080 it gives 1.778/1.333 =
		// 1.333. Y is scaled as well only when evenScale is set.
		float scaleFactor = currentWidth / (width * (currentHeight / height));

		if (evenScale) {
			transform.localScale = new Vector3 (transform.localScale.x * scaleFactor, transform.localScale.y * scaleFactor, 1);

		} else {

			transform.localScale = new Vector3 (transform.localScale.x * scaleFactor, transform.localScale.y, 1);
		}
	}

}
