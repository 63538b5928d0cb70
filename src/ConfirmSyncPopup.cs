/*
 * Shows the name and level from both UserData and NewUserData in the response. Each button hides
 * the popup before passing the player's yes or no to the authentication manager.
 */
using UnityEngine;

public class ConfirmSyncPopup : Popup
{
    [SerializeField] TMPro.TextMeshPro OldNameLabel;
    [SerializeField] TMPro.TextMeshPro OldLevelLabel;
    [SerializeField] TMPro.TextMeshPro NewNameLabel;
    [SerializeField] TMPro.TextMeshPro NewLevelLabel;
    
    public ConfirmSyncPopup Init(GetUserAccountResponse response) {
        base.Init();

        OldNameLabel.text = "Name: " + response.UserData.Name;
        OldLevelLabel.text = "Level: " + response.UserData.Level;

        NewNameLabel.text = "Name: " + response.NewUserData.Name;
        NewLevelLabel.text = "Level: " + response.NewUserData.Level;

        return this;
    }

    public void ConfirmSync()
    {
        Hide();
        Managers.Authentication.OnConfirmYes();
    }
    public void DoNotSync()
    {
        Hide();
        Managers.Authentication.OnConfirmNo();
    }
}
