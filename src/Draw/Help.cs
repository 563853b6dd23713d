/*
 * Shows a help popup through PopupMgr with a set title and either the help text or, when that text
 * is empty, an alternate picture. HelpDialogIfOn shows it only when the PlayerPrefs key is missing
 * or holds 1, so help appears until that key holds some other value.
 */
namespace Draw
{
    using UnityEngine;

    public class Help : MonoBehaviour
    {

        [SerializeField]
        string helpTitle, helpText, helpPlayerPrefsKey;

        [SerializeField]
        GameObject helpAltPicture;

        public void HelpDialogIfOn(GameObject obj)
        {
            if (!PlayerPrefs.HasKey(helpPlayerPrefsKey) || PlayerPrefs.GetInt(helpPlayerPrefsKey) == 1)
            {
                HelpDialog(obj);
            }
        }

        public void HelpDialog(GameObject obj)
        {
            if (helpText.Length > 0)
            {
                PopupMgr.ShowPopup(helpTitle, helpText, PopupMgr.Style.help, helpPlayerPrefsKey, null, null);
            }
            else
            {
               
                PopupMgr.ShowPopup(helpTitle, null, PopupMgr.Style.help, helpPlayerPrefsKey, null, helpAltPicture);
            }
        }
        
    }
}
