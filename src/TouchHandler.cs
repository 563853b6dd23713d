/*
 * Base for input handlers that turn mouse or touch input into start, move, end and long-press
 * callbacks for a subclass. Update runs the mouse path while platformIsEditor is true and the
 * touch path otherwise, tracking the start position, the previous position and the time since
 * start. A press held within touchLongSensitivity of its start for touchLongTriggTime fires
 * OnTouchLong once and marks later callbacks TouchLong until the touch ends, when state is reset.
 * Subclasses can also raycast from the camera to find the touched object.
 */
using UnityEngine;
using Draw;

public abstract class TouchHandler : MonoBehaviour
{

	#region enums


	public enum ScreenTouchType
	{
		TouchNormal,
		TouchLong,
	}


	#endregion


	#region Serialize variables
	[SerializeField] protected Camera cam = null;

	#endregion


	#region Local variables

	private bool touchStarted = false;
	private bool touchIsMoving = false;
	private float touchStartTime;
	private float duration = 0f;

	private Vector3 initialMousePos = Vector3.zero;
	private Vector3 currMousePos = Vector3.zero;
	private Vector3 prevMousePos = Vector3.zero;
	private Vector3 deltaMove = Vector3.zero;
	private bool checkPosChange = true;

	/// <summary>
	/// Last raycast hit point from GetTouchedGameObj; left unchanged when a ray hits nothing.
	/// </summary>
	public Vector3 collisionVector = Vector3.zero;

	#endregion

	#region Project variables

	private ScreenTouchType touchType;

	[SerializeField] protected float touchLongTriggTime;
	[SerializeField] protected float touchLongSensitivity = 20;
	private bool touchLongIsDone = false;

	#endregion
	/// <summary>
	/// Chooses the mouse path in Update; while it is true, Input.touches is never read.
	/// </summary>
	private bool platformIsEditor = true; //change flag to true to test myself


	#region Unity overrides
	private void Start()
	{
		Input.multiTouchEnabled = true;
	}


	#endregion


	#region Virtual methods

	protected virtual void OnTouchLong()
	{

	}

	#endregion

	#region Abstract touch methods

	protected abstract void OnTouchStart(Vector3 tapPosition, ScreenTouchType touchType);

	protected abstract void OnTouchMoved(Vector3 tapPosition, Vector3 deltaMove, float duration, ScreenTouchType touchType);

	protected abstract void OnTouchEnd(Vector3 tapPosition, float duration, ScreenTouchType touchType);

	#endregion

	#region Protected methods
	protected Vector3 ConvertScreenToWorld(Vector3 tapPosition)
	{
		return cam.ScreenToWorldPoint(tapPosition);
	}

	protected GameObject GetTouchedGameObj(Vector3 tapPosition)
	{
		if (cam != null)
		{
			RaycastHit touch;
			// Ray length is the span between the near and far clip planes.
			if (Physics.Raycast(cam.ScreenPointToRay(tapPosition), out touch, (cam.farClipPlane - cam.nearClipPlane)))
			{
				collisionVector = touch.point;
				return touch.transform.gameObject;
			}
			return null;
		}
		return null;

	}
	#endregion

	#region Callback Methods
	private void Update()
	{

		if (platformIsEditor)
		{

			//Code for OnMouseDown in the iOS/Android Unity way
			currMousePos = Input.mousePosition;

			// Time since the recorded start, computed every frame even without a press.
			duration = Time.time - touchStartTime;

			deltaMove = currMousePos - prevMousePos;

			// Runs once per frame.
			for (int i = 0; i < 1; i++)
			{
				// The first frame the button is down starts the touch, later frames while it is
				// held are moves, and the first frame it is up ends a started touch.
				if (Input.GetMouseButton(0) && !touchStarted)
				{

					currMousePos = Input.mousePosition;

					touchStarted = true;
					prevMousePos = currMousePos;

					initialMousePos = currMousePos;

					touchStartTime = Time.time;

					OnTouchStart(currMousePos, touchType);
				}

				else if (Input.GetMouseButton(0) && touchStarted)
				{
					touchIsMoving = true;

					SetTouchTypeAndTriggerEvent();

					prevMousePos = currMousePos;

					// With checkPosChange on, only frames where the pointer moved report a move;
					// with it off, every held frame does.
					if (checkPosChange)
					{
						if (deltaMove != Vector3.zero)
						{
							OnTouchMoved(currMousePos, deltaMove, duration, touchType);
						}
					}
					else
					{
						OnTouchMoved(currMousePos, deltaMove, duration, touchType);
					}
				}

				else if (!Input.GetMouseButton(0))
				{
					if (touchStarted || touchIsMoving)
					{
						OnTouchEnd(currMousePos, duration, touchType);

						ResetAllVarOnTouchEnd();
					}
				}
			}

		}
		//Code for OnMouseDown in the iPhone/Android Unity way
		else
		{
			Touch[] touches = Input.touches;

			#region touchLong

			duration = Time.time - touchStartTime;


			#endregion

			for (int i = 0; i < touches.Length; i++)
			{

				// Only the last touch in the array drives the callbacks; other fingers are
				// ignored.
				if (i == touches.Length - 1)
				{


					currMousePos = Input.GetTouch(i).position;

					deltaMove = currMousePos - prevMousePos;

					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						prevMousePos = currMousePos;
						initialMousePos = currMousePos;

						touchStartTime = Time.time;
						OnTouchStart(currMousePos, touchType);

					}

					else if ((Input.GetTouch(i).phase == TouchPhase.Moved) || (Input.GetTouch(i).phase == TouchPhase.Stationary))
					{

						SetTouchTypeAndTriggerEvent();

						prevMousePos = currMousePos;
						OnTouchMoved(currMousePos, deltaMove, duration, touchType);
					}
					else
					{

						// Any other phase, such as Ended or Canceled, ends the touch.
						OnTouchEnd(currMousePos, duration, touchType);
						ResetAllVarOnTouchEnd();

					}

				}

			}

		}

	}

	/// <summary>
	/// Example: a start of (100,100) and a current position of (110,110) give a distance of about
	/// 14.1, within the default 20. Once duration reaches touchLongTriggTime, the type becomes
	/// TouchLong and OnTouchLong fires, and touchLongIsDone stops a repeat within the same touch.
	/// </summary>
	private void SetTouchTypeAndTriggerEvent()
	{
		float distance = Vector3.Distance(initialMousePos, currMousePos);

		if (!touchLongIsDone  && distance <= touchLongSensitivity && duration >= touchLongTriggTime)
		{
			touchType = ScreenTouchType.TouchLong;

			OnTouchLong();

			touchLongIsDone = true;

		}

	}

	/// <summary>
	/// Also turns checkPosChange back on, so a subclass setting it off affects only the current
	/// touch.
	/// </summary>
	private void ResetAllVarOnTouchEnd()
	{
		touchStarted = false;
		touchIsMoving = false;

		touchLongIsDone = false;

		touchType = ScreenTouchType.TouchNormal;

		prevMousePos = Vector3.zero;
		initialMousePos = Vector3.zero;

		checkPosChange = true;
	}

	#endregion

	#region Public variables & methods

	public bool CheckPosChange
	{
		get
		{
			return checkPosChange;
		}
		set
		{
			checkPosChange = value;
		}
	}

	#endregion
}
