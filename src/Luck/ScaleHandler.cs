/*
 * Stretches this object once at Start by how far the screen's aspect ratio differs from the
 * 1024x768 design size, on x alone or, with evenScale, on both x and y.
 */
using UnityEngine;

namespace Luck
{
    public class ScaleHandler : MonoBehaviour
    {
        [SerializeField] private bool evenScale;
        
        private float width = 1024f;
        private float height = 768f;

        private void Start()
        {
            float deviceWidth = Screen.width;
            float deviceHeight = Screen.height;

            // This is the device aspect divided by 4:3; for example 1920x1080 gives 1920 / (1024 *
            // 1080 / 768) = 1920 / 1440 ≈ 1.33, and 1024x768 gives 1.
            float currentRatio = deviceWidth / ((width) * (deviceHeight / height));

            if (evenScale)
            {
                this.transform.localScale = new Vector3(this.transform.localScale.x * currentRatio,
                                                        this.transform.localScale.y * currentRatio,
                                                        1);
                return;
            }

            this.transform.localScale = new Vector3(this.transform.localScale.x * currentRatio,
                                                    this.transform.localScale.y,
                                                    1);
        }
    } // class
}//namespace
