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

		public void SetColors(string input) {
			StopAllCoroutines();
			colors.Clear();
			current = 0;
			for (int i = 0; i < input.Length; i++) {
				char j = input[i];
				if (j == 'C') {
					colors.Add(Color.cyan);
				}
				if(j == 'M') {
					colors.Add(Color.magenta);
				}
				if(j == 'Y') {
					colors.Add(Color.yellow);
				}
				if(j == 'K') {
					colors.Add(Color.black);
				}
				if(j == 'R') {
					colors.Add(Color.red);
				}
				if(j == 'G') {
					colors.Add(Color.green);
				}
				if(j == 'B') {
					colors.Add(Color.blue);
				}
				if (j == 'W') {
					colors.Add(Color.white);
				}
			}
		}

		public void execute() {
			StartCoroutine(ShowColor());
		}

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
