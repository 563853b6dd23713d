using UnityEngine;
using Draw;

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

    public static bool IsErase = false;
    public static bool IsExtended = false;

    void Start()
    {
      IsErase = false;
      IsExtended = false;

      //default
      BelrafenTouchController.PreviousPressedButton = GameObject.Find("Black").gameObject;
      GameObject.Find("Black").gameObject.GetComponent<UIButton>().normalSprite = GameObject.Find("Black").gameObject.GetComponent<UIButton>().pressedSprite;
    }

    void CornerButtonClicked(GameObject clickedObject)
    {
      if (((GameObject)clickedObject.gameObject).name == "Black")
      {
        IsErase = false;

        this.ChangeColor(black);
        this.ChangeButtonState(clickedObject);
      }
      else if (((GameObject)clickedObject.gameObject).name == "Blue")
      {
        IsErase = false;
        this.ChangeColor(blue);
        this.ChangeButtonState(clickedObject);
      }
      else if (((GameObject)clickedObject.gameObject).name == "Green")
      {
        IsErase = false;
        this.ChangeColor(green);
        this.ChangeButtonState(clickedObject);
      }
      else if (((GameObject)clickedObject.gameObject).name == "Red")
      {
        IsErase = false;
        this.ChangeColor(red);
        this.ChangeButtonState(clickedObject);
      }
      else if (((GameObject)clickedObject.gameObject).name == "Erase")
      {
        IsErase = true;
        this.ChangeColor(new UnityEngine.Color(1, 1, 1, 1));
        this.ChangeButtonState(clickedObject);
      }
      if (((GameObject)clickedObject.gameObject).name == "Clear")
      {
        PopupMgr.ShowPopup("Clear", "Are you sure?", PopupMgr.Style.confirmation, null, Clear, null);
      }
      else if (((GameObject)clickedObject.gameObject).name == "Extend")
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
      foreach (UnityEngine.Vector2 i in BelrafenTouch.StartingTouches)
      {
        ShowExtendCircles(i);
      }
      foreach (UnityEngine.Vector2 i in BelrafenTouch.EndingTouches)
      {
        ShowExtendCircles(i);
      }
    }

    public static void ShowExtendCircles(Vector3 startingPosition)
    {

      GameObject instantiate;
      instantiate = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("DotterCircle"));
      instantiate.gameObject.GetComponent<UIWidget>().depth = 0;
      instantiate.gameObject.transform.parent = GameObject.Find("CellsPanel").gameObject.transform;
      instantiate.gameObject.transform.position = startingPosition;
      instantiate.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
      instantiate.gameObject.tag = "Circle";
    }

    public static void DeleteAllCircles()
    {
      GameObject[] currentCircles = GameObject.FindGameObjectsWithTag("Circle");
      foreach (GameObject i in currentCircles)
      {

        GameObject.Destroy(i.gameObject);
      }
    }

    void ShowRelevantChoiceImages()
    {
      GameObject[] labelsToActivateObjects = GameObject.FindGameObjectsWithTag("Choice");

      foreach (GameObject i in labelsToActivateObjects)
      {
        if (((GameObject)i.gameObject).name == "circle" || ((GameObject)i.gameObject).name == "cross")
        {
          ((GameObject)i.gameObject).GetComponent<UISprite>().enabled = true;

          if (((GameObject)i.gameObject).name == "cross")
          {
            ((GameObject)i.gameObject).GetComponent<BoxCollider>().enabled = true;
          }
        }
      }
    }

    private void ChangeButtonState(UnityEngine.GameObject clickedObject)
    {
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
