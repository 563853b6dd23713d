/*
 * Widens this object to the screen's aspect against a 1024×768 layout. At 1920×1080 the scale is
 * 1920 / (1024 × 1080 / 768) = 1.33, and evenScale applies the same scale to the height.
 */
using UnityEngine;

namespace Draw
{
  public class ScreenResolutionController : MonoBehaviour
  {
    float width = 1024f;
    float height = 768f;

    [SerializeField]
    bool evenScale = false;

    void Start()
    {
      float screenWidth = Screen.width;
      float screenHeight = Screen.height;
      float scale = screenWidth / ((width * (screenHeight / height)));

      if (evenScale)
      {
        transform.localScale = new Vector3(transform.localScale.x * scale, transform.localScale.y * scale, 1);
      }
      else
      {
        transform.localScale = new Vector3(transform.localScale.x * scale, transform.localScale.y, 1);
      }
    }
  }
}
