/*
 * Popup handlers. Cancel closes the popup and then runs onClose if it is set. Login starts the
 * Facebook login and closes the popup without calling onClose.
 */
using UnityEngine;

public class FbLoginDialog : MonoBehaviour {
    public System.Action onClose;

    void FBLoginCancel(GameObject go) {
        UIManager.ClosePopup();
        if (onClose != null)
            onClose();
    }

    void FBLoginClick(GameObject go)
    {
        Singleton<FacebookWrapper>.Instance.Login();
        UIManager.ClosePopup();
    }
}
