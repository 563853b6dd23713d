/*
 * Passes drawing settings from UI callbacks to the BelrafenTouch component on the same object.
 * That component is kept in a static field, so other scripts can change the color or clear the
 * drawing through static calls, but only after Awake has run.
 */
using UnityEngine;

namespace Draw
{
  public class BelrafenTouchController : MonoBehaviour
  {

    UITexture colorSp;
    public UITexture ColorSp {
      get
      {
        // The panel is looked up by tag on the first read and then cached.
        if (colorSp == null)
        {
          colorSp = GameObject.FindGameObjectWithTag("SelectedColorPanel").transform.Find("Color").GetComponent<UITexture>();
        }
        return colorSp;
      }
      set { colorSp = value; }
    }
    static BelrafenTouch belrafenTouch = null;
    public static GameObject PreviousPressedButton;

    [SerializeField]
    float lineThickness = 0.08f;
    float opacity = 1.0f;
    void Awake()
    {
      belrafenTouch = GetComponent<BelrafenTouch>();
      ChangeColor(Color.black);
      OnOpacityChange(1.0f);
      OnSizeChange(1.0f);
    }
    public static void ClearLineRenderer()
    {
      belrafenTouch.Clear();
    }
    public static void ChangeColor(Color newColor)
    {
      // The new color's own alpha replaces the current one, and the stored opacity is not
      // reapplied.
      belrafenTouch.SelectedColor = newColor;
    }

    public void OnOpacityChange(float val)
    {
      opacity = val;
      Color color = belrafenTouch.SelectedColor;
      belrafenTouch.SelectedColor = new Color(color.r, color.g, color.b, opacity);
    }

    public void OnSizeChange(float val)
    {
      // Scales the serialized base thickness, so a value of 0.5 gives 0.08 × 0.5 = 0.04.
      belrafenTouch.SelectedSize = lineThickness * val;
    }

  }
}
