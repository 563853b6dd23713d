/*
 * Gives its object an OnClick handler whose body is empty.
 */
using UnityEngine;
namespace Draw{
	public class DeleteChoiceItem : MonoBehaviour {
		void OnClick()
		{
		}
	}
}
