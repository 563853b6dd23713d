/*
 * Lets the user build a track of segments, one axis step at a time. On Place, DrawSelection
 * instantiates the chosen segment hidden, computes its position from the last active segment,
 * checks it against ±720 horizontally or ±420 vertically, and then shows it and records it in the
 * static SegmentList. SegmentAction turns its own object on click and passes the angle to
 * SetDirection, which sets the static direction the next placement uses. SegmentButtons undo, redo
 * and clear by hiding, showing or destroying entries of that same list. SegmentColor sets the tint
 * that placed segments get, SegmentTouch drags objects tagged ObjectCollider, and WarningPanel
 * closes warning pop-ups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace Draw {
    public class DrawSelection : MonoBehaviour {
        //segment
        GameObject selectedSegment;
        /// <summary>
        /// Latest instance made by PlaceNewSegment. It stays hidden until PlaceClicked either
        /// positions and shows it or destroys it.
        /// </summary>
        GameObject loadedSegment;
        /// <summary>
        /// Supplies the off-axis coordinate and the depth for each placed segment: y for horizontal
        /// directions, x for vertical ones.
        /// </summary>
        public GameObject StartingSegment;
        /// <summary>
        /// Segment the next one is placed against. UpdateSegmentList resets it to the last active
        /// entry, or to the object named Starting_0 when no entry is active.
        /// </summary>
        public GameObject PreviousSegment;
        /// <summary>
        /// Coordinate along the current axis of the segment to place against: x for left and right,
        /// y for up and down.
        /// </summary>
        private float newXPosition;
        /// <summary>
        /// Placed segments in placement order, shared with SegmentButtons for undo, redo and clear.
        /// Hidden entries are undone segments.
        /// </summary>
        public static List<GameObject> SegmentList = new List<GameObject>();
        /// <summary>
        /// One of right, left, up or down; PlaceNewSegment and CanPlaceSegment branch on it.
        /// </summary>
        static string direction = "right";
        /// <summary>
        /// Limits in local units: a vertical placement fits while its y stays within ±420, a
        /// horizontal one while its x stays within ±720.
        /// </summary>
        private int VerticalLimit = 420;
        private int HorizontalLimit = 720;

        void Start() {
            // statics outlive a scene: the track starts anew, without the destroyed segments of the last
            SegmentList = new List<GameObject>();
            direction = "right";
        }

        /// <summary>
        /// Maps an angle in degrees to a direction. Exactly 90 gives up and exactly 270 gives down;
        /// below 90 or above 270 gives right, and strictly between 90 and 270 gives left. For
        /// example, 45 is right and 135 is left. The object named Line is then laid flat for
        /// horizontal directions or turned 90 degrees for vertical ones.
        /// </summary>
        public static void SetDirection(int angle) {
            if (angle < 90 || angle > 270) {
                direction = "right";
            } else if (angle > 90 && angle < 270) {
                direction = "left";
            } else if (angle == 90) {
                direction = "up";
            } else if (angle == 270) {
                direction = "down";
            }

            if (direction == "left" || direction == "right") {
                GameObject.Find("Line").gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            } else {
                GameObject.Find("Line").gameObject.transform.localEulerAngles = new Vector3(0, 0, 90);
            }
        }

        /// <summary>
        /// Toggles the highlight of a picked item and makes it the selection. Picking the item
        /// already selected, matched by name, changes nothing.
        /// </summary>
        void SelectionClicked(GameObject clickedObject) {
            if (selectedSegment != null && selectedSegment.gameObject.name == clickedObject.gameObject.name) {
                return;
            }

            // Reads the alpha of the item's Highlited child sprite and flips it between 0 and 255,
            // keeping its colour channels.
            var alpha = clickedObject.gameObject.transform.Find("Highlited").GetComponent<UISprite>().color.a;

            if (alpha == 255) {
                alpha = 0;
            } else {
                alpha = 255;
            }

            Color color = new Color(
                clickedObject.gameObject.transform.Find("Highlited").GetComponent<UISprite>().color.r, 
                clickedObject.gameObject.transform.Find("Highlited").GetComponent<UISprite>().color.g, 
                clickedObject.gameObject.transform.Find("Highlited").GetComponent<UISprite>().color.b, 
                alpha
            );

            clickedObject.gameObject.transform.Find("Highlited").GetComponent<UISprite>().color = color;
            // The former selection loses its highlight before the new item takes its place.
            if (selectedSegment != null) {
                color.a = 0;
                selectedSegment.gameObject.transform.Find("Highlited").GetComponent<UISprite>().color = color;
            }
            selectedSegment = clickedObject.gameObject;
        }

        /// <summary>
        /// Runs a placement in order. PlaceNewSegment makes the hidden instance and refreshes
        /// PreviousSegment and newXPosition. CanPlaceSegment then computes the target and checks
        /// the limits. Only after that is the instance positioned, named, shown and listed.
        /// </summary>
        void PlaceClicked(GameObject clickedObject) {
            if (clickedObject.gameObject.name == "Place") {
                if (selectedSegment == null) {
                    ShowWarningPanel("Please select a segment first");
                    return;
                }

                float segmentWidth = PlaceNewSegment();
                float segmentSpace = CanPlaceSegment(segmentWidth);

                // 0.0001f is the no-fit signal from CanPlaceSegment; any other return means the
                // segment fits.
                if (segmentSpace != 0.0001f) {
                    if (direction == "left" || direction == "right") {
                        // Horizontal directions take x from newXPosition and vertical ones take y.
                        // z comes from StartingSegment's world position rather than its local one.
                        loadedSegment.gameObject.transform.localPosition = new Vector3(newXPosition, StartingSegment.gameObject.transform.localPosition.y, StartingSegment.gameObject.transform.position.z);
                    } else if (direction == "up" || direction == "down") {
                        loadedSegment.gameObject.transform.localPosition = new Vector3(StartingSegment.gameObject.transform.localPosition.x, newXPosition, StartingSegment.gameObject.transform.position.z);
                    }

                    // The name holds the direction and the floored value from CanPlaceSegment,
                    // e.g. right_90, or left_-91 for -90.5. UpdateXYPosition parses that number
                    // back later to continue from this segment.
                    loadedSegment.gameObject.transform.name = direction + "_" + (int)System.Math.Floor(segmentSpace);
                    PreviousSegment = loadedSegment;
                    loadedSegment.SetActive(true);
                    SegmentList.Add(loadedSegment);
                } else {
                    // A segment that doesn't fit is destroyed rather than kept hidden, so it never
                    // enters SegmentList.
                    Destroy(loadedSegment.gameObject);
                    ShowWarningPanel("This segment doesn't fit anymore");
                }
            }
        }

        /// <summary>
        /// Loads the WarningPanel prefab from Resources, parents it under UIPanel and shows the
        /// message in its Description label.
        /// </summary>
        void ShowWarningPanel(string description) {
            GameObject warningPanel = Instantiate(Resources.Load("Segments/WarningPanel")) as GameObject;
            warningPanel.gameObject.transform.parent = GameObject.Find("UIPanel").gameObject.transform;
            // Setting the parent keeps the world scale, so the local scale is reset to 1 to take
            // on the panel's units.
            warningPanel.gameObject.transform.localScale = new Vector3(1, 1, 1);
            warningPanel.gameObject.transform.Find("Description").gameObject.GetComponent<UILabel>().text = description;
            warningPanel.gameObject.transform.Find("Description").gameObject.GetComponent<UILabel>().MakePixelPerfect();
        }

        /// <summary>
        /// Drops hidden, undone segments from SegmentList and continues from the last active one.
        /// Each active segment in turn passes through UpdateXYPosition, so the final one leaves
        /// PreviousSegment and newXPosition set. Dropped segments stay in the scene, hidden, until
        /// Clear destroys them, and Redo can no longer reach them.
        /// </summary>
        void UpdateSegmentList() {
            bool isAnyActive = false;
            List<GameObject> segments = new List<GameObject>();
            foreach (GameObject segment in SegmentList) {
                if (segment.gameObject.activeInHierarchy) {
                    isAnyActive = true;
                    segments.Add(segment);
                    UpdateXYPosition(segment);
                }
            }

            // With nothing active, the track restarts at 0 from Starting_0. GameObject.Find only
            // finds active objects, so that object must be active.
            if (!isAnyActive) {
                newXPosition = 0;
                PreviousSegment = GameObject.Find("Starting_0").gameObject;
            }
            SegmentList.Clear();
            SegmentList = segments;
        }

        /// <summary>
        /// Instantiates the selected prefab, loaded by the selection's name under Segments/,
        /// beneath SegmentPanel. It is tinted with SegmentColor.SelectedColor, tagged segment,
        /// named after the direction and rotated to face it: 0, -180, 90 or -90 degrees. It stays
        /// hidden until PlaceClicked accepts it.
        /// </summary>
        float PlaceNewSegment() {
            GameObject placeSegment = Instantiate(Resources.Load("Segments/" + selectedSegment.gameObject.name)) as GameObject;
            placeSegment.gameObject.transform.parent = GameObject.Find("SegmentPanel").gameObject.transform;
            placeSegment.gameObject.transform.localScale = new Vector3(1, 1, 1);
            placeSegment.gameObject.GetComponent<UITexture>().color = SegmentColor.SelectedColor;
            placeSegment.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            placeSegment.gameObject.transform.tag = "segment";
            placeSegment.gameObject.transform.name = direction;
            if (direction == "right") {
                placeSegment.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);

            } else if (direction == "left") {
                placeSegment.gameObject.transform.localEulerAngles = new Vector3(0, 0, -180);
            } else if (direction == "up") {
                placeSegment.gameObject.transform.localEulerAngles = new Vector3(0, 0, 90);
            } else if (direction == "down") {
                placeSegment.gameObject.transform.localEulerAngles = new Vector3(0, 0, -90);
            }

            placeSegment.SetActive(false);
            loadedSegment = placeSegment;

            // Must run here, before the name comparison below and before CanPlaceSegment, because
            // both read the PreviousSegment it sets.
            UpdateSegmentList();
            // Returns half the texture width when the names differ and the full width when they
            // match. UITexture.width is an int, so a width of 85 halves to 42.
            if (loadedSegment.gameObject.name != PreviousSegment.gameObject.name)
                return placeSegment.gameObject.GetComponent<UITexture>().width / 2;
            else
                return placeSegment.gameObject.GetComponent<UITexture>().width;
        }

        /// <summary>
        /// Computes the new segment's coordinate along the axis and checks it against the limit,
        /// returning that value or 0.0001f for no fit. For right: a previous segment at x 0 with
        /// width 100 and a segmentWidth of 40 (half of 80) gives newXPosition = 0 + 50 + 40 = 90.
        /// That is within 720, so 90 is returned. Up and down work on y with the 420 limit; left
        /// and down subtract instead of add.
        /// </summary>
        float CanPlaceSegment(float segmentWidth) {
            float segmentSpace = 0;
            if (direction == "right") {


                if (loadedSegment.gameObject.name != PreviousSegment.gameObject.name) {
                    newXPosition = PreviousSegment.gameObject.transform.localPosition.x + PreviousSegment.gameObject.GetComponent<UITexture>().width / 2 + segmentWidth;
                    segmentSpace = newXPosition;
                } else {
                    segmentSpace = segmentWidth;
                    newXPosition += segmentWidth;

                }

                if (HorizontalLimit - newXPosition >= 0) {
                    return segmentSpace;
                } else {
                    // On no fit, newXPosition is stepped back by segmentWidth; UpdateSegmentList
                    // sets it afresh at the start of each placement either way.
                    newXPosition -= segmentWidth;
                    return 0.0001f;
                }
            } else if (direction == "left") {


                // Left subtracts half the previous width and segmentWidth from the previous x, and
                // fits while x stays at or above -720.
                if (loadedSegment.gameObject.name != PreviousSegment.gameObject.name) {
                    newXPosition = PreviousSegment.gameObject.transform.localPosition.x + (-1 * PreviousSegment.gameObject.GetComponent<UITexture>().width / 2) + (-1 * segmentWidth);
                    segmentSpace = newXPosition;
                } else {
                    segmentSpace = -1 * segmentWidth;
                    newXPosition += -1 * segmentWidth;

                }

                if (-1 * HorizontalLimit <= newXPosition) {
                    return segmentSpace;
                } else {
                    newXPosition -= segmentWidth;
                    return 0.0001f;
                }
            } else if (direction == "up") {


                // Up works as right does, but on the previous segment's y and with the 420 limit.
                if (loadedSegment.gameObject.name != PreviousSegment.gameObject.name) {
                    newXPosition = PreviousSegment.gameObject.transform.localPosition.y + PreviousSegment.gameObject.GetComponent<UITexture>().width / 2 + segmentWidth;
                    segmentSpace = newXPosition;
                } else {
                    segmentSpace = segmentWidth;
                    newXPosition += segmentWidth;

                }

                if (VerticalLimit - newXPosition >= 0) {
                    return segmentSpace;
                } else {
                    newXPosition -= segmentWidth;
                    return 0.0001f;
                }
            } else if (direction == "down") {


                // Down subtracts from the previous y and fits while y stays at or above -420.
                if (loadedSegment.gameObject.name != PreviousSegment.gameObject.name) {
                    newXPosition = PreviousSegment.gameObject.transform.localPosition.y + (-1 * PreviousSegment.gameObject.GetComponent<UITexture>().width / 2) + (-1 * segmentWidth);
                    segmentSpace = newXPosition;
                } else {
                    segmentSpace = -1 * segmentWidth;
                    newXPosition += -1 * segmentWidth;

                }

                if (-1 * VerticalLimit <= newXPosition) {
                    return segmentSpace;
                } else {
                    newXPosition -= segmentWidth;
                    return 0.0001f;
                }
            }
            // Any other direction value is reported as no fit.
            return 0.0001f;
        }

        /// <summary>
        /// Makes the segment the one to place against and takes newXPosition from the number after
        /// the underscore in its name, so right_90 gives 90. A name with no underscore or with a
        /// non-numeric part there throws.
        /// </summary>
        void UpdateXYPosition(GameObject segment) {
            PreviousSegment = segment;
            string[] tokens = segment.gameObject.transform.name.Split('_');
            newXPosition = Int32.Parse(tokens[1]);
        }
    }

    /// <summary>
    /// Turns its own object on click. A single click rotates it by -90 degrees and a double click
    /// by -45, and each passes the resulting world angle to DrawSelection.SetDirection.
    /// </summary>
    public class SegmentAction : MonoBehaviour {
        /// <summary>
        /// Static so SegmentTouch can read it. It is true for about 0.01 s after a turn, and drags
        /// are ignored during that time.
        /// </summary>
        public static bool IsClicked = false;
        /// <summary>
        /// Cleared by a double click so that a pending single-click check does nothing;
        /// DisableValue sets it back.
        /// </summary>
        public bool IsSingleClicked = true;

        void OnClick() {
            // Each click starts a delayed check instead of turning at once, so a double click can
            // cancel it.
            StartCoroutine(CheckSingleOrDoubleClicked());
        }

        void OnDoubleClick() {
            IsSingleClicked = false;
            // its two clicks turn nothing: their waiting checks stop
            StopAllCoroutines();

            if (this.transform.parent.gameObject.transform.childCount == 1)
            { 
                IsClicked = true;
                this.gameObject.transform.localEulerAngles = new Vector3(0, 0, this.gameObject.transform.localEulerAngles.z - 45);
                // eulerAngles reads back between 0 and 360. Turning from 0 by -45 therefore
                // reports 315, which SetDirection treats as right; rounding absorbs float error
                // such as 314.9999.
                DrawSelection.SetDirection((int)System.Math.Round(this.gameObject.transform.eulerAngles.z));
                StartCoroutine(DisableValue());
            }
        }

        /// <summary>
        /// Keeps IsClicked set until a later frame, about 0.01 s on, and then rearms single-click
        /// detection.
        /// </summary>
        IEnumerator DisableValue() {
            yield return new WaitForSeconds(0.01f);
            IsClicked = false;
            IsSingleClicked = true;
        }
        IEnumerator CheckSingleOrDoubleClicked() {
            // NGUI sends OnDoubleClick with a second click within 0.35 s
            yield return new WaitForSeconds(0.35f);
            // True unless a double click came during the wait. From 0, a single turn reads back
            // 270, which sets down.
            if (IsSingleClicked) {
                if (this.transform.parent.gameObject.transform.childCount == 1) {
                    IsClicked = true;
                    this.gameObject.transform.localEulerAngles = new Vector3(0, 0, this.gameObject.transform.localEulerAngles.z - 90);
                    DrawSelection.SetDirection((int)System.Math.Round(this.gameObject.transform.eulerAngles.z));
                    StartCoroutine(DisableValue());
                }
            }
        }
    }

    /// <summary>
    /// Handles the Back, Clear, Undo and Redo buttons by name; Back leaves for the MainMenu scene.
    /// </summary>
    public class SegmentButtons : MonoBehaviour {
        void ButtonClicked(GameObject clickedCategory) {
            if (clickedCategory.gameObject.name == "Back") {
                SceneManager.LoadScene("MainMenu");
            }
            if (clickedCategory.gameObject.name == "Clear") {
                // Clear puts the object named Starting_0 back at the origin before removing all
                // segments.
                GameObject.Find("Starting_0").gameObject.transform.localPosition = new Vector3(0, 0, 0);
                DeleteAllSegments();
            }
            if (clickedCategory.gameObject.name == "Undo") {
                UndoSegments();
            }
            if (clickedCategory.gameObject.name == "Redo") {
                RedoSegments();
            }
        }

        /// <summary>
        /// Hides the last active segment: the list is reversed, the first active entry is hidden,
        /// and the list is reversed back so placement order survives. Undone segments stay listed,
        /// and Redo can bring them back until the next placement drops them.
        /// </summary>
        void UndoSegments() {

            DrawSelection.SegmentList.Reverse();

            foreach (var segment in DrawSelection.SegmentList) {
                if (segment.gameObject.activeInHierarchy) {
                    segment.gameObject.SetActive(false);
                    break;
                }

            }

            DrawSelection.SegmentList.Reverse();
        }


        /// <summary>
        /// Shows the earliest hidden entry. With A, B and C placed, two undos hide C and then B;
        /// Redo then shows B, and a second Redo shows C.
        /// </summary>
        void RedoSegments() {

            foreach (var segment in DrawSelection.SegmentList) {
                if (segment.gameObject.activeInHierarchy == false) {
                    segment.gameObject.SetActive(true);
                    break;
                }
            }
        }

        void DeleteAllSegments() {
            // Destroyed objects vanish at the end of the frame. Only children tagged segment are
            // removed, so other children of SegmentPanel stay.
            DrawSelection.SegmentList.Clear();
            // undone segments are hidden, and FindGameObjectsWithTag misses inactive objects
            foreach (Transform segment in GameObject.Find("SegmentPanel").transform) {
                if (segment.tag == "segment")
                    Destroy(segment.gameObject);
            }
        }
    }

    /// <summary>
    /// Holds the tint that PlaceNewSegment gives new segments. It marks the current colour button
    /// as held by swapping its normal sprite for its pressed one.
    /// </summary>
    public class SegmentColor : MonoBehaviour {
        /// <summary>
        /// Static so DrawSelection can read it without a reference; black is the starting choice,
        /// matching what Start marks.
        /// </summary>
        public static Color SelectedColor = new Color(0, 0, 0, 255);

        void Start() {
            // Black is marked at start and recorded in
            // BelrafenTouchController.PreviousPressedButton, so the next pick can unmark it.
            BelrafenTouchController.PreviousPressedButton = GameObject.Find("Black").gameObject;
            GameObject.Find("Black").gameObject.GetComponent<UIButton>().normalSprite = GameObject.Find("Black").gameObject.GetComponent<UIButton>().pressedSprite;
        }

        void ColorClicked(GameObject clickedObj) {
            // Names other than Black, Blue, Green and Red change nothing.
            if (clickedObj.gameObject.name == "Black") {
                SelectedColor = new Color(0, 0, 0, 255);
                ChangeButtonState(clickedObj);
            } else if (clickedObj.gameObject.name == "Blue") {
                SelectedColor = new Color(0, 0, 255, 255);
                ChangeButtonState(clickedObj);
            } else if (clickedObj.gameObject.name == "Green") {
                SelectedColor = new Color(0, 255, 0, 255);
                ChangeButtonState(clickedObj);
            } else if (clickedObj.gameObject.name == "Red") {
                SelectedColor = new Color(255, 0, 0, 255);
                ChangeButtonState(clickedObj);
            }
        }

        void ChangeButtonState(GameObject clickedObj) {
            // The former button takes its disabled sprite as its normal look.
            if (BelrafenTouchController.PreviousPressedButton != null) {
                BelrafenTouchController.PreviousPressedButton.gameObject.GetComponent<UIButton>().normalSprite = BelrafenTouchController.PreviousPressedButton.gameObject.GetComponent<UIButton>().disabledSprite;
            }
            BelrafenTouchController.PreviousPressedButton = clickedObj.gameObject;
            clickedObj.gameObject.GetComponent<UIButton>().normalSprite = clickedObj.gameObject.GetComponent<UIButton>().pressedSprite;
        }
    }

    /// <summary>
    /// Moves a touched object tagged ObjectCollider to the touch position, with z set to 1, on
    /// touch start, move and end alike. It does so only while CanTakeTouch is true,
    /// SegmentAction.IsClicked is false, and SegmentPanel has exactly one child. Each placed
    /// segment, even a hidden one, counts as a child until it is destroyed.
    /// </summary>
    public class SegmentTouch : TouchHandler {
        GameObject touchedGameObj;
        bool canTakeTouch = true;

        /// <summary>
        /// Switches all three touch handlers on or off at once.
        /// </summary>
        public bool CanTakeTouch {
            get { return canTakeTouch; }
            set { canTakeTouch = value; }
        }

        protected override void OnTouchStart(Vector2 tapPosition, TouchHandler.ScreenTouchType touchType) {
            // The touched object is looked up again on each event rather than kept from touch
            // start.
            touchedGameObj = GetTouchedGameObj(tapPosition);
            if (canTakeTouch) {
                if (touchedGameObj != null && touchedGameObj.tag == "ObjectCollider") {
                    if (!SegmentAction.IsClicked) {
                        if (GameObject.Find("SegmentPanel").gameObject.transform.childCount == 1)
                            touchedGameObj.gameObject.transform.position = new Vector3(tapPosition.x, tapPosition.y, 1);
                    }
                }
            }
        }
        protected override void OnTouchMoved(Vector2 tapPosition, Vector2 deltaMove, float duration, TouchHandler.ScreenTouchType touchType) {

            touchedGameObj = GetTouchedGameObj(tapPosition);
            if (canTakeTouch) {
                if (touchedGameObj != null && touchedGameObj.tag == "ObjectCollider") {
                    if (!SegmentAction.IsClicked) {
                        if (GameObject.Find("SegmentPanel").gameObject.transform.childCount == 1)
                            touchedGameObj.gameObject.transform.position = new Vector3(tapPosition.x, tapPosition.y, 1);
                    }
                }
            }
        }
        protected override void OnTouchEnd(Vector2 tapPosition, float duration, TouchHandler.ScreenTouchType touchType) {
            touchedGameObj = GetTouchedGameObj(tapPosition);

            if (canTakeTouch) {
                if (touchedGameObj != null && touchedGameObj.tag == "ObjectCollider") {
                    if (!SegmentAction.IsClicked) {
                        if (GameObject.Find("SegmentPanel").gameObject.transform.childCount == 1)
                            touchedGameObj.gameObject.transform.position = new Vector3(tapPosition.x, tapPosition.y, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Angle changes from the handler have no effect here.
        /// </summary>
        protected override void OnAngleChange(double rad) {

        }
    }

    /// <summary>
    /// Closes a warning panel by destroying the parent of the object passed in, so it expects a
    /// direct child of the panel.
    /// </summary>
    public class WarningPanel : MonoBehaviour {
        void DestoryIt(GameObject Ok) {
            Destroy(Ok.gameObject.transform.parent.gameObject);
        }
    }
}
