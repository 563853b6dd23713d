/*
 * Builds a paged, searchable list of question cells from the strings stored in faqs. Start fills
 * the list and shows the first page. Search, MoreFaq and LessFaq rebuild searchFaqs or move page,
 * then call PopulateFAQCells, which destroys every object tagged faq and creates up to three cells
 * from the FAQCell prefab under cellsParent. Cells stack downward from a fixed Y. Each cell's
 * right-hand button is wired by name through UIButtonMessage to ExpandFaq, which highlights that
 * single cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class Faq: MonoBehaviour {
	/// <summary>
	/// Every entry; only Start adds to it. Some entries continue the question before them without a
	/// Q: line, so they appear as cells of their own.
	/// </summary>
	List<string> faqs = new List<string>();
	/// <summary>
	/// The current filtered view that paging reads: either a copy of faqs or the search hits.
	/// </summary>
	List<string> searchFaqs = new List<string>();

	/// <summary>
	/// Three cells per page; the 20 entries added in Start make pages 0 through 6.
	/// </summary>
	const int pageSize = 3;
	/// <summary>
	/// Local Y of a page's first cell. Each later cell sits 140 lower, so a full page uses Y 80,
	/// -60 and -200.
	/// </summary>
	const int bottomY = 80;
	int startingY = bottomY;
	int startingX = -200;
	int page = 0;
	public UIDraggableCamera cam;
	
	void Start()
	{
		faqs.Add("Q: How can I take Tordatia out of the box?\n" +
		"A:\n" +
			"1. Lift Tordatia together with tray out of package\n" +
			"2. Firmly press down button on back of tray\n" +
			"3. Slide Tordatia back towards button to release from tray");
		faqs.Add("Q: How to calibrate?\n" +
			"A: Tordatia relies on optical sensors to explore its environment and, for their\n" +
			"optimal function, they need to be calibrated before each use.\n\n" +

			"Calibrating Tordatia on tablets & smartphones:\n" +
			"Go to the Tune Up screen in this app and follow the instructions to calibrate.\n");
		// This entry has no Q: line; it continues the calibration question before it.
		faqs.Add(
			"Calibrating Tordatia on Paper, Tiles & Board Games:\n" +
			"1. Press and hold the ON/OFF button until Tordatia blinks white\n" +
			"2. Place Tordatia on the black dot on the plastic calibration zone card that came with\n" +
			"your packaging (If you are playing with markers on white paper, you can also draw a\n" +
			"1 1/2 inch solid dot with a black sharpie and place Tordatia at the center of it to\n" +
			"calibrate).\n" +
			"3. When Tordatia blinks green, it means that it has successfully calibrated. Start over\n" +
			"if Tordatia blinks red.\n");

		faqs.Add(
			"Q: When do I need to calibrate Tordatia?\n" +
			"A: Tordatia performs best when its sensors are calibrated to the playing environment.\n" +
			"So you may want to calibrate your Tordatia whenever you change your tablet’s screen\n" +
			"brightness, paper type or the lighting conditions of the room you are playing in.");

		faqs.Add(
			"Q: Tordatia does not operate consistently when I play outdoors.\n" +
			"A: Tordatia’s sensors are sensitive to ambient light especially on tablets (due to the\n" +
			"highly reflective screens). If your Tordatia is experiencing difficulties operating in\n" +
			"bright environments, try to move away from direct sunlight, a close proximity to a\n" +
			"window or a bright lamp.");

		faqs.Add(
			"Q: My robot appears to have reduced traction and gets stuck on a track.\n" +
			"A: Tordatia has a friction drivetrain and may start experiencing mechanical difficulties\n" +
			"over time due to a build up of grease and dirt in its chassis. Gently roll Tordatia’s wheels\n" +
			"over a sheet of plain paper to improve its traction and avoid excessive contamination.");

		faqs.Add(
			"Q: How can I clean my Tordatia?\n" +
			"A: Cleaning your Tordatia regularly is essential to maintain proper function and operational\n" +
			"longevity.  Simply roll the robot’s wheels several times on a clean white paper, that’s it!");

		faqs.Add(
			"Q: My Tordatia can’t follow lines\n" +
			"A: If Tordatia can’t follow lines, it may be because you need to calibrate it and/or clean\n" +
			"the wheels.  On a tablet, make sure the screen brightness is at least 50%. Also try to\n" +
			"avoid strong ambient lighting conditions.");

		faqs.Add(
			"Q: My Tordatia behaves erratically\n" +
			"A: Tordatia may not operate consistently when exposed to a bright daylight, in a close\n" +
			"proximity to a window or a light bulb. You may also need to clean the wheels and\n" +
			"calibrate it.  Always calibrate your Tordatia before you start playing with it either\n" +
			"on paper or tablet.");

		faqs.Add(
			"Q: What is your return policy?\n" +
			"A: We offer a 90-day return policy with proof of purchase.");
			
		faqs.Add(
			"Q: Is Tordatia waterproof?\n" +
			"A: No, please be careful.");

		faqs.Add(
			"Q: About how long does it take for Tordatia to fully charge?\n" +
			"A: It takes about 35 minutes to fully charge Tordatia.");

		faqs.Add(
			"Q: I’m having XYZ issue with the app. Where can I report it?\n" +
			"A: Please contact us at help@support.example to report your problem and we’ll do our very\n" +
			"best to respond in a timely manner and with a solution.");

		faqs.Add(
			"Q: What is the difference between a static and a flash code?\n" +
			"A: There are two types of codes.\n" +
			"1. Static Codes are a series of short connected color segments or dots. Tordatia can\n" +
			"read and execute them both on paper and digital screens. For example, a static code\n" +
			"will command Tordatia to turn right, left, speed up, slow down or do a u-turn.\n" +
			"2. The Flash Codes are rapidly altering combinations of colors. Tordatia can read the\n" +
			"flash codes only on digital screens.  Flash Codes can trigger commands similar to\n" +
			"Static Codes, but also to configure more advanced settings and program Tordatia’s\n" +
			"memory buffer. (Tordatia can remember up to 500 flash code commands!!)");

		faqs.Add(
			"Q: When I draw a static code, does it have to be preceded and proceeded by a black\n" +
			"line?\n" +
			"A: Yes, because static codes need to be preceded and followed by a black line segment\n" +
			"that is at least 5/8″ (15 mm) long. Also make sure the code is placed on a straight\n" +
			"portion of the path.");

		faqs.Add(
			"Q: My Tordatia can’t read a code\n" +
			"A: If Tordatia can’t read a code, it may be because you need to calibrate it.\n" +
			"If you draw your codes on paper, make sure to use the right color order and marker\n" +
			"colors.  Each color segment or dot needs to be about 1/4″ (6 mm) in width and height\n" +
			"for optimal performance. Tordatia needs to be aligned with the path to read codes. Make\n" +
			"sure the path is straight before and after the code for at least 5/8″ (15 mm). Also be\n" +
			"aware that static codes require the path segment the code is placed on to be black.\n" +
			"We recommend you use either Sharpie’s wide chisel tip or Crayola markers to draw\n" +
			"lines of 1/4″ (6 mm) thickness.  Main colors to use are red, light blue, light green\n" +
			"and black.  Tordatia won’t read the colors if they are too dark.");

		faqs.Add(
			"Q: My Tordatia does not go straight when executing the Jump Code.\n" +
			"A: Tordatia’s left and right motor speeds may need to be periodically calibrated due to\n" +
			"uneven grease buildup or wear in the drivetrain. Make sure to regularly clean the wheels\n" +
			"to maintain optimal operation. If this problem persists, you can tune the motor speeds\n" +
			"on the Tune Up screen in this app (select Tune Motors and follow instructions).");

		faqs.Add("Q: Will you be adding more content to the drawing zone on the Tordatia website?\n" +
			"A: Yes, we’re constantly uploading new content, come back regularly to check the new\n" +
			"challenges and games.");

		faqs.Add(
			"Q: Where can I find printable, pre-made maps and mazes?\n" +
			"A: That’s easy! Simply go to our Gamezone on the Tordatia website.");

		faqs.Add(
			"Q: Is there a brand/type of marker I should use when creating custom maps and\n" +
			"mazes?\n" +
			"A: We recommend you use either Sharpie’s wide chisel tip or Crayola markers to\n" +
			"draw lines and codes that are 1/4″ (6 mm) in width. Main colors to use are red,\n" +
			"light blue, light green and black.  Tordatia won’t read the colors if they are too dark.");
			
		// Copies every entry into the view and shows page 0.
		ResetToFaq();

	}
	
	/// <summary>
	/// Places one cell at (startingX, startingY) and moves startingY down 140 for the next cell, so
	/// the caller must reset startingY before each page. The cell drags the shared camera and is
	/// tagged faq, so DeleteFaqs and ResetAllFaqsState find it.
	/// </summary>
	void InstantiateCell(string description, int offset) {
		GameObject cell = Instantiate(Resources.Load("FAQCell")) as GameObject;
		// An object named cellsParent must exist in the scene. The cell is reparented first and
		// then given unit scale and its local position.
		cell.gameObject.transform.parent = GameObject.Find ("cellsParent").gameObject.transform;
		cell.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		cell.gameObject.transform.localPosition = new Vector3 (startingX, startingY, 1f);
        cell.gameObject.GetComponent<UIDragCamera>().draggableCamera = cam;
		cell.name = offset + "FAQCell";
		cell.name = "FAQCell";
		cell.tag = "faq";

		//cell item description
		cell.gameObject.transform.Find ("text").gameObject.GetComponent<UILabel> ().text = description;
		cell.gameObject.transform.Find ("text").gameObject.GetComponent<UILabel> ().MakePixelPerfect();
		// The number shown is the index in searchFaqs plus one, so search hits are numbered from 1
		// in result order.
		cell.gameObject.transform.Find ("left").gameObject.GetComponentInChildren<UILabel> ().text = (offset+1).ToString();
		cell.gameObject.transform.Find ("left").gameObject.GetComponentInChildren<UILabel> ().MakePixelPerfect();
		cell.gameObject.transform.Find ("right").gameObject.GetComponentInChildren<UIButtonMessage> ().target = gameObject;
		cell.gameObject.transform.Find ("right").gameObject.GetComponentInChildren<UIButtonMessage> ().functionName = "ExpandFaq";
		startingY -= 140;
	}

	void ResetToFaq() {
		searchFaqs.Clear ();
		foreach (string s in faqs) {
			searchFaqs.Add(s);
		}
		page = 0;
		PopulateFAQCells ();
	}

	/// <summary>
	/// Resets the Y cursor, removes the old cells, and then creates cells for indices from page*3
	/// up to the smaller of (page+1)*3 and the view size. Example: page 6 of 20 entries creates
	/// only indices 18 and 19, and an empty view creates none.
	/// </summary>
	void PopulateFAQCells(){
		startingY = bottomY;
		DeleteFaqs ();
		for (int i = page*pageSize; i < (page+1)*pageSize && i < searchFaqs.Count; i++) {
			InstantiateCell(searchFaqs[i], i);
		}
	}

	void MoreFaq(GameObject clickedObj) {
		// The page count is the ceiling of entries divided by page size: 20 entries give (20+2)/3
		// = 7, so page stops at 6. An empty view gives 0 pages and page stays 0. The page is
		// rebuilt even when it did not change.
		if (page+1 < ((searchFaqs.Count + pageSize - 1) / pageSize)) {
			page++;
		}
		PopulateFAQCells ();
	}

	void LessFaq(GameObject clickedObj) {
		// Stops at page 0 and still rebuilds the page.
		if (page > 0) {
			page--;
		}
		PopulateFAQCells ();
	}

	void DeleteFaqs(){
		// Every object carrying the faq tag is destroyed, whether or not it is a cell.
		GameObject[] faqs = GameObject.FindGameObjectsWithTag("faq");
        foreach (GameObject g in faqs) {
			Destroy (g);
		}
	}

	/// <summary>
	/// Clears the highlight on all cells first, so only the clicked cell shows its pressed sprite
	/// and a green number. The number's label is found under left, two parents above the clicked
	/// button.
	/// </summary>
	void ExpandFaq(GameObject clickedObj) {
		ResetAllFaqsState ();
		clickedObj.gameObject.GetComponent<UIButton> ().normalSprite = clickedObj.gameObject.GetComponent<UIButton> ().pressedSprite;
		clickedObj.gameObject.transform.parent.parent.gameObject.transform.Find ("left").GetComponentInChildren<UILabel> ().color = Color.green;
	}

	void ResetAllFaqsState() {
		GameObject[] faqs = GameObject.FindGameObjectsWithTag("faq");
		
		foreach(GameObject g in faqs) {
			// Restores each cell's plain look: the right button's disabled sprite as its normal
			// sprite, and a black number.
			g.gameObject.transform.Find ("right").GetComponentInChildren<UIButton> ().normalSprite = g.gameObject.transform.Find ("right").GetComponentInChildren<UIButton> ().disabledSprite;
			g.gameObject.transform.Find ("left").GetComponentInChildren<UILabel> ().color = Color.black;
		}
	}

	/// <summary>
	/// Keeps entries whose full text, question and answer alike, contains the query, ignoring case;
	/// an empty query restores the whole list. Example: calibrate matches every entry that contains
	/// calibrate or Calibrate. Both paths show page 0.
	/// </summary>
	void Search(GameObject clickedObj) {
		string query = GameObject.Find ("InputField").GetComponent<UIInput>().value;
		if (query.Length == 0) {
			ResetToFaq ();
			return;
		}
		searchFaqs.Clear ();
		foreach (string s in faqs) {
			if (s.IndexOf(query, System.StringComparison.OrdinalIgnoreCase) >= 0) {
				searchFaqs.Add(s);
			}
		}
		page = 0;
		PopulateFAQCells ();
	}
}
