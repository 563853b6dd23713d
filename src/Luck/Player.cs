/*
 * Component holding one player's id, name, picture and preselect value behind plain properties.
 * The id is stored as text; PlayerSelectionController fills it from a saved-game index and parses
 * it back as an int.
 */
using UnityEngine;

namespace Luck
{
	public class Player :MonoBehaviour
	{
		[SerializeField] private string id;
		[SerializeField] private string playerName;
		[SerializeField] private Texture2D picture;
		/// <summary>
		/// Not serialized, unlike the other fields, so Unity does not keep it in scenes or prefabs.
		/// </summary>
		private string preselect;

		public Player(Player copy)
		{
			this.id = copy.id;
			this.playerName = copy.playerName;
			this.picture = copy.picture;
			this.preselect = copy.preselect;
		}

		
		public string Id
		{
			get
			{
				return this.id;
			}
			
			set
			{
				this.id = value;
			}
		}
		
		public string PlayerName
		{
			get
			{
				return this.playerName;
			}
			
			set
			{
				this.playerName = value;
			}
		}
		
		public Texture2D Picture
		{
			get
			{
				return this.picture;
			}
			
			set
			{
				this.picture = value;
			}
		}
		
		public string Preselect
		{
			get
			{
				return this.preselect;
			}
			set
			{
				this.preselect = value;
			}
		}
	}
}
