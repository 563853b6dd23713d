/*
 * Tints a child UISprite through colours built from a letter code, one per 1/30 second, either
 * once and then deactivating the object, or looping.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
namespace Draw{
	public class UpdateColor : MonoBehaviour {
		[SerializeField]
		bool playOnce;
		[SerializeField]
		List<Color> colors;

		int current = 0;
		bool started;

		/// <summary>
		/// With an empty list the sprite turns white, and a play-once object is still deactivated a
		/// frame later. Looping advances current, wrapping at the count (four colours give 1, 2, 3,
		/// 0), then starts a fresh coroutine.
		/// </summary>
		private IEnumerator ShowColor() {
			if (colors.Count == 0) {
				gameObject.GetComponentInChildren<UISprite>().color = Color.white;
				yield return true;
			}
			if (playOnce == true) {
				for (int i = 0; i < colors.Count; i++) {
					gameObject.GetComponentInChildren<UISprite>().color = colors[i];
					yield return new WaitForSeconds(0.03333333f);
				}
				gameObject.SetActive(false);
			}
			else if (colors.Count > 0) {
				current += 1;
				if (current % colors.Count == 0) {
					current = 0;
				}
				yield return new WaitForSeconds(0.03333333f);
				gameObject.GetComponentInChildren<UISprite>().color = colors[current];
				StartCoroutine(ShowColor());
			}
		}

		/// <summary>
		/// Letters other than C, M, Y, K, R, G, B, W are skipped; the stopped cycle is not
		/// restarted here.
		/// </summary>
		public void SetColors(string input) {
			StopAllCoroutines();
			colors.Clear();
			current = 0;
			for (int i = 0; i < input.Length; i++) {
				char letter = input[i];
				if (letter == 'C') {
					colors.Add(Color.cyan);
				}
				if(letter == 'M') {
					colors.Add(Color.magenta);
				}
				if(letter == 'Y') {
					colors.Add(Color.yellow);
				}
				if(letter == 'K') {
					colors.Add(Color.black);
				}
				if(letter == 'R') {
					colors.Add(Color.red);
				}
				if(letter == 'G') {
					colors.Add(Color.green);
				}
				if(letter == 'B') {
					colors.Add(Color.blue);
				}
				if (letter == 'W') {
					colors.Add(Color.white);
				}
			}
		}

		public void execute() {
			StartCoroutine(ShowColor());
		}

		/// <summary>
		/// OnEnable runs before Start on the first enable, so the flag stops the cycle from
		/// starting twice.
		/// </summary>
		private void OnEnable() {
			if (started) {
				execute();
			}
		}

		// Use this for initialization
		void Start () {
			StartCoroutine(ShowColor());
			started = true;
		}
	}
}
