/*
 * Switches the home screen between its header destinations. Each click clears the open panels and
 * any spawned header item, then restores the home view, reloads the Home scene, or spawns the
 * Settings prefab. LastClickedItem is static, so it outlives scene loads and blocks a repeat click
 * on the item already open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeHeader : MonoBehaviour
{
    public static string LastClickedItem = string.Empty;
    public GameObject Home;
    public GameObject UIRoot;

    public void ButtonClicked(GameObject clickedObject)
    {
        // A second click on the open item does nothing; Back and About clear the field, so they
        // are never blocked.
        if (LastClickedItem == clickedObject.gameObject.name)
        {
            return;
        }
        Home.GetComponent<HomeController>().DisableAllPanels();

        if (GameObject.FindGameObjectWithTag("HeaderItem") != null)
        {
            // Only the first object tagged HeaderItem is destroyed; InstantiateHeaderItem tags
            // each prefab it spawns so that it is found here.
            Destroy(GameObject.FindGameObjectWithTag("HeaderItem"));
        }

        if (clickedObject.gameObject.name == "Back")
        {

            Home.SetActive(true);
            UIRoot.SetActive(true);
            LastClickedItem = string.Empty;
            return;
        }

        if (clickedObject.gameObject.name == "About")
        {
            LastClickedItem = string.Empty;
            SceneManager.LoadScene("Home");
            return;
        }

        if (clickedObject.gameObject.name == "Setting")
        {
            InstantiateHeaderItem(clickedObject.gameObject.name);
            return;
        }

    }
    
    private void InstantiateHeaderItem(string name)
    {
        LastClickedItem = name;
        Home.SetActive(false);
        UIRoot.SetActive(false);
        // The prefab must sit in a Resources folder under the button's name, so the Setting button
        // loads a prefab named Setting.
        GameObject obj = Instantiate(Resources.Load(name)) as GameObject;
        obj.gameObject.transform.parent = GameObject.Find("Panels").gameObject.transform;
        obj.gameObject.transform.localScale = new Vector3(1, 1, 1);
        obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
        obj.gameObject.tag = "HeaderItem";
    }
}
