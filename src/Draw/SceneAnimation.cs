/*
 * Fades the UITexture on the object named Animation from alpha 0.2 by 0.005 per frame, about 40
 * frames. It then deactivates this object and resets alpha for the next enable.
 */
using UnityEngine;

namespace Draw
{
  public class SceneAnimation : MonoBehaviour
  {
    float alpha = 0.3f;
    void Start()
    {
      alpha = 0.2f;
      GameObject.Find("Animation").gameObject.GetComponent<UITexture>().alpha = alpha;
    }

    void Update()
    {
      if (alpha > 0)
      {
        GameObject.Find("Animation").gameObject.GetComponent<UITexture>().alpha = alpha;
        alpha -= 0.005f;
      }
      else
      {
        alpha = 0.2f;
        gameObject.SetActive(false);

      }
    }
  }
}
