using UnityEngine;

namespace Luck
{
	// Sits on the game-choice scroll view, whose children are the game cells (named by Constants.GameTypes).
	// The view is dragged within its parent, so the view's centre is the parent's position.
	public class ScrollController : MonoBehaviour
	{
		// The cell now chosen: the shown cell nearest the centre of the view, or null when there is none.
		public GameObject SelectedCell
		{
			get
			{
				Vector3 centre = transform.parent != null ? transform.parent.position : Vector3.zero;
				GameObject selected = null;
				float nearest = float.MaxValue;

				for (int i = 0; i < transform.childCount; i++)
				{
					GameObject cell = transform.GetChild(i).gameObject;
					float distance = Vector3.Distance(cell.transform.position, centre);
					if (cell.activeSelf && distance < nearest)
					{
						selected = cell;
						nearest = distance;
					}
				}
				return selected;
			}
		}
	}
}
