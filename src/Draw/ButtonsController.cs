/*
 * Handles the drawing toolbar. A click handler checks the clicked object's name and then picks a
 * pen color or the eraser, asks for confirmation before clearing, or toggles hollow circles at
 * stroke start and end points. Color and clear requests go through BelrafenTouchController's
 * static methods. The highlighted button is tracked in its static PreviousPressedButton, and each
 * button's normal sprite is swapped with its pressed or disabled sprite. IsErase and IsExtended
 * are static flags that Start resets.
 */
using UnityEngine;

namespace Draw
{
  public class ButtonsController : MonoBehaviour
  {
    [SerializeField]
    Color black = Color.black;
    [SerializeField]
    Color red = Color.red;
    [SerializeField]
    Color green = Color.green;
    [SerializeField]
    Color blue = Color.blue;

    /// <summary>
    /// Static, so other scripts can read these flags without a reference.
    /// </summary>
    public static bool IsErase = false;
    public static bool IsExtended = false;

    void Start()
    {
      IsErase = false;
      IsExtended = false;

      //default
      BelrafenTouchController.PreviousPressedButton = GameObject.Find("Black").gameObject;
      // Marks Black as the current button, so the first ChangeButtonState call removes its
      // highlight.
      GameObject.Find("Black").gameObject.GetComponent<UIButton>().normalSprite = GameObject.Find("Black").gameObject.GetComponent<UIButton>().pressedSprite;
    }

    /// <summary>
    /// Matches the clicked object's exact name, and any name not listed here does nothing.
    /// </summary>
    void CornerButtonClicked(GameObject clickedObject)
    {
      if (clickedObject.gameObject.name == "Black")
      {
        IsErase = false;

        this.ChangeColor(black);
        this.ChangeButtonState(clickedObject);
      }
      else if (clickedObject.gameObject.name == "Blue")
      {
        IsErase = false;
        this.ChangeColor(blue);
        this.ChangeButtonState(clickedObject);
      }
      else if (clickedObject.gameObject.name == "Green")
      {
        IsErase = false;
        this.ChangeColor(green);
        this.ChangeButtonState(clickedObject);
      }
      else if (clickedObject.gameObject.name == "Red")
      {
        IsErase = false;
        this.ChangeColor(red);
        this.ChangeButtonState(clickedObject);
      }
      else if (clickedObject.gameObject.name == "Erase")
      {
        // The eraser is a white pen: it sets the color to white and raises IsErase for anything
        // reading the flag.
        IsErase = true;
        this.ChangeColor(Color.white);
        this.ChangeButtonState(clickedObject);
      }
      // A separate if chain rather than an else-if, so Clear and Extend leave the highlighted
      // color button unchanged.
      if (clickedObject.gameObject.name == "Clear")
      {
        // Clear is handed to the popup as a callback that takes a bool, and only a true argument
        // clears anything.
        PopupMgr.ShowPopup("Clear", "Are you sure?", PopupMgr.Style.confirmation, null, Clear, null);
      }
      else if (clickedObject.gameObject.name == "Extend")
      {
        if (IsExtended == false)
        {
          IsExtended = true;
        }
        else
        {
          IsExtended = false;
        }
        if (IsExtended)
        {
          // The pressed sprite shows the toggle as on, and the disabled sprite shows it as off.
          clickedObject.gameObject.GetComponent<UIButton>().normalSprite = clickedObject.gameObject.GetComponent<UIButton>().pressedSprite;
          ShowExtendCircles();
        }
        else
        {
          clickedObject.gameObject.GetComponent<UIButton>().normalSprite = clickedObject.gameObject.GetComponent<UIButton>().disabledSprite;
          DeleteAllCircles();
        }
      }
    }

    /// <summary>
    /// Removes the circles before the strokes; when confirmed is false, nothing happens.
    /// </summary>
    void Clear(bool confirmed)
    {
      if (confirmed)
      {
        DeleteAllCircles();
        this.ClearLineRenderer();
      }
    }

    // hollow circles 
    public static void ShowExtendCircles()
    {
      // Places one circle at each recorded start point and one at each end point, so both ends of
      // every stroke are marked.
      foreach (UnityEngine.Vector2 i in BelrafenTouch.StartingTouches)
      {
        ShowExtendCircles(i);
      }
      foreach (UnityEngine.Vector2 i in BelrafenTouch.EndingTouches)
      {
        ShowExtendCircles(i);
      }
    }

    /// <summary>
    /// Vector2 arguments convert to Vector3 with z = 0. The circle is parented under CellsPanel and
    /// tagged Circle so that DeleteAllCircles can find it.
    /// </summary>
    public static void ShowExtendCircles(Vector3 startingPosition)
    {

      GameObject circle = GameObject.Instantiate(Resources.Load<GameObject>("DotterCircle"));
      circle.gameObject.GetComponent<UIWidget>().depth = 0;
      circle.gameObject.transform.parent = GameObject.Find("CellsPanel").gameObject.transform;
      // The world position is set after parenting, so the circle lands at the given point whatever
      // the panel's transform is.
      circle.gameObject.transform.position = startingPosition;
      circle.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
      circle.gameObject.tag = "Circle";
    }

    public static void DeleteAllCircles()
    {
      // A tag lookup returns only active objects, so any inactive circles stay.
      GameObject[] currentCircles = GameObject.FindGameObjectsWithTag("Circle");
      foreach (GameObject i in currentCircles)
      {

        GameObject.Destroy(i.gameObject);
      }
    }

    void ShowRelevantChoiceImages()
    {
      // Shows the sprites of Choice-tagged objects named circle or cross, and makes only cross
      // clickable by enabling its collider.
      GameObject[] labelsToActivateObjects = GameObject.FindGameObjectsWithTag("Choice");

      foreach (GameObject i in labelsToActivateObjects)
      {
        if (i.gameObject.name == "circle" || i.gameObject.name == "cross")
        {
          i.gameObject.GetComponent<UISprite>().enabled = true;

          if (i.gameObject.name == "cross")
          {
            i.gameObject.GetComponent<BoxCollider>().enabled = true;
          }
        }
      }
    }

    private void ChangeButtonState(UnityEngine.GameObject clickedObject)
    {
      // Resets the previously highlighted button's normal sprite to its disabled sprite before
      // highlighting the new one.
      if (BelrafenTouchController.PreviousPressedButton != null)
      {
        BelrafenTouchController.PreviousPressedButton.gameObject.GetComponent<UIButton>().normalSprite = BelrafenTouchController.PreviousPressedButton.gameObject.GetComponent<UIButton>().disabledSprite;
      }

      BelrafenTouchController.PreviousPressedButton = clickedObject.gameObject;
      clickedObject.gameObject.GetComponent<UIButton>().normalSprite = clickedObject.gameObject.GetComponent<UIButton>().pressedSprite;
    }


    private void ChangeColor(UnityEngine.Color newColor)
    {

      BelrafenTouchController.ChangeColor(newColor);
    }


    private void ClearLineRenderer()
    {
      BelrafenTouchController.ClearLineRenderer();
    }


  }
}
