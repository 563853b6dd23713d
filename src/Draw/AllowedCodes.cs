using UnityEngine;

namespace Draw
{
	// The number of each code that may be placed: set on a challenge or playground level,
	// counted down and up by BelrafenTouch as codes are placed and deleted.
	public class AllowedCodes : MonoBehaviour
	{
		/// <summary>
		/// A level sets only the codes it allows; every other count stays 0.
		/// </summary>
		public int TurnLeft;
		public int TurnRight;
		public int Straight;
		public int UTurn;
		public int JumpAhead;
		public int JumpLeft;
		public int JumpRight;
	}
}
