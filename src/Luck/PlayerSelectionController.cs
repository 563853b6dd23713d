/*
 * Drives a panel that lists saved players and lets the user assign one to the slot last clicked in
 * GamePlayController, create a new player or delete one. Each time the object is enabled it resets
 * the name input, fades in and rebuilds the scroll view from PlayersList, naming each cell by
 * player id. Picking a cell or finishing a save goes through OnPlayerAssign, which updates
 * AssignedPlayersList and CellPlayerDict for the clicked slot and fades the panel out. A new
 * player's image bytes arrive from ProfilePicture, are kept in imageData until OnSave, are written
 * through PhotoAlbum and are then cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Luck
{
	public class PlayerSelectionController : MonoBehaviour
	{
		
#region SerializeVariables
		[SerializeField] private GamePlayController gamePlayController;
		[SerializeField] private UIInput inputLabel;
		[SerializeField] private UIInput saveGameName;
		[SerializeField] private GameObject outCome;
		[SerializeField] private GameObject addOutCome;
		[SerializeField] private GameObject referenceCell;
		[SerializeField] private UIScrollView table;
		[SerializeField] private UITexture outcomeImageTexture = null;

#endregion

#region localVariables
		/// <summary>
		/// Captured in Start, which Unity runs after the first OnEnable; used to put outCome back
		/// after its slide.
		/// </summary>
		private Vector3 addOutComeInitialPos;
		private Vector3 camInitialPos;
		/// <summary>
		/// Picked image bytes waiting for OnSave; null means no picture, and FinishSave clears the
		/// field.
		/// </summary>
		private byte[] imageData;
#endregion

		// Use this for initialization
		void Start () 
		{
			addOutComeInitialPos = addOutCome.transform.position;
		}
		
		void OnEnable()
		{
			SetInitialSettings();
			
			StartFadeAnimation();
			
			StartCoroutine(PopulateOutComeScrollView());
		}
		
#region ExternalCallback
		void OnPlayerSelect(GameObject cell)
		{
			// Expects names such as "cell_3", whose part after the first underscore is the
			// PlayersList index, here 3.
			string[] nameParts = cell.name.Split('_');

			int playerNumber = Convert.ToInt32(nameParts[1]);

			Player player = gamePlayController.PlayersList[playerNumber];

			gamePlayController.AssignedPlayersList.Add(player);
		}
			
		void OnAddPlayer(GameObject add)
		{
			addOutCome.SetActive(true);
			outCome.SetActive (false);

			outcomeImageTexture.mainTexture = null;

			inputLabel.value = null; 
		}
		
		
		public void ResetInput()
		{
			inputLabel.value = null;
			saveGameName.value = null;
		}

		void OnSelectionHide(GameObject clickedObj)
		{
			AnimationController animControl = gameObject.GetComponent<AnimationController>();
			StartCoroutine(animControl.PlayFadeOut (null));
		}

		void OnSave(GameObject save)
		{
			string filename = string.Empty;
			if (imageData != null) 
			{
				// The file time keeps file names apart when players share a name; the write
				// finishes in FinishSave through the callback.
				filename = inputLabel.value + System.DateTime.Now.ToFileTime() + ".png";

				PhotoAlbum.Instance.Save(filename,imageData,FinishSave);
			}
			else 
			{
				// With no image, the player is saved with an empty file name and gets the default
				// texture.
				FinishSave (filename);
			}
		}



		void FinishSave(string filename)
		{

			// The returned index becomes the Player's id, matching the cell names used elsewhere.
			int id = SavedGameManager.AddPlayer (new SavedGameManager.Player(inputLabel.value , filename));

			Player player = gameObject.AddComponent<Player> ();


			if (imageData != null) 
			{
				// LoadImage replaces the 256x256 size with the image's own.
				Texture2D temp = new Texture2D(256,256,TextureFormat.ARGB32,false);
				temp.LoadImage (imageData);

				player.Id = id.ToString();
				player.PlayerName = inputLabel.value;
				player.Picture = temp;
				player.Preselect = string.Empty;
			}
			else {

				player.Id = id.ToString();
				player.PlayerName = inputLabel.value;
				player.Picture =gamePlayController.defaultTexture;
				player.Preselect = string.Empty;
			}

			gamePlayController.PlayersList.Add(player);

			OnPlayerAssign(inputLabel.value, player);

			saveGameName.value = null;

			imageData = null;
		}



		
		#endregion
		
#region internalCallback
		public  void OnCellClick(GameObject cell)
		{
			Player player = gamePlayController.GetPlayerOfId (cell.name);

			string playerName = cell.GetComponentInChildren<UILabel>().text;
			
			OnPlayerAssign (playerName, player);
		}
		
		/// <summary>
		/// Cell names are player ids. Any assignment of the player is removed first, then the saved
		/// entry, and ids above it are renumbered down by one: deleting 2 turns 3 into 2 and 4 into
		/// 3.
		/// </summary>
		public void DeleteCell(GameObject deleteCell)
		{
			int deleteCellId = Int32.Parse(deleteCell.name);
			Player removePlayer = null;
			
			foreach(Player player in gamePlayController.AssignedPlayersList)
			{
				if(Int32.Parse(player.Id) == deleteCellId)
				{
					removePlayer = player;
					break;
				}
			}
			
			if(removePlayer != null)
			{
				gamePlayController.RemovePlayerFromOutcomes(removePlayer);
			}
			else
			{
				Debug.Log("no player in list");
			}
			
			SavedGameManager.DeletePlayer(deleteCellId);
			// Copying into a HashSet means a player assigned to several cells is decremented only
			// once.
			foreach (Player player in new HashSet<Player>(gamePlayController.CellPlayerDict.Values))
			{
				// the cells refer to saved players by index too: the later ones move down
				if (Int32.Parse(player.Id) > deleteCellId) player.Id = (Int32.Parse(player.Id) - 1).ToString();
			}
			
			gamePlayController.PopulatePlayersList();

			AnimationController animControl = gameObject.GetComponent<AnimationController>();
			StartCoroutine(animControl.PlayFadeOut (null));
		}


		void OnPlayerAssign(string playerName, Player player)
		{
			AnimationController animControl = gameObject.GetComponent<AnimationController>();
			StartCoroutine(animControl.PlayFadeOut (null));

			// The slot is the parent of the clicked object; its earlier player is dropped first so
			// each slot keeps one entry in AssignedPlayersList.
			if (gamePlayController.CellPlayerDict.ContainsKey(gamePlayController.ClickedPlayer.transform.parent.gameObject))
			{
				gamePlayController.AssignedPlayersList.Remove(gamePlayController.CellPlayerDict[gamePlayController.ClickedPlayer.transform.parent.gameObject]);
			}

			gamePlayController.AssignedPlayersList.Add (player);
			gamePlayController.CellPlayerDict [gamePlayController.ClickedPlayer.transform.parent.gameObject] = player;

			gamePlayController.ShowPlayerName (playerName);
			gamePlayController.ShowPlayerImage(player.Picture);

		}

		public void OnInputFieldClick(GameObject clickedGameObj)
		{

			UILabel label = clickedGameObj.transform.GetChild(0).GetComponent<UILabel>();

			// Mid grey and fully opaque, replacing the faded placeholder color once the field is
			// touched.
			label.color = new Color( 0.47058824f ,  0.47058824f  ,  0.47058824f  , 1f);
		}
		
		public  void OnSearchClicked(GameObject searchButton)
		{
			// The callback stores the bytes for OnSave and previews them right away.
			ProfilePicture.SelectImage(new ProfilePicture.OnImageSelectedDelegate((byte[] image) =>

			{
				imageData = image;
				RefreshImage (image);
			}	
			), searchButton, Camera.main, "Outcome Image");
			
			
		}

		void RefreshImage( byte[] image) {

			// A null image hides the preview and clears its texture.
			if (image != null)
			{

				Texture2D profileTexture = ProfilePicture.GetProfileTexture(image);

				outcomeImageTexture.mainTexture = profileTexture;

				outcomeImageTexture.gameObject.SetActive (true);
			} else
			{
				outcomeImageTexture.mainTexture = null;

				outcomeImageTexture.gameObject.SetActive (false);
			}
		}
#endregion


		/// <summary>
		/// Each frame keeps 90% of the remaining x gap, so a gap of 1.0 becomes 0.9, then 0.81,
		/// until it is under 0.001; y and z stay fixed. The slide ends by hiding outCome at its
		/// start position.
		/// </summary>
		IEnumerator OnAddOutComeAnimation(GameObject to , GameObject from)
		{
			float to_y = to.transform.position.y;
			float to_z = to.transform.position.z;

			while (Mathf.Abs(to.transform.position.x - from.transform.position.x) > 0.001f) 
			{

				yield return new WaitForEndOfFrame ();

				Vector3 destination = new Vector3 (from.transform.position.x, to_y, to_z);

				to.transform.position = Vector3.Lerp (destination, to.transform.position, 0.9f);
			}

			outCome.transform.position = addOutComeInitialPos;
			outCome.SetActive (false);
		}

		void SetInitialSettings()
		{
			inputLabel.value = "Enter Name";
			// Keeps the label's color but at alpha 0.25, so the placeholder text looks faded.
			inputLabel.label.color = new Color (inputLabel.label.color.r, inputLabel.label.color.g, inputLabel.label.color.b, 0.25f);

			outCome.SetActive(true);
			addOutCome.SetActive(false);
		}
		
		void StartFadeAnimation()
		{
			AnimationController animControl = gameObject.GetComponent<AnimationController>();
			StartCoroutine(animControl.PlayFadeIn (null));
		}
		
		IEnumerator PopulateOutComeScrollView()
		{
			DeleteAllCells ();
			
			GameObject cell = null;
			
			for(int i= 0 ; i < gamePlayController.PlayersList.Count ; i++)
			{
				Player player = gamePlayController.PlayersList[i];
				
				
				cell = Instantiate(referenceCell); 
				
				
				cell.name = player.Id;
				
				cell.SetActive(true);                      
				
				// Setting the parent keeps world scale, so local scale is reset to 1 right after.
				cell.transform.parent = table.transform;
				
				cell.transform.localScale = new Vector3(1f, 1f, 1f);
			
				// Stacks cells downward by sprite height: with a height of 80, the third cell (i
				// of 2) sits at y -160.
				cell.transform.localPosition = new Vector3 (0f, -i * cell.GetComponent<UISprite>().height, 0);
				
				
				UILabel elementLabel = cell.transform.Find ("Label").GetComponent<UILabel> ();
				
				elementLabel.text = player.PlayerName;

				cell.GetComponentInChildren<ImageClip>().main = player.Picture;

			}
			
			
			// Lets the scroll view recompute its extents for the new cells.
			table.InvalidateBounds();

			yield return new WaitForEndOfFrame ();
		}

		
		/// <summary>
		/// Destroy takes effect at frame end, so children keep their indices while the loop runs.
		/// </summary>
		void DeleteAllCells()
		{
			int cellCounts = (table.gameObject.transform.childCount);
			
			for (int i = 0; i < cellCounts; i++) 
			{
				Destroy (table.gameObject.transform.GetChild (i).gameObject);
			}
		}
		
	}
	
}
