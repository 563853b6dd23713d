/*
 * Abstract base that turns mouse or touch input into world-space gesture callbacks for a subclass.
 * Each LateUpdate converts the pointer to world coordinates through cam and runs a small state
 * machine. First contact calls OnTouchStart, held frames with movement call OnTouchMoved, and
 * release calls OnTouchEnd and resets the state. A second finger starts a rotation whose angle
 * change goes to OnAngleChange, and a press held still long enough switches the touch type to
 * TouchLong once. On Android and iOS touches are tracked by finger id, and on other platforms the
 * left mouse button is used.
 */
using System.Collections;
using UnityEngine;

namespace Draw
{
  public abstract class TouchHandler : MonoBehaviour
  {
    public enum ScreenTouchType
    {
      TouchNormal = 0,    // normal touch
      TouchLong           // long touch
    };

    [SerializeField]
    public Camera cam;

    /// <summary>
    /// Holds the last hit point recorded by GetTouchedGameObj.
    /// </summary>
    public UnityEngine.Vector3 TouchColliderPoints
    {
      get { return touchColliderPoints; }
      set { touchColliderPoints = value; }
    }
    /// <summary>
    /// Seconds a press must last before it counts as a long touch.
    /// </summary>
    [SerializeField]
    protected float touchLongTriggTime;
    /// <summary>
    /// Maximum distance from the start point for a long touch, in world units, because the
    /// positions compared are world coordinates.
    /// </summary>
    [SerializeField]
    protected float touchLongSensitivity = 20.0f;

    UnityEngine.Vector2 initialMousePos = UnityEngine.Vector2.zero;
    UnityEngine.Vector2 currMousePos = UnityEngine.Vector2.zero;
    UnityEngine.Vector2 prevMousePos = UnityEngine.Vector2.zero;
    UnityEngine.Vector2 deltaMove = UnityEngine.Vector2.zero;

    bool touchStarted = false;
    bool touchIsMoving = false;
    bool touchLongIsDone = false;

    UnityEngine.Vector3 touchColliderPoints;
    UnityEngine.Vector3[] touchColliderPointsArr;

    float duration = 0;
    float touchStartTime = 0;

    /// <summary>
    /// Finger ids of the primary and second touch, where -1 means none.
    /// </summary>
    int touchID = -1;
    int touchIDB = -1;

    /// <summary>
    /// Screen positions of both fingers from the previous rotation frame, used as the baseline for
    /// the next angle change.
    /// </summary>
    private UnityEngine.Vector2 currentTouch = UnityEngine.Vector2.zero;
    private UnityEngine.Vector2 currentTouchB = UnityEngine.Vector2.zero;

    const float resetDelay = 0.5f;

    /// <summary>
    /// Set when a second finger joins on touch devices. While it is set, one-finger frames send no
    /// OnTouchMoved. ResetRotate clears it.
    /// </summary>
    protected bool recentlyRotated = false;

    private ScreenTouchType touchType = ScreenTouchType.TouchNormal;

    protected virtual void OnTouchLong()
    {
    }

    // Get Gameobject that is being clicked on
    public UnityEngine.GameObject GetTouchedGameObj(UnityEngine.Vector2 tapPosition)
    {
      // The tap arrives in world space and is projected back to screen space for the ray. The cast
      // to Vector2 drops z.
      tapPosition = (UnityEngine.Vector2)this.cam.WorldToScreenPoint(tapPosition);
      UnityEngine.RaycastHit hit;

      // The ray's length is the camera's clip depth range.
      if (this.cam != null && UnityEngine.Physics.Raycast(this.cam.ScreenPointToRay(tapPosition), out hit, this.cam.farClipPlane - this.cam.nearClipPlane))
      {

        this.touchColliderPoints = hit.point;

        return hit.transform.gameObject;
      }
      return null;
    }

    public UnityEngine.GameObject[] GetTouchedGameObjs(UnityEngine.Vector3 tapPosition)
    {
      if (this.cam != null)
      {
        UnityEngine.RaycastHit[] hits;
       

        // Casts along world +Z from the given world point rather than through the camera. Every
        // collider on the ray is returned in no guaranteed order, and the hit points are kept in
        // touchColliderPointsArr.
        hits = UnityEngine.Physics.RaycastAll(tapPosition, UnityEngine.Vector3.forward, this.cam.farClipPlane * 2);

        if (hits.Length > 0)
        {

          UnityEngine.GameObject[] hitObjects = new UnityEngine.GameObject[hits.Length];
          touchColliderPointsArr = new UnityEngine.Vector3[hits.Length];
          for (int i = 0; i < hits.Length; i++)
          {
            hitObjects[i] = hits[i].transform.gameObject;
            touchColliderPointsArr[i] = hits[i].point;
          }
          return hitObjects;
        }
      }
      // Returns null rather than an empty array when nothing is hit or there is no camera.
      return null;
    }

    // The screen position of a finger's touch, else the given one: Input.GetTouch takes an index, and the
    // indices shift as fingers lift
    UnityEngine.Vector2 TouchPosition(int fingerId, UnityEngine.Vector2 otherwise)
    {
      foreach (UnityEngine.Touch touch in UnityEngine.Input.touches)
      {
        if (touch.fingerId == fingerId)
          return touch.position;
      }
      return otherwise;
    }

    IEnumerator ResetRotate()
    {
      yield return new UnityEngine.WaitForSeconds(resetDelay);
      // Clears the flag only if fewer than two fingers remain after the delay, so a finger put
      // back down keeps it set.
      if (UnityEngine.Input.touchCount < 2) recentlyRotated = false;
    }

     void Awake()
    {
      // Removes any Rigidbody on the UI Root object at startup.
      UnityEngine.Object.Destroy(GameObject.Find("UI Root").GetComponent<Rigidbody>());
    }

    void LateUpdate()
    {
      // Transforming input coordinates from touch coordinates to true world coordinates for phone code
      if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
      {
        // If there hasn't been a touch in the last frame and there's no previous saved touch ID
        if (UnityEngine.Input.touchCount == 0 && touchID != -1)
        {
          // Every finger has lifted, so the tracked touch ends at its last known world position.
          this.OnTouchEnd(currMousePos, duration, touchType);
          ResetAllVarOnTouchEnd();
        }

        // if there is
        if (touchID != -1)
        {
          // If the tracked finger is missing from this frame's touches, the last position,
          // converted back to screen space, is kept.
          UnityEngine.Vector2 touchScreenPos = TouchPosition(touchID, this.cam.WorldToScreenPoint(currMousePos));

          currMousePos = (UnityEngine.Vector2)this.cam.ScreenToWorldPoint(touchScreenPos);
        }

        // Measured from touchStartTime even when idle, so the value only means something while a
        // touch is active.
        this.duration = UnityEngine.Time.time - this.touchStartTime;

        this.deltaMove = currMousePos - prevMousePos;

        // If a touch event has just started on the object where the mouse is now
        if (UnityEngine.Input.touchCount > 0 && this.touchStarted == false)
        {
          if (UnityEngine.Input.touchCount > 0)
          {
            // Tracks whichever finger is listed first.
            touchID = UnityEngine.Input.touches[0].fingerId;
            currentTouch = UnityEngine.Input.touches[0].position;

            //transform position from screen coordinates to world coordinates
            currMousePos = (UnityEngine.Vector2)this.cam.ScreenToWorldPoint(currentTouch);
          }

          this.touchStarted = true;
          this.prevMousePos = currMousePos;
          this.initialMousePos = currMousePos;
          this.touchStartTime = UnityEngine.Time.time;

          // touchType is still TouchNormal here, because it starts that way and
          // ResetAllVarOnTouchEnd restores it.
          this.OnTouchStart(currMousePos, touchType);
        }
        // Code for Double touch/Pinch rotation
        else if (UnityEngine.Input.touchCount > 1 && touchIDB == -1)
        {
          foreach (UnityEngine.Touch i in UnityEngine.Input.touches)
          {
            if (i.fingerId != touchID)
            {
              touchIDB = i.fingerId;
              currentTouchB = i.position;
              recentlyRotated = true;
            }
          }
        }
        else if (UnityEngine.Input.touchCount == 1 && touchStarted == true && recentlyRotated == false)
        {
          // Checks for a long touch on every held frame, then reports movement only if the pointer
          // moved.
          touchIsMoving = true;
          SetTouchTypeAndTriggerEvent();

          // Stored before the callback, so the next frame's deltaMove is measured from here.
          this.prevMousePos = currMousePos;

          if (this.deltaMove != UnityEngine.Vector2.zero)
          {
            this.OnTouchMoved(currMousePos, this.deltaMove, this.duration, touchType);
          }
        }

        // Pinch rotation behaviour
        if (touchID != -1 && touchIDB != -1 && UnityEngine.Input.touchCount >= 2)
        {

          // Atan2(x, y) gives the angle of the line between the fingers measured from the y axis,
          // and previous minus current is sent in radians. For example, fingers side by side,
          // delta (100, 0) and angle π/2, turning to one above the other, delta (0, 100) and angle
          // 0, sends π/2.
          UnityEngine.Vector2 touchPosA = TouchPosition(touchID, currentTouch);
          UnityEngine.Vector2 touchPosB = TouchPosition(touchIDB, currentTouchB);

          UnityEngine.Vector2 previousDelta = currentTouch - currentTouchB;
          UnityEngine.Vector2 currentDelta = touchPosA - touchPosB;

          double angleA = UnityEngine.Mathf.Atan2(previousDelta.x, previousDelta.y);
          double angleB = UnityEngine.Mathf.Atan2(currentDelta.x, currentDelta.y);

          this.OnAngleChange(angleA - angleB);

          // These positions become the baseline for the next frame's angle change.
          currentTouch = touchPosA;
          currentTouchB = touchPosB;
        }
        else if (touchIDB != -1 && UnityEngine.Input.touchCount < 2)
        {
          // The second finger is gone, so it is forgotten and a new one can be adopted.
          touchIDB = -1;
        }
        if (UnityEngine.Input.touchCount < 2 && recentlyRotated == true)
        {
          // Starts a ResetRotate on each such frame until the flag clears.
          StartCoroutine(ResetRotate());
        }
      }

      // Code snippet to check for mouse down if on the PC. Otherwise calculate mouse position in world space to transform clicked object
      else
      {
        // On the mouse path the pointer is read every frame, pressed or not.
        currMousePos = (UnityEngine.Vector2)this.cam.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
        this.duration = UnityEngine.Time.time - this.touchStartTime;

        this.deltaMove = currMousePos - prevMousePos;

        // If a touch event has just started on the object where the mouse is now
        if (UnityEngine.Input.GetMouseButton(0) && this.touchStarted == false)
        {
          // Touch ids are picked up here as well when Unity reports touches alongside the mouse.
          if (UnityEngine.Input.touchCount > 0)
          {
            touchID = UnityEngine.Input.touches[0].fingerId;
            currentTouch = UnityEngine.Input.touches[0].position;
          }
          this.touchStarted = true;
          this.prevMousePos = currMousePos;
          this.initialMousePos = currMousePos;
          this.touchStartTime = UnityEngine.Time.time;

          this.OnTouchStart(currMousePos, touchType);
        }
        // Activates Double touch/Pinch rotation
        else if (UnityEngine.Input.GetMouseButton(0) && UnityEngine.Input.touchCount > 1 && touchIDB == -1)
        {
          foreach (UnityEngine.Touch i in UnityEngine.Input.touches)
          {
            if (i.fingerId != touchID)
            {
              touchIDB = i.fingerId;
              currentTouchB = i.position;
            }
          }
        }
        else if (UnityEngine.Input.GetMouseButton(0) && this.touchStarted == true)
        {
          this.touchIsMoving = true;
          this.SetTouchTypeAndTriggerEvent();

          this.prevMousePos = currMousePos;

          if (this.deltaMove != UnityEngine.Vector2.zero)
          {
            this.OnTouchMoved(currMousePos, this.deltaMove, this.duration, touchType);
          }
        }
        // If a touch event has ended on the object where the mouse is now
        else if (UnityEngine.Input.GetMouseButton(0) == false)
        {
          // The flags make the release fire OnTouchEnd only once, not on every later frame without
          // a press.
          if (this.touchStarted == true || this.touchIsMoving == true)
          {
            this.OnTouchEnd(currMousePos, this.duration, touchType);
            this.ResetAllVarOnTouchEnd();
          }
        }

        // Pinch rotation behaviour
        if (touchID != -1 && touchIDB != -1 && UnityEngine.Input.touchCount >= 2)
        {
          UnityEngine.Vector2 touchPosA = TouchPosition(touchID, currentTouch);
          UnityEngine.Vector2 touchPosB = TouchPosition(touchIDB, currentTouchB);

          UnityEngine.Vector2 previousDelta = currentTouch - currentTouchB;
          UnityEngine.Vector2 currentDelta = touchPosA - touchPosB;

          double angleA = UnityEngine.Mathf.Atan2(previousDelta.x, previousDelta.y);
          double angleB = UnityEngine.Mathf.Atan2(currentDelta.x, currentDelta.y);

          this.OnAngleChange(angleA - angleB);

          currentTouch = touchPosA;
          currentTouchB = touchPosB;
        }
        else if (touchIDB != -1 && UnityEngine.Input.touchCount < 2)
        {
          touchIDB = -1;
        }
      }
    }

    private void SetTouchTypeAndTriggerEvent()
    {
      // Fires OnTouchLong at most once per touch, only while the pointer stays within
      // touchLongSensitivity of its start and after touchLongTriggTime seconds. With a 1 s
      // trigger, a press held still for 1.2 s becomes TouchLong, and later moves report that type.
      float distanceFromTouchStart = UnityEngine.Vector3.Distance(initialMousePos, currMousePos);

      if (touchLongIsDone == false && distanceFromTouchStart <= touchLongSensitivity && this.duration >= this.touchLongTriggTime)
      {
        this.touchType = ScreenTouchType.TouchLong;
        this.OnTouchLong();
        touchLongIsDone = true;

        return;
      }
    }

    private void ResetAllVarOnTouchEnd()
    {
      // recentlyRotated and the stored finger positions are not reset here.
      this.touchStarted = false;
      this.touchIsMoving = false;
      this.touchLongIsDone = false;
      this.touchType = ScreenTouchType.TouchNormal;
      this.prevMousePos = UnityEngine.Vector2.zero;
      this.initialMousePos = UnityEngine.Vector2.zero;
      touchID = -1;

      touchIDB = -1;
    }

    /// <summary>
    /// Positions passed to these callbacks are world coordinates from cam.
    /// </summary>
    protected abstract void OnTouchStart(UnityEngine.Vector2 tapPosition, ScreenTouchType touchType);

    protected abstract void OnTouchMoved(UnityEngine.Vector2 tapPosition, UnityEngine.Vector2 deltaMove,
                                            float duration, ScreenTouchType touchType);

    protected abstract void OnTouchEnd(UnityEngine.Vector2 tapPosition, float duration, ScreenTouchType touchType);

    // Trigger for rotating obj
    protected abstract void OnAngleChange(double rad);

  }
}
