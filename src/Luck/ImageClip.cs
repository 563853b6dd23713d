using UnityEngine;

namespace Luck
{
	// The picture of an outcome cell: its texture shows through the object's UITexture, clipped to the picture.
	public class ImageClip : MonoBehaviour
	{
		public Texture main
		{
			get
			{
				return GetComponent<UITexture>().mainTexture;
			}
			set
			{
				GetComponent<UITexture>().mainTexture = value;
			}
		}
	}
}
