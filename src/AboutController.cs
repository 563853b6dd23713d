/*
 * On wake, shows the assigned buttons object, if one is set in the inspector.
 */
using UnityEngine;

public class AboutController : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonsRoot = null;

    private void Awake()
    {
        if (buttonsRoot != null)
        {
            buttonsRoot.SetActive(true);
        }
    }
}
