/*
 * Maps the four mode buttons to game selection types. A click passes the button's GameObject name
 * to PlayButton, which starts gameplay in the matching mode and then shows the "active" child on
 * that button and the "inactive" child on the other three. PressActiveButton reads which button
 * currently shows its active child and replays that mode. The chosen mode is stored only in which
 * children are visible, so IsButtonActive and SetButton depend on the same child names.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;

public class BelrafenTilesMainSceneController : BaseSceneController
{
    [SerializeField] private BelrafenTilesGamePlayController gameplayCtrl;

    [SerializeField] private GameObject playerSelectionPanel;
    [SerializeField] private GameObject PlayerEasyButton1;
    [SerializeField] private GameObject PlayerHardButton1;
    [SerializeField] private GameObject Player1BelrafenButton2;
    [SerializeField] private GameObject Player2BelrafenButton2;

    protected override void OnSceneStart() {

    }

    /// <summary>
    /// Works only when the clicked object's name is exactly one of the case labels in PlayButton;
    /// any other button name does nothing.
    /// </summary>
    protected override void OnBtnClick(GameObject clickedBtn)
    {
        PlayButton(clickedBtn.name);
    }

    /// <summary>
    /// Checks the buttons in a fixed order, so if more than one shows its active child, the first
    /// one found wins; if none of the first three is active, the two-player two-Belrafen mode is
    /// started by default.
    /// </summary>
    public void PressActiveButton()
    {
        if (IsButtonActive(PlayerEasyButton1))
        {
            PlayButton("1PlayerEasyButton");
        }
        else if (IsButtonActive(PlayerHardButton1))
        {
            PlayButton("1PlayerHardButton");
        }
        else if (IsButtonActive(Player1BelrafenButton2))
        {
            PlayButton("2Player1BelrafenButton");
        }
        else
        {
            PlayButton("2Player2BelrafenButton");
        }
    }
    
    /// <summary>
    /// A name that matches no case does nothing: gameplay is not started and the highlights stay as
    /// they were. In each case gameplay starts before the highlights change.
    /// </summary>
    public void PlayButton(string name)
    {
        switch (name)
        {
            case "1PlayerEasyButton":
                {           
                    gameplayCtrl.OnGameplayStart(BelrafenTilesConstants.GameSelectionType.OnePlayerEasy);
                    SetButton(PlayerEasyButton1, true);
                    SetButton(PlayerHardButton1, false);
                    SetButton(Player1BelrafenButton2, false);
                    SetButton(Player2BelrafenButton2, false);
                }
                break;
            case "1PlayerHardButton":
                {
                    gameplayCtrl.OnGameplayStart(BelrafenTilesConstants.GameSelectionType.OnePlayerHard);
                    SetButton(PlayerEasyButton1, false);
                    SetButton(PlayerHardButton1, true);
                    SetButton(Player1BelrafenButton2, false);
                    SetButton(Player2BelrafenButton2, false);
                }
                break;
            case "2Player1BelrafenButton":
                {
                    gameplayCtrl.OnGameplayStart(BelrafenTilesConstants.GameSelectionType.TwoPlayerOneBelrafen);
                    SetButton(PlayerEasyButton1, false);
                    SetButton(PlayerHardButton1, false);
                    SetButton(Player1BelrafenButton2, true);
                    SetButton(Player2BelrafenButton2, false);
                }
                break;
            case "2Player2BelrafenButton":
                {
                    gameplayCtrl.OnGameplayStart(BelrafenTilesConstants.GameSelectionType.TwoPlayerTwoBelrafen);
                    SetButton(PlayerEasyButton1, false);
                    SetButton(PlayerHardButton1, false);
                    SetButton(Player1BelrafenButton2, false);
                    SetButton(Player2BelrafenButton2, true);
                }
                break;
        }
    }

    /// <summary>
    /// Looks only at direct children, for one named exactly "active". Because activeSelf ignores
    /// the parents' state, a button under a disabled parent can still count as active. Returns
    /// false when there is no such child.
    /// </summary>
    private bool IsButtonActive(GameObject obj)
    {
        var ret = false;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            var childObj = obj.transform.GetChild(i).gameObject;
            if (childObj.name == "active" && childObj.activeSelf)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Sets the "active" child to the flag and the "inactive" child to its opposite and leaves
    /// every other child alone; if either child is absent, only the other one changes.
    /// </summary>
    private void SetButton(GameObject obj, bool active)
    {
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            var childObj = obj.transform.GetChild(i).gameObject;
            if (childObj.name == "active")
            {
                childObj.SetActive(active);
            }
            else if (childObj.name == "inactive")
            {
                childObj.SetActive(!active);
            }
        }
    }

    protected override void OnSceneDestroy() {

    }
}
