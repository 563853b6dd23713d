using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Draw
{
	// This class listens for touch events, and draws lines as the player's "brush" in the canvas
	// It also processes GUI events to show context menus, to facilitate placing new code blocks into
	// the canvas, and to save / load.
	public class BelrafenTouch : TouchHandler {

		// the material used to make "spots", which are larger in size than lines
		[SerializeField] Material SpotMaterial;

		// the line renderer, which throws all the magic behind the scenes
		private LineDraw lineRenderer;
		// the layer of the mesh when not rendering
		private int lineLayer;
		// the layer of the mesh when rendering
		private int parentLayer;

		// after a touch is detected within this distance from existing code, to the code, if it's close enough, if drag and drop
		[SerializeField] float CodeDragDistance = 0.1f;

		// the distance within which a touch will "attach" to another touch
		[SerializeField] float TouchConnectDistance = 0.1f;

		// a longer click shows the button to change the code between static and flash
		// how long should pressing last? in seconds
		[SerializeField] float SwitchCodePressTime = 0.2f;

		// refs to labels displaying count of codes remiaining
		[SerializeField] GameObject JumpForwardRemaining;
		[SerializeField] GameObject JumpLeftRemaining;
		[SerializeField] GameObject JumpRightRemaining;
		[SerializeField] GameObject TurnLeftRemaining;
		[SerializeField] GameObject TurnRightRemaining;
		[SerializeField] GameObject StraightRemaining;
		[SerializeField] GameObject UTurnRemaining;
		[SerializeField] GameObject SaveLabel;
		[SerializeField] GameObject LoadLabel;
		
		// which game objects do we need to switch on in game
		// any menu items that only come up when we're mid game
		[SerializeField] GameObject[] activeInMenus;
		// any in game items, like the draggaables themselves
		[SerializeField] GameObject[] activeInGame;

		// render target size (width, height)
		[SerializeField] int RenderTexWidth, RenderTexHeight;

		// current brush settings
		public static Color selectedColor;
		private float selectedSize;
		private float lineThicknessFactor;

		// line drawing state
		private bool hasInstantiated;
		private bool isTouchMoved;
		private bool hasTouchExtended;

		// render texture: style paint
		RenderTexture levelTex, colorTex;
		// camera that renders the lines into the level texture
		Camera lineCamera;

		// texture used to cache a loaded background image so we don't call Destroy while loading
		Texture2D tmpTex;

		// used to control the number of codes we have left
		AllowedCodes codes_remaining;
		AllowedCodes codes_used;
		// makes sure that the drop menu remains around when we select the code
		bool code_prepped = false;
		GameObject temp_spot;
		// use to hold all codes drawn when the levels are set, for instant replacement when cycling between challenges
		GameObject playorchallengeGraphic;
		// reference solution to be shown/hidden behind the play graphic
		GameObject challengeSolution;

		// is challenge level or not, is used to determine whether we draw or use codes
		[SerializeField] public bool isChallengeMode = false;

		// flag that helps clear stuff out that might not get cleared out otherwise, like when we join touches,
		// and don't fire touch_cancel event when this happens...
		bool code_touched = false;

		// scale of a newly created code object when dragged onto the canvas from the code panel
		[SerializeField] Vector3 draggableCodeSize = new Vector3(2.4f, 1.634145f, 1f);

		GameObject touchedGameObj;
		GameObject itemTouch;
		GameObject draggingGameObj;

		// flag that deteremines whether we're dragging a code wheel from teh panel to the top, vs moving around a dragged object
		bool dragging_code_from_panel = false;

		// sound control stuff
		AudioSource swapped_code_kind_sound;
		AudioSource delete_code_sound;
		AudioSource drop_color_code_sound;
		[SerializeField] AudioClip deleteCodeSound;
		[SerializeField] AudioClip swappedCodeSound;
		[SerializeField] AudioClip dropColorCodeSound;

		// challenge navigation controls
		[SerializeField] public GameObject previousButton;
		[SerializeField] public GameObject nextButton;

		// color to clear the texture, we use every frame; we reuse it so we don't create new ones
		Material clear_mat;
		Material mat;
		public static bool needsReset = true;
		public static int playgroundNum = 0;
		public static int challengeNum = 0;

		// the challenge icons 
		[SerializeField] public GameObject easyIcon;
		[SerializeField] public GameObject intermediateIcon;

		// we need to disable the collider while the user drags / touchmoves on the canvas
		Collider code_generator_collider;
		Collider code_generator_collider2;

		float renderTime;

		// make sure when we draw offline that we don't include any touches that went outside boundary
		private bool canTakeTouch = true;
		[SerializeField] float minimumTracking = 0.05f;
		
		private List<Vector3> points = new List<Vector3>();
		private BezierPath splinePath = new BezierPath();

		#region textures for the line

		[SerializeField] float lineFrameRate = 0.05f;
		[SerializeField] int lineAntiAlias = 2;

		[SerializeField] public float eraseWidthFactor = 3.0f;
		#endregion

		void Start()
		{
			GameObject go = GameObject.Find("LineRenderer");
			if (go)
			{
				Destroy(go.GetComponent<LineRenderer>());
				lineLayer = go.layer;
				parentLayer = go.transform.parent.gameObject.layer;
				GameObject linePrefab = new GameObject();
				linePrefab.transform.SetParent(go.transform.parent);
				linePrefab.name = "LineDraw";
				linePrefab.layer = parentLayer;
				lineRenderer = linePrefab.AddComponent<LineDraw>();
				lineRenderer.Create();
			}

			Reset();

			// if help is on this level, show it
			Help help = Object.FindObjectOfType<Help>();
			if(help) {
				help.HelpDialogIfOn(gameObject);
			}


			float circleOfConfusion = 0.12695312f;
			// A Screen.dpi of 0 means the DPI is unknown, and the factor falls back to 1. Example:
			// 326 dpi on a 750-pixel-wide screen gives (326 / 750) / 0.12695312 ≈ 3.42.
			lineThicknessFactor = Screen.dpi != 0.0f ? (Screen.dpi / Screen.width) / circleOfConfusion : 1.0f;
		}

		void OnEnable()
		{
			Resources.UnloadUnusedAssets();

			toggleActive(true);
		}

		void OnDisable()
		{
			Resources.UnloadUnusedAssets();
			toggleActive(false);
		}

		void toggleActive(bool inGame)
		{
			// toggle game object active based on whether we're in menu or not...
			foreach(GameObject go in activeInMenus) {
				go.SetActive(!inGame);
			}
			foreach(GameObject go in activeInGame) {
				go.SetActive(inGame);
			}
		}

		public void PreviousChallenge(GameObject obj) {
			// second level is actually 1, since we have a second copy...
			if(challengeNum > 1) {
				challengeNum--;
				Debug.Log("previous");
				needsReset = true;
			}
		}

		public void NextChallenge(GameObject obj) {
			// 24 levels for playorchallenge; to add more change number below
			if(challengeNum > 0 && challengeNum < 24) {
				challengeNum++;
				Debug.Log("next");
				needsReset = true;
			}
		}

		AudioSource LoadSound(AudioClip clip) {
			SoundSettingsController controller = Object.FindObjectOfType<SoundSettingsController>();
			if(controller) {
				return controller.RegisterSound(clip);
			} else {
				Debug.Log("Failed to load " + clip.name);
				return null;
			}
		}

		void LoadSounds() {
			// get these from the prefab's SoundSettingsController...
			delete_code_sound = LoadSound(deleteCodeSound);
			swapped_code_kind_sound = LoadSound(swappedCodeSound);
			drop_color_code_sound = LoadSound(dropColorCodeSound);
		}

		/// <summary>
		/// Both colliders start disabled and are enabled only between PrepCode and UnprepCode.
		/// </summary>
		void GetAndDisableCodeGeneratorCollider() {
			GameObject go = GameObject.Find("CodeGenerator");
			if(go) {
				code_generator_collider = go.GetComponent<Collider>();
				code_generator_collider.enabled = false;
			}

			go = GameObject.Find("LeftCollider");
			if(go) {
				code_generator_collider2 = go.GetComponent<Collider>();
				code_generator_collider2.enabled = false;
			}
		}

		void EnableCodeGeneratorCollider(bool value) {
			if(code_generator_collider) {
				code_generator_collider.enabled = value;
			}
			if(code_generator_collider2) {
				code_generator_collider2.enabled = value;
			}
		}

		// this is the cue to the program that we're dragging from the panel
		void PrepCode(GameObject obj) {
			code_prepped = true;
			EnableCodeGeneratorCollider(true);
		}

		// this is the cue to the program that we've finished dragging / dropping to the choice panel, so we
		// should reset everything to default state
		void UnprepCode(GameObject obj) {
			code_prepped = false;

			// Every UIDragScrollView in the scene is re-enabled, whichever one the drag came from.
			UIDragScrollView[] scrollviews = Object.FindObjectsOfType<UIDragScrollView>();
			foreach(UIDragScrollView scrollview in scrollviews) {
				scrollview.enabled = true;
			}

			EnableCodeGeneratorCollider(false);
			ChoicePanelController.ChoiceReleased();
		}

		void ResetChallenge() {
			playorchallengeGraphic = Instantiate(Resources.Load<GameObject>("challenge/" + challengeNum));
			challengeSolution = Instantiate(Resources.Load<GameObject>("challenge/Solutions/" + challengeNum));
			if(challengeSolution) {
				challengeSolution.SetActive(false);
				challengeSolution.transform.parent = gameObject.transform;
			}

			// switch easy vs intermediate based on challenge number
			bool is_easy = challengeNum < 13;
			easyIcon.SetActive(is_easy);
			intermediateIcon.SetActive(!is_easy);
			previousButton.GetComponent<UIButton>().isEnabled = challengeNum > 1;
			nextButton.GetComponent<UIButton>().isEnabled = challengeNum < 24;
		}

		void Reset()
		{
			LoadSounds();
			GetAndDisableCodeGeneratorCollider();

			Clear();
			RemoveCodesPaths();

			// if we've loaded something that was already initialized, we should delete it first...
			if(playorchallengeGraphic) {
				Destroy(playorchallengeGraphic);
				playorchallengeGraphic = null;
			}
			if(challengeSolution) {
				Destroy(challengeSolution);
				challengeSolution = null;
			}

			Resources.UnloadUnusedAssets();
			if(playgroundNum > 0) {
				playorchallengeGraphic = Instantiate(Resources.Load("playground/" + playgroundNum)) as GameObject;
			}
			else if(challengeNum > 0) {
				ResetChallenge();
			}

			if(isChallengeMode) {
				CodesPanelController.CurrentSelection = "Flash"; // flash by default on challenge levels
				if(playorchallengeGraphic) {
					codes_remaining = playorchallengeGraphic.GetComponent<AllowedCodes>();
					updateCodeLabels();
				}
			}
			else {
				CodesPanelController.CurrentSelection = "Static"; // static by default when in freeform
			}					

			if (lineRenderer != null) {
				SetInitialLineRendererSettings();
				SetLinePoints(null);
			}

			if(playorchallengeGraphic) {
				codes_remaining = playorchallengeGraphic.GetComponent<AllowedCodes>();
				playorchallengeGraphic.transform.parent = gameObject.transform;
			}
			else {
				// When there is no level graphic, an empty AllowedCodes host is created, so
				// codes_remaining is never null after Reset.
				codes_remaining = new GameObject("", typeof(AllowedCodes)).GetComponent<AllowedCodes>();
			}
			// codes_used is recreated on every reset, so usage counts never carry over between
			// levels.
			if(codes_used) Destroy(codes_used.gameObject);
			codes_used = new GameObject("", typeof(AllowedCodes)).GetComponent<AllowedCodes>();
		}

		void Update() {
			// needsReset is static and starts true, so the first Update always runs Reset once
			// more after Start. Setting it from any instance resets every instance on its next
			// frame.
			if(needsReset) {
				needsReset = false;
				Reset();
				Clear();
			}

			// Any Rigidbody on this object is removed every frame.
			Rigidbody rb = GetComponent<Rigidbody>();
			if (rb != null) Destroy (rb);

		}

		// helper to update labels for code counts
		void updateCodeLabels() {
			// A kind whose count is zero has its whole label parent hidden instead of showing 0.
			if(codes_remaining.UTurn > 0) {
				UTurnRemaining.GetComponent<UILabel>().text = codes_remaining.UTurn.ToString();
				UTurnRemaining.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else {
				UTurnRemaining.gameObject.transform.parent.gameObject.SetActive(false);
			}
			if(codes_remaining.TurnLeft > 0) {
				TurnLeftRemaining.GetComponent<UILabel>().text = codes_remaining.TurnLeft.ToString();
				TurnLeftRemaining.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else {
				TurnLeftRemaining.gameObject.transform.parent.gameObject.SetActive(false);
			}
			if(codes_remaining.TurnRight > 0) { 
				TurnRightRemaining.GetComponent<UILabel>().text = codes_remaining.TurnRight.ToString();
				TurnRightRemaining.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else {
				TurnRightRemaining.gameObject.transform.parent.gameObject.SetActive(false);
			}
			if(codes_remaining.Straight > 0) {
				StraightRemaining.GetComponent<UILabel>().text = codes_remaining.Straight.ToString();
				StraightRemaining.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else {
				StraightRemaining.gameObject.transform.parent.gameObject.SetActive(false);
			}
			if(codes_remaining.JumpAhead > 0) {
				JumpForwardRemaining.GetComponent<UILabel>().text = codes_remaining.JumpAhead.ToString();
				JumpForwardRemaining.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else {
				JumpForwardRemaining.gameObject.transform.parent.gameObject.SetActive(false);
			}
			if(codes_remaining.JumpLeft > 0) {
				JumpLeftRemaining.GetComponent<UILabel>().text = codes_remaining.JumpLeft.ToString();
				JumpLeftRemaining.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else {
				JumpLeftRemaining.gameObject.transform.parent.gameObject.SetActive(false);
			}
			if(codes_remaining.JumpRight > 0) {
				JumpRightRemaining.GetComponent<UILabel>().text = codes_remaining.JumpRight.ToString();
				JumpRightRemaining.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else {
				JumpRightRemaining.gameObject.transform.parent.gameObject.SetActive(false);
			}
		}

		/* CLASS OVERRIDES */

		/* overrides for the virtual calls in TouchHandler */
		protected override void OnTouchStart(Vector2 tapPosition, ScreenTouchType touchType)
		{
			// While a dialog or popup is up, the whole touch is ignored. canTakeTouch stays false
			// until OnTouchEnd resets it.
			if(SaveLoadDialogMgr.IsBusy || PopupMgr.PopupIsShowing) {
				canTakeTouch = false;
				return;
			}

			hasTouchExtended = false;

			touchedGameObj = GetTouchedGameObj(tapPosition);

			if(canTakeTouch && touchedGameObj != null && touchedGameObj.tag == "Drag") {
				if(touchedGameObj.gameObject.name != "cross") {
					// on code...highlight it? Trash it? move it?
					itemTouch = touchedGameObj.gameObject;
					// The collider that was hit is a child of the code object, so the parent is
					// what gets moved and rotated.
					draggingGameObj = touchedGameObj.gameObject.transform.parent.gameObject;
					code_touched = true;
				}
			}
			else {
				if(canTakeTouch && touchedGameObj != null && (touchedGameObj.tag == "ObjectCollider" || touchedGameObj.tag == "Spot")) {
					if(isChallengeMode == false) {
						// UpdateLevelTexture must run before the new line is set up, so the stroke
						// starts from the current picture.
						UpdateLevelTexture();
						InstantiateNewLineRenderer();
						splinePath.Clear();
						if(ButtonsController.IsErase == false) {
							bool connected = false;
							if(ButtonsController.IsExtended)
							{
								connected = ExtendTouch(tapPosition, false);
							}

							// No existing end was close enough, so this tap becomes a new stroke
							// start. When the touch ends without moving, OnTouchEnd removes it
							// again.
							if(connected == false)
							{
								StartingTouches.Add(tapPosition);
								if(ButtonsController.IsExtended)
								{
									ButtonsController.DeleteAllCircles();
									ButtonsController.ShowExtendCircles();
								}
								DrawSpot(tapPosition, false);
								OnDraw(tapPosition, false);
							}
							else
							{
								// ExtendTouch has already added the matched endpoint as the first
								// point, so this continues the stroke from that endpoint to the
								// tap.
								OnDraw(tapPosition, false);
							}
						}
						else {
							DrawSpot(tapPosition, false);
							OnDraw(tapPosition, false);
						}
					}
					else {
						// can't write on top of a solid drawing
						canTakeTouch = false;
					}
				}
				else
				{
					//no touch started inside of modelArea => canTakeTouch = false
					canTakeTouch = false;
				}
			}
		}

		bool ExtendTouch(Vector2 tapPosition, bool isEnd)
		{
			// The search radius is three times TouchConnectDistance, compared squared to avoid a
			// square root. With the default 0.1 that is (0.3)^2 = 0.09. The starting best of 2 ×
			// 0.09 = 0.18 is larger than any in-range distance, so the first in-range point always
			// wins.
			float connectDistanceSq = TouchConnectDistance * TouchConnectDistance * 3.0f * 3.0f;
			float closestDistanceSq = 2f * connectDistanceSq;
			Vector2 closestPoint = tapPosition;
			bool pointFound = false;
			bool isStart = false;
			foreach(Vector2 point in StartingTouches)
			{
				Vector2 difference = tapPosition - point;
				float lengthSq = difference.x * difference.x + difference.y * difference.y;
				if(lengthSq < connectDistanceSq && lengthSq < closestDistanceSq)
				{
					closestPoint = point;
					closestDistanceSq = lengthSq;
					pointFound = true;
					isStart = true;
				}
			}

			// Ending points are scanned after starting points with a strict "<", so on an exact
			// tie the starting point is kept.
			foreach(Vector2 point in EndingTouches)
			{
				Vector2 difference = tapPosition - point;
				float lengthSq = difference.x * difference.x + difference.y * difference.y;
				if(lengthSq < connectDistanceSq && lengthSq < closestDistanceSq)
				{
					closestPoint = point;
					closestDistanceSq = lengthSq;
					pointFound = true;
					isStart = false;
				}
			}

			if(pointFound == true)
			{
				// The matched endpoint is removed from its list so the same end cannot be joined
				// twice. List.Remove drops only the first equal entry.
				if(isStart)
				{
					StartingTouches.Remove(closestPoint);
				}
				else
				{
					EndingTouches.Remove(closestPoint);
				}

				hasTouchExtended = true;
				if(isEnd)
				{				
					DrawSpot(tapPosition, false);
					// When finishing a stroke, the matched endpoint becomes the last point and
					// isTouchEnd commits the whole stroke to the textures in the same call.
					OnDraw(closestPoint, true, true);
				}
				else
				{
					OnDraw(closestPoint, true);
				}
			}

			ButtonsController.DeleteAllCircles();
			ButtonsController.ShowExtendCircles();
			return pointFound;
		}

		// this no longer makes a copy, which is performed when prepping via the menu
		// all this does is show / hide the objects
		public void ShowSolution(GameObject obj) {
			if(challengeSolution) { // no harm in doing this multiple times...
				challengeSolution.SetActive(true);
			}
		}

		public void HideSolution(GameObject obj) {
			if(challengeSolution) {
				challengeSolution.SetActive(false);
			}
		}

		void GenerateCode(GameObject obj) {
			// verify prep was completed...
			if(!code_prepped && isChallengeMode) {
				return;
			}
			code_prepped = false; // set false once we act upon it


			string name = ChoicePanelController.SelectedItem.gameObject.name;

			// When a kind's stock is zero, the method returns before anything is created. Names
			// not listed here are created without being counted.
			if(isChallengeMode) {
				if(name == "left") {
					if(codes_remaining.TurnLeft > 0) {
						codes_remaining.TurnLeft--;
						codes_used.TurnLeft++;
						updateCodeLabels();
					}
					else {
						return;
					}

				}
				if(name == "right") {
					if(codes_remaining.TurnRight > 0) { 
						codes_remaining.TurnRight--;
						codes_used.TurnRight++;
						updateCodeLabels();
					}
					else {
						return;
					}
					
				}
				if(name == "straight") {
					if(codes_remaining.Straight > 0) { 
						codes_remaining.Straight--;
						codes_used.Straight++;
						updateCodeLabels();
					}
					else {
						return;
					}
					
				}
				if(name == "turn") {
					if(codes_remaining.UTurn > 0) { 
						codes_remaining.UTurn--;
						codes_used.UTurn++;
						updateCodeLabels();
					}
					else {
						return;
					}
					
				}
				if(name == "jump ahead") {
					if(codes_remaining.JumpAhead > 0) { 
						codes_remaining.JumpAhead--;
						codes_used.JumpAhead++;
						updateCodeLabels();
					}
					else {
						return;
					}
					
				}
				if(name == "jump left") {
					if(codes_remaining.JumpLeft > 0) { 
						codes_remaining.JumpLeft--;
						codes_used.JumpLeft++;
						updateCodeLabels();
					}
					else {
						return;
					}
					
				}
				if(name == "jump right") {
					if(codes_remaining.JumpRight > 0) { 
						codes_remaining.JumpRight--;
						codes_used.JumpRight++;
						updateCodeLabels();
					}
					else {
						return;
					}
					
				}
			}

			Vector3 position = gameObject.transform.position;
			draggingGameObj = ChoicePanelController.DragItemToEditor(position);
			draggingGameObj.GetComponentInChildren<BoxCollider>().size = draggableCodeSize;

			CodeName code = draggingGameObj.AddComponent<CodeName>();
			code.code_name = name;

			// In freeform mode a new code is immediately replaced by its other kind through
			// toggleCodeFlash.
			if(isChallengeMode == false) {
				toggleCodeFlash();
			}
		}

		/* virtual from touch handler*/ protected override void OnAngleChange(double rad) {
			if(draggingGameObj) {
				// The object rotates in place about the screen's z axis. The touch angle arrives
				// in radians, while RotateAround takes degrees.
				draggingGameObj.gameObject.transform.RotateAround(draggingGameObj.gameObject.transform.position, new Vector3(0,0,1), (float)rad * Mathf.Rad2Deg);
				return;
			}
		}

		protected override void OnTouchMoved(Vector2 tapPosition, Vector2 deltaMove, float duration, ScreenTouchType touchType)
		{
			if(draggingGameObj) {
				draggingGameObj.gameObject.transform.position = new Vector3 (tapPosition.x, tapPosition.y, 0);
				return;
			}

			touchedGameObj = GetTouchedGameObj(tapPosition);

			// if we've got a touch, a control, and the previous is null...we're ready, let's drag / touchmove it
			if(touchedGameObj != null && touchedGameObj.tag == "CodeDrag") {
				// GenerateCode sets draggingGameObj unless it returned early. Later moves of this
				// touch then take the early branch at the top and only move the object.
				GenerateCode(touchedGameObj);
				dragging_code_from_panel = true;
				return;
			}

			// take input if we haven't already decided we don't handle this event
			// can't write on top of something solid?
			if(canTakeTouch && touchedGameObj != null && itemTouch == null && (touchedGameObj.tag == "ObjectCollider" || touchedGameObj.tag == "Spot")) {
				if(code_touched == false && isChallengeMode == false) {
					isTouchMoved = true;
					if(hasInstantiated == false)
					{
						InstantiateNewLineRenderer();
						splinePath.Clear();
					}
					OnDraw(tapPosition, false);
				}
			}
			else
			{
				// The finger has left the canvas (or is over something other than a draggable).
				// The partial stroke is committed and drawing stops. If the finger re-enters, the
				// branch above starts a fresh line, but without UpdateLevelTexture.
				if(canTakeTouch && itemTouch == null && code_touched == false && (touchedGameObj == null || touchedGameObj.tag != "Drag"))
				{
					if(isChallengeMode == false && hasInstantiated == true) {
						// I added a check for hasInstantiated to work around a crash possibly caused by having more than one
						// touch living at a time (which I was having issues with, and may be caused by this bug)
						if(lineRenderer) {
							lineRenderer.gameObject.layer = lineLayer;
							RenderLines();
							lineRenderer.gameObject.layer = parentLayer;
							SetLinePoints(null);
						}
						points.Clear();
						splinePath.Clear();
						hasInstantiated = false;
					}
				}
			}
						
		}

	 /// <summary>
	 /// The item must carry a CodeName when updateCodesRemaining is true. Each counter pair moves
	 /// by exactly one in opposite directions, mirroring GenerateCode.
	 /// </summary>
	 void DestroyCode(GameObject item, bool updateCodesRemaining) {
			if(updateCodesRemaining) {
				string name = item.gameObject.GetComponent<CodeName>().code_name;
				if(name == "left") {
					codes_remaining.TurnLeft++;
					codes_used.TurnLeft--;
				}
				if(name == "right") {
					codes_remaining.TurnRight++;
					codes_used.TurnRight--;
				}
				if(name == "straight") {
					codes_remaining.Straight++;
					codes_used.Straight--;
				}
				if(name == "turn") {
					codes_remaining.UTurn++;
					codes_used.UTurn--;
				}
				if(name == "jump ahead") {
					codes_remaining.JumpAhead++;
					codes_used.JumpAhead--;
				}
				if(name == "jump left") {
					codes_remaining.JumpLeft++;
					codes_used.JumpLeft--;
				}
				if(name == "jump right") {
					codes_remaining.JumpRight++;
					codes_used.JumpRight--;
				}
				updateCodeLabels();
			}

			Destroy(item.gameObject);
		}

		/// <summary>
		/// The flashing kind is recognised only by the instance name "flash(Clone)", the name Unity
		/// gives an instantiated "flash" prefab. The other kind is loaded from Resources under the
		/// code's own name.
		/// </summary>
		void toggleCodeFlash() {
			GameObject temp;

			string old_label = draggingGameObj.GetComponentInChildren<UILabel>().text;

			if(draggingGameObj.gameObject.name != "flash(Clone)") {
				temp = Instantiate(Resources.Load("flash")) as GameObject;
				ChoicePanelController.ColoringTime(temp, draggingGameObj.GetComponent<CodeName>().code_name);

				CodeName code = temp.gameObject.AddComponent<CodeName>();
				code.code_name = draggingGameObj.GetComponent<CodeName>().code_name;
			}
			else {
				temp = Instantiate(Resources.Load(draggingGameObj.GetComponent<CodeName>().code_name)) as GameObject;
				CodeName code = temp.gameObject.AddComponent<CodeName>();
				code.code_name = draggingGameObj.GetComponent<CodeName>().code_name;
			}

			// Label, parent, position, rotation and scale are copied over before the old object is
			// destroyed. draggingGameObj then points at the replacement.
			temp.GetComponentInChildren<UILabel>().text = old_label;
			temp.transform.parent = draggingGameObj.transform.parent;
			temp.transform.position = draggingGameObj.transform.position;
			temp.transform.rotation = draggingGameObj.transform.rotation;
			temp.transform.localScale = draggingGameObj.transform.localScale;
			Destroy(draggingGameObj);
			draggingGameObj = temp;
		}

		protected override void OnTouchEnd(Vector2 tapPosition, float duration, ScreenTouchType touchType)
		{
			touchedGameObj = GetTouchedGameObj(tapPosition);

			if(draggingGameObj) {

				// test to see if we're dropping it onto the panel...
				RaycastHit[] hits;
				// tapPosition is a world position. It is turned back into screen space so a ray
				// can be cast through every collider under it.
				Ray ray = cam.ScreenPointToRay(cam.WorldToScreenPoint(tapPosition));
				hits = Physics.RaycastAll(ray);

				foreach (RaycastHit hit in hits) {
					// Dropping onto anything on the "Header" layer deletes the code. The count is
					// handed back only in challenge mode.
					if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Header")) {
						DestroyCode(draggingGameObj, isChallengeMode);
						code_touched = false;
						return;
					}
				}

				// A press shorter than SwitchCodePressTime (0.2 s by default) switches the code's
				// kind instead of counting as a drop.
				if(duration < SwitchCodePressTime) {
					toggleCodeFlash();
                    swapped_code_kind_sound.Play();
				}
				else {
					if(dragging_code_from_panel) {
						drop_color_code_sound.Play();
						dragging_code_from_panel = false;
					}
				}

				// now run back through our list of choices and snap us to the first one we find that's in range
				GameObject[] Choices = GameObject.FindGameObjectsWithTag("Choice");
				// Snapping uses only x and y. The dropped code takes the position and rotation of
				// the first other code within CodeDragDistance and replaces it. The replaced code
				// is destroyed, and refunded in challenge mode.
				foreach(var item in Choices)
				{
					if(item == draggingGameObj) continue;

					float dragX = draggingGameObj.gameObject.transform.position.x;
					float itemX = item.gameObject.transform.position.x;
					float dragY = draggingGameObj.gameObject.transform.position.y;
					float itemY = item.gameObject.transform.position.y;
					if (Mathf.Sqrt ((dragX - itemX)*(dragX - itemX)+(dragY - itemY)*(dragY - itemY)) <= CodeDragDistance)
					{
						draggingGameObj.gameObject.transform.position = new Vector3() { x = item.gameObject.transform.position.x, y = item.gameObject.transform.position.y, z = 0.0f };
						draggingGameObj.gameObject.transform.rotation = item.gameObject.transform.rotation;
						DestroyCode(item, isChallengeMode);
						break;
					}
				}
			}
			else if(canTakeTouch && touchedGameObj != null && itemTouch != null) {
				itemTouch = null;
			}
			else if(canTakeTouch && touchedGameObj != null) {
				if(touchedGameObj.tag == "ObjectCollider" || touchedGameObj.tag == "Spot") {
					if(code_touched == false && isChallengeMode == false) {
						// Only a touch that moved or joined an existing end counts as a stroke. A
						// plain tap only undoes the start point it pushed in OnTouchStart.
						if(isTouchMoved == true || hasTouchExtended == true)
						{
							isTouchMoved = false;
							hasTouchExtended = false;
							// In extend mode the commit is left to ExtendTouch(..., true) or to
							// the OnDraw below, so that the end can first be snapped onto an
							// existing endpoint.
							if(ButtonsController.IsExtended == false)
							{
								OnDraw(tapPosition, true, true);
							}
							if(ButtonsController.IsErase == false) {
								if(ButtonsController.IsExtended)
								{
									bool extended = ExtendTouch(tapPosition, true);
									if(extended == false)
									{
										DrawSpot(tapPosition, false);
										EndingTouches.Add(tapPosition);
										OnDraw(tapPosition, true, true);
									}
								}
								else
								{
									DrawSpot(tapPosition, false);
									EndingTouches.Add(tapPosition);
								}
							}
						}
						else if(ButtonsController.IsErase == false && StartingTouches.Count > 0) {
							StartingTouches.RemoveAt(StartingTouches.Count - 1);
						}
					}
				}
			}

			if(ButtonsController.IsExtended)
			{
				ButtonsController.DeleteAllCircles();
				ButtonsController.ShowExtendCircles();
			}
			else
			{
				ButtonsController.DeleteAllCircles();
			}
			// Per-touch state is reset on every touch end, including the early paths. canTakeTouch
			// becomes true again here after OnTouchStart refused a touch.
			itemTouch = null;
			draggingGameObj = null;
			hasInstantiated = false;
			canTakeTouch = true;
			temp_spot = null;

			code_touched = false;
		}

		// this should set all our preferences for that session. If we want to save in the app, we'd
		// put it in CreateNewLine, I believe (vs. resetting, like it is below)
		void SetInitialLineRendererSettings()
		{
		}

		/// <summary>
		/// ReadPixels reads from RenderTexture.active, so levelTex is made active for the read and
		/// the previous target is restored afterwards.
		/// </summary>
		byte[] GetBackgroundImage() {
			RenderTexture priorActiveRenderTex = RenderTexture.active;
			RenderTexture.active = levelTex;

			Texture2D tex = new Texture2D(levelTex.width, levelTex.height, TextureFormat.ARGB32, false);
			tex.ReadPixels(new Rect(0, 0, levelTex.width, levelTex.height), 0, 0);
			byte[] bytes = tex.EncodeToPNG();

			RenderTexture.active = priorActiveRenderTex;
			Object.Destroy(tex);
			tex = null;
			return bytes;
		}

		void SetBackgroundImage(byte[] bytes) {
			Texture2D tex = new Texture2D(levelTex.width, levelTex.height, TextureFormat.ARGB32, false);
			// LoadImage may change the texture to the image's own size, so the size is checked
			// again after loading.
			tex.LoadImage(bytes);

			if (tex.width != levelTex.width || tex.height != levelTex.height) {
				Debug.LogWarning("SetBackgroundImage: texture size mismatch -- resizing...");

				Color32[] pixels = IconUtil.ResizeImage(tex.GetPixels32(), 
					                   tex.width, tex.height, levelTex.width, levelTex.height);

				Object.Destroy(tex);
				tex = new Texture2D(levelTex.width, levelTex.height, TextureFormat.ARGB32, false);
				tex.SetPixels32(pixels);
			}
			// Both textures get the same image, so the next UpdateLevelTexture or RenderLines
			// starts from the loaded picture.
			Graphics.Blit(tex, levelTex);
			Graphics.Blit(tex, colorTex);
			Object.Destroy(tex);
			tex = null;
		}

		SavedGameMgr.CodeObject[] GetSavedGameCodeObjects() {
			GameObject[] Choices = GameObject.FindGameObjectsWithTag("Choice");
			SavedGameMgr.CodeObject[] codeObjects = new SavedGameMgr.CodeObject[Choices.Length];
			for (int i = 0; i < Choices.Length; ++i) {
				GameObject go = Choices[i];

				codeObjects[i] = new SavedGameMgr.CodeObject(go.GetComponent<CodeName>().code_name,
									go.GetComponent<UpdateColor>() != null, go.transform.position, go.transform.rotation);
			}
			return codeObjects;
		}

		void SetSavedGameCodeObjects(SavedGameMgr.CodeObject[] codeObjects) {
			foreach (SavedGameMgr.CodeObject codeObject in codeObjects) {
				GameObject newChoice = ChoicePanelController.CreateChoice(codeObject.position, codeObject.orientation, 
						                    codeObject.code, codeObject.flashing);
				CodeName newChoiceCodeName = newChoice.AddComponent<CodeName>();
				newChoiceCodeName.code_name = codeObject.code;
			}
		}

		void OpenSaveDialog(GameObject obj) {
			SaveLoadDialogMgr.ShowSave("Save Game", delegate(string gameName)
			{
				if (gameName != null) {
					StartCoroutine(SaveCoroutine(gameName));
				}
			});
		}

		void OpenLoadDialog(GameObject obj) {
			SavedGameMgr.FileInfo[] gameInfo = SavedGameMgr.GetGameInfo();
			SaveLoadDialogMgr.FileInfo[] fileInfos = new SaveLoadDialogMgr.FileInfo[gameInfo.Length];
			for (int i = 0; i < gameInfo.Length; ++i) {
				SavedGameMgr.FileInfo info = gameInfo[i];
				fileInfos[i] = new SaveLoadDialogMgr.FileInfo(info.name, 
						SavedGameMgr.GetThumbnailPreviewPath(info), info.timestamp);
			}
			// The indices refer to gameInfo as it was read when the dialog opened.
			SaveLoadDialogMgr.ShowLoad ("Load Game", fileInfos, delegate(int indexToLoad)
			{
				if (indexToLoad >= 0) {
					StartCoroutine(LoadCoroutine(gameInfo[indexToLoad]));
				}
			}, delegate(int indexToDelete)
			{
				if (indexToDelete >= 0) {
					StartCoroutine(DeleteCoroutine(gameInfo[indexToDelete]));
				}
			});
		}

		void RemoveCodesPaths()
		{
			// When codes_remaining sits on the level graphic, this destroys the whole graphic
			// along with it.
			if(codes_remaining) {
				Destroy(codes_remaining.gameObject);
				codes_remaining = null;
			}
			GameObject[] CodesPaths = GameObject.FindGameObjectsWithTag("SetPath");

			foreach(var item in CodesPaths)
			{
				// Destroy takes effect only at the end of the frame. The object is moved far away
				// first, so its children's positions are out of the way for the rest of this
				// frame.
				item.transform.position = new Vector3 (0, 10000, 0);//for re-updating children node's position data
				Destroy(item);
			}
		}

		IEnumerator LoadCoroutine(SavedGameMgr.FileInfo fileInfo) {

			PopupMgr.ShowPopup("Loading...", string.Empty, PopupMgr.Style.process);

			// Two frames pass so the popup can appear before the blocking load work starts.
			yield return null;
			yield return null;
			Clear();
			RemoveCodesPaths();

			SavedGameMgr.Instance.Load(fileInfo, delegate(SavedGameMgr.Game loadedGame)
			{
				if (loadedGame != null) {
					// Anything other than a playground load sets playgroundNum to 0. SaveCoroutine
					// uses that value to pick the saved game type.
					if (loadedGame.gameType == SavedGameMgr.GameTypes.Playground) {
						playgroundNum = loadedGame.playgroundNum;
						GameObject go = Instantiate(Resources.Load("playground/" + loadedGame.playgroundNum)) as GameObject;
						codes_remaining = go.GetComponent<AllowedCodes>();
						go.transform.parent = gameObject.transform;
					}
					else {
						codes_remaining = new GameObject("", typeof(AllowedCodes)).GetComponent<AllowedCodes>();
						playgroundNum = 0;
					}
					if (loadedGame.backgroundImage != null) {
						SetBackgroundImage(loadedGame.backgroundImage);
					}
					SetSavedGameCodeObjects(loadedGame.codeObjects);
					SetLinePoints(null);
				}
				PopupMgr.HidePopup();

				Resources.UnloadUnusedAssets();
			});
		}

		IEnumerator SaveCoroutine(string gameName) {
			
			PopupMgr.ShowPopup("Saving...", string.Empty, PopupMgr.Style.process);
			
			// Two frames pass so the popup can appear before the texture is read back and saved.
			yield return null;
			yield return null;

			SavedGameMgr.GameTypes gameType = (playgroundNum > 0) ? SavedGameMgr.GameTypes.Playground : SavedGameMgr.GameTypes.FreeStyle;
			SavedGameMgr.Instance.Save(gameName, 
                   new SavedGameMgr.Game(gameType, playgroundNum,
			                      GetSavedGameCodeObjects(), GetBackgroundImage()),
				delegate() {
					PopupMgr.HidePopup();
				}
			);
		}

		IEnumerator DeleteCoroutine(SavedGameMgr.FileInfo fileInfo) {
			Debug.Log("DELETING " + fileInfo.name); 

			var gameInfo = SavedGameMgr.GetGameInfo(); 
			for (int i = 0; i < gameInfo.Length; ++i) {
				// The list is read again, and a file is deleted only when both its name and its
				// timestamp match. The dialog is then reopened with a fresh list.
				if (gameInfo[i].name == fileInfo.name && gameInfo[i].timestamp == fileInfo.timestamp) {
					SavedGameMgr.DeleteFile(gameInfo[i]);
					break;
				}
			}

			yield return null;
			OpenLoadDialog(null);
		}

		/// <summary>
		/// Textures, materials and the camera are created or looked up only when missing. A false
		/// return means a shader or LineCamera could not be found, and callers then skip rendering.
		/// </summary>
		bool HaveResources()
		{
			//The createTexture function should be called separately and not assigned to a property for some unknow reason
			if(!levelTex)
			{
				// A depth of 0 means these render textures have no depth buffer.
				levelTex = new RenderTexture(RenderTexWidth, RenderTexHeight, 0, RenderTextureFormat.ARGB32);
				levelTex.filterMode = FilterMode.Bilinear;
			}

			if(!colorTex)
			{
				colorTex = new RenderTexture(RenderTexWidth, RenderTexHeight, 0, RenderTextureFormat.ARGB32);
				colorTex.filterMode = FilterMode.Bilinear;
			}
			if(!clear_mat) {
				Shader tmpShader = Shader.Find("Custom/Line"); 
				if (tmpShader)
				{
					clear_mat = new Material(tmpShader);
					if(!clear_mat) {
						print("failed to create material");
						return false;
					}
				}
				else {
					print("could not find Custom/Line shader");
					return false;
				}

			}
			if(!mat) {
				Shader tmpShader = Shader.Find("Unlit/Transparent Colored"); 
				if (tmpShader)
				{
					mat = new Material(tmpShader);
					if(!mat) {
						print("failed to create material");
						return false;
					}
				}
				else {
					print("could not find Unlit/Transparent Colored");
					return false;
				}
			}
			if(!lineCamera)
			{
				GameObject go = GameObject.Find("LineCamera");
				if(go == null)
				{
					Debug.Log("failed to find LineCamera");
					return false;
				}
				lineCamera = go.GetComponent<Camera>();
				// The display hookup below runs only when lineCamera is first found. LineDisplay
				// then shows colorTex, not levelTex.
				lineCamera.targetTexture = levelTex;
				
				{
					// hook up the display to our texture!
					GameObject display = GameObject.Find("LoadDisplay");
					if(display) display.SetActive(false);
					display = GameObject.Find("LineDisplay");
					if(display)
					{
						display.GetComponent<Renderer>().material.SetTexture("_MainTex", colorTex);
						display.transform.localScale = new Vector3(1024, 768, 1);
					}
				}
			}
			return true;
		}
		
		void RenderLines()
		{
			if(!HaveResources()) {
				return;
			}

			// The active render texture is saved here and restored at the end, so callers keep
			// whatever target they had.
			RenderTexture priorActiveRenderTex = RenderTexture.active;

			// The line camera's target is levelTex (set in HaveResources). colorTex is cleared and
			// then refilled from levelTex through clear_mat, so colorTex always holds the
			// processed copy of levelTex.
			lineCamera.Render();

			RenderTexture.active = colorTex;
			GL.Clear(true, true, Color.clear);
			Graphics.Blit(levelTex, colorTex, clear_mat);

			RenderTexture.active = priorActiveRenderTex;
		}
		
		void SetLinePoints(List<Vector3> drawingPoints)
		{
			if(lineRenderer != null) 
			{
				// The erase brush is the normal width times eraseWidthFactor. With a size of 1, a
				// factor of 1 and the default 3.0, the erase width is 3.
				float width = selectedSize * lineThicknessFactor;
				if(ButtonsController.IsErase)
				{
					width *= eraseWidthFactor;
				}

				lineRenderer.SetWidth(width, width);

				lineRenderer.BuildRibbonMesh(drawingPoints);
			}
		}
		
		void UpdateLevelTexture()
		{
			if(!HaveResources()) {
				return;
			}
			// This copies the visible colorTex back into levelTex before a new stroke. The next
			// RenderLines then draws on top of what is already shown instead of on an older
			// levelTex.
			Graphics.Blit(colorTex, levelTex, mat);
		}
		
		void OnDraw(Vector2 tapPosition, bool ignoreDistance, bool isTouchEnd = false)
		{
			// The threshold is forced to 0.001 on every call, so the serialized minimumTracking
			// value is replaced here.
			minimumTracking = 0.001f;
			bool havePoint = points.Count > 0;
			Vector3 lastPoint = havePoint ? points[points.Count - 1] : new Vector3();
			// A point is appended only when the list is empty, when it lies more than
			// minimumTracking from the last point, or when ignoreDistance is set. ignoreDistance
			// is used for joined endpoints and stroke ends, which must land exactly.
			if(!havePoint || System.Math.Sqrt((tapPosition.x - lastPoint.x)*(tapPosition.x - lastPoint.x) + (tapPosition.y - lastPoint.y)*(tapPosition.y - lastPoint.y)) > minimumTracking || ignoreDistance == true)
			{
				// z is fixed at -1 for every stroke point.
				points.Add(new Vector3(tapPosition.x, tapPosition.y, -1));
				
				splinePath.SplineInterpolation(points, false);
				List<Vector3> drawingPoints = splinePath.GetInterpolatedPoints();
				SetLinePoints(drawingPoints);

				if(isTouchEnd)
				{
					// The ribbon goes onto the original LineRenderer object's layer only for the
					// duration of RenderLines, then back to the parent's layer.
					// SetLinePoints(null) then rebuilds the live ribbon with no points, so the
					// finished stroke remains only in the textures.
					lineRenderer.gameObject.layer = lineLayer;
					RenderLines();
					lineRenderer.gameObject.layer = parentLayer;
					SetLinePoints(null);
				}
			}
		}
		
		void DrawSpot(Vector2 position, bool temp) 
		{
		}
		
		void InstantiateNewLineRenderer()
		{
			points.Clear();
			// This tells OnTouchMoved that a line is already in progress for this touch.
			hasInstantiated = true;
			if(lineRenderer != null) {
				lineRenderer.SetColors(selectedColor, selectedColor);
				lineRenderer.SetWidth(selectedSize * lineThicknessFactor, selectedSize * lineThicknessFactor);
			}
		}
		
		/// <summary>
		/// Clear removes every "Choice" object, both static endpoint lists and both textures.
		/// </summary>
		public void Clear()
		{
			GameObject[] Choices = GameObject.FindGameObjectsWithTag("Choice");
			foreach(var item in Choices)
				Destroy(item.gameObject);

			StartingTouches.Clear();
			EndingTouches.Clear();
			
			if(lineRenderer != null) {
				lineRenderer.BuildRibbonMesh(null);
				lineRenderer.gameObject.layer = parentLayer;

			}

			// clear textures / renders, in case we've "unloaded" a level
			RenderTexture priorActiveRenderTex = RenderTexture.active;
			if(HaveResources())
			{
				RenderTexture.active = colorTex;
				GL.Clear(true, true, Color.clear);
				RenderTexture.active = levelTex;
				GL.Clear(true, true, Color.clear);
			}

			// The playground camera renders once into colorTex, so a playground's picture becomes
			// the starting content of the canvas.
			GameObject go = GameObject.Find("PlaygroundCamera");
			if(go != null)
			{
				go.GetComponent<Camera>().targetTexture = colorTex;
				go.GetComponent<Camera>().Render();
			}

			RenderTexture.active = priorActiveRenderTex;
		}
		
		/* SETTERS */
		public Color SelectedColor
		{
			get
			{
				return selectedColor;
			}
			set
			{
				selectedColor = value;
			}
		}
		
		public float SelectedSize
		{
			get
			{
				return selectedSize;
			}
			set
			{
				selectedSize = value;
			}
		}

		public bool CanTakeTouch
		{
			get
			{
				return canTakeTouch;
			}
			set
			{
				canTakeTouch = value;
			}
		}



		/* STATICS */
		public static List<Vector2> StartingTouches = new List<Vector2>();
		public static List<Vector2> EndingTouches = new List<Vector2>();


	}


}
