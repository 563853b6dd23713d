using System.IO;
using UnityEngine;

namespace Draw
{
	// The save dialog (a name field with save and cancel) and the load dialog (the list of saved files, each
	// with its name, preview, load and delete). The view is built here from NGUI objects; each of its buttons
	// holds a SaveLoadDialogMgr that answers the button's click.
	public class SaveLoadDialogMgr : MonoBehaviour
	{
		// the name to save under, or null when cancelled
		public delegate void OnSaveDelegate(string name);
		// the index of the file to load, or -1
		public delegate void OnLoadDelegate(int index);
		// the index of the file to delete, or -1
		public delegate void OnDeleteDelegate(int index);

		// info about a saved file, as the load dialog lists it
		public struct FileInfo
		{
			public string name;
			public string previewPath;
			public uint timestamp;

			public FileInfo(string name, string previewPath, uint timestamp)
			{
				this.name = name;
				this.previewPath = previewPath;
				this.timestamp = timestamp;
			}
		}

		/// <summary>
		/// Only one dialog exists at a time, because Show hides any open one first. IsBusy is true
		/// while it exists.
		/// </summary>
		private static GameObject dialog;

		private System.Action onClick;

		public static bool IsBusy
		{
			get
			{
				return dialog != null;
			}
		}

		public static void ShowSave(string title, OnSaveDelegate onDone)
		{
			Show(title);

			// The field starts empty, so Save does nothing until a name is typed.
			GameObject nameField = AddLabel(dialog, "Name", string.Empty, 0, 0);
			UIInput input = nameField.AddComponent<UIInput>();
			input.label = nameField.GetComponent<UILabel>();
			// NGUI delivers clicks only to objects with a collider, so the field needs one to take
			// focus.
			nameField.AddComponent<BoxCollider>().size = new Vector3(500, 80, 1);

			AddButton(dialog, "Save", "Save", -150, -150, () => {
				// A Save with an empty name does nothing and leaves the dialog open. Only Cancel
				// answers null.
				if (!string.IsNullOrEmpty(input.value))
				{
					// The dialog is hidden before the callback runs: the callback may open another
					// dialog, which a later Hide would destroy.
					Hide();
					onDone(input.value);
				}
			});
			AddButton(dialog, "Cancel", "Cancel", 150, -150, () => {
				Hide();
				onDone(null);
			});
		}

		/// <summary>
		/// Rows are named File0, File1 and so on, in the order of files.
		/// </summary>
		public static void ShowLoad(string title, FileInfo[] files, OnLoadDelegate onLoad, OnDeleteDelegate onDelete)
		{
			Show(title);

			for (int i = 0; i < files.Length; ++i)
			{
				// This copy gives each row's closures their own index, because the loop's i is one
				// variable shared by every pass.
				int index = i;
				// Rows are 100 apart: row 0 sits at y 100 and row 3 at y -200.
				float y = 100 - i * 100;

				GameObject row = new GameObject("File" + i);
				row.transform.parent = dialog.transform;
				row.transform.localPosition = Vector3.zero;

				AddLabel(row, "Name", files[i].name, -200, y);

				GameObject preview = new GameObject("Preview");
				preview.transform.parent = row.transform;
				preview.transform.localPosition = new Vector3(-400, y, 0);
				UITexture previewTexture = preview.AddComponent<UITexture>();
				if (File.Exists(files[i].previewPath))
				{
					// LoadImage resizes the texture to the picture's own size, so 64x64 is only
					// where it starts.
					Texture2D tex = new Texture2D(64, 64, TextureFormat.ARGB32, false);
					tex.LoadImage(File.ReadAllBytes(files[i].previewPath));
					previewTexture.mainTexture = tex;
				}

				// Every close answers both callbacks, giving -1 to the one not chosen. Cancel
				// gives -1 to both.
				AddButton(row, "Load", "Load", 150, y, () => {
					Hide();
					onLoad(index);
					onDelete(-1);
				});
				AddButton(row, "Delete", "Delete", 350, y, () => {
					Hide();
					onLoad(-1);
					onDelete(index);
				});
			}

			AddButton(dialog, "Cancel", "Cancel", 0, -400, () => {
				Hide();
				onLoad(-1);
				onDelete(-1);
			});
		}

		private static void Show(string title)
		{
			Hide();

			dialog = new GameObject("SaveLoadDialog", typeof(UIPanel));
			// Depth 100 draws it above panels of lower depth.
			dialog.GetComponent<UIPanel>().depth = 100;
			AddLabel(dialog, "Title", title, 0, 250);
		}

		private static void Hide()
		{
			if (dialog != null)
			{
				// The preview textures were created in ShowLoad, and destroying the dialog does
				// not free them.
				foreach (UITexture preview in dialog.GetComponentsInChildren<UITexture>())
				{
					Destroy(preview.mainTexture);
				}
				Destroy(dialog);
				// Destroy only takes effect at the end of the frame. Clearing the field now makes
				// IsBusy false at once.
				dialog = null;
			}
		}

		private static GameObject AddLabel(GameObject parent, string name, string text, float x, float y)
		{
			GameObject obj = new GameObject(name);
			obj.transform.parent = parent.transform;
			obj.transform.localPosition = new Vector3(x, y, 0);
			obj.AddComponent<UILabel>().text = text;
			return obj;
		}

		private static void AddButton(GameObject parent, string name, string caption, float x, float y, System.Action onClick)
		{
			GameObject button = AddLabel(parent, name, caption, x, y);
			button.AddComponent<BoxCollider>().size = new Vector3(180, 80, 1);
			button.AddComponent<UIButton>();
			// Each button gets its own manager instance, whose OnClick runs that button's action.
			button.AddComponent<SaveLoadDialogMgr>().onClick = onClick;
		}

		// NGUI sends "OnClick" to the clicked button's object.
		private void OnClick()
		{
			onClick();
		}
	}
}
