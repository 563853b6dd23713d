using UnityEngine;

namespace Draw
{
	// The code that a placed code object stands for.
	public class CodeName : MonoBehaviour
	{
		/// <summary>
		/// The bare code, such as "left", while the object's own name may end in "(Clone)".
		/// </summary>
		public string code_name;
	}
}
