/*
 * Unity component that tags a challenge panel with a category type and enables or disables the
 * panel's right-anchored close button.
 */
using UnityEngine;

public class ChallengeContainerView : MonoBehaviour
{
    public ChallengeCategory.Type categoryType;

    public void EnableCloseButton(bool enable)
    {
       
        transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>().emulateDisableWithColor = true;
        transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>().isEnabled = enable;
    }
}
