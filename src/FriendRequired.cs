/*
 * Clicking opens the target screen when the cached friend list has friends; otherwise it shows a
 * localized message dialog, and confirming that dialog opens the friend invite screen, both in the
 * configured open mode.
 */
using UnityEngine;
/// <summary>
/// Friend required.
/// </summary>
public class FriendRequired : MonoBehaviour {
    public GameObject targetScreen;
    public GameObject friendInviteScreen;
    public string textMessage;
    public UIManager.OpenMode openMode = UIManager.OpenMode.SubPanel;

    void OnClick() {
        if (FacebookWrapper.FriendsCache.HasFriends && targetScreen != null)
        {
            UIManager.ShowView(targetScreen, this.openMode);
        }
        else
        {
            string popupMessage = TextManager.GetText(textMessage);
            UIManager.ShowDialogMessage(popupMessage, this.gameObject, "OnFriendConfirm");
        }
    }

    void OnFriendConfirm(GameObject dialogBtn) {
        // The confirm does nothing if the invite screen is unset, or if this component is inactive
        // or disabled when the dialog answers.
        if (friendInviteScreen != null && this.gameObject.activeSelf && this.enabled)
        {
            UIManager.ShowView(friendInviteScreen, this.openMode);
        }
    }
}
