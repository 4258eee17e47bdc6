/*
 * Row of the invite list for a MultiFbSelectObject. It shows the friend's name and picture, plus a
 * check mark for friends who are selected or already invited. Pressing the check sends
 * OnItemSelected up the hierarchy and then redraws the mark.
 */
using UnityEngine;

public class FriendsListInviteItemFb : ListElementBehavior
{
    public MultiFbSelectObject multiSelectObject;

    public UILabel fbName;
	public FbPicture picture;
    public GameObject checkOff;
    public GameObject checkOn;

    public readonly Color invitedGrayColor = new Color(0.4f, 0.4f, 0.4f, 1f);

    public override void RefreshData(object data)
    {
        MultiFbSelectObject friend = data as MultiFbSelectObject;
        // Label and picture are rebuilt only when the row gets a different object. The check is
        // redrawn every time, because selection can change on the same object.
        if (friend != multiSelectObject)
        {
            multiSelectObject = friend;
            UITools.SetLabelText(fbName, multiSelectObject.info.name, true);
            // Silhouette pictures use the placeholder and skip the download.
            if (!multiSelectObject.info.picture.silhouette)
            {
                picture.SetPictureForProfile(multiSelectObject.info.fbUserId);
            }
            else
            {
                picture.SetPlaceholder();
            }
        }
        UpdateCheckStatus();
    }

    private void OnInvite(GameObject btn)
    {
        SendMessageUpwards("OnFriendInvite", gameObject);
    }

    private void OnCheckPressed(GameObject go)
    {
	    // Friends already invited can't be toggled.
	    if (!multiSelectObject.info.inviteSent)
	    {
            SendMessageUpwards("OnItemSelected", multiSelectObject);
            UpdateCheckStatus();
	    }
    }

    private void UpdateCheckStatus()
    {
        // Invited shows a check tinted 0.4 gray, selected shows a white check, and anything else
        // shows the empty box.
        if (multiSelectObject.info.inviteSent)
        {
            checkOff.SetActive(false);
            checkOn.SetActive(true);
            checkOn.GetComponent<UISprite>().color = invitedGrayColor;
        }
        else if (multiSelectObject.selected)
        {
            checkOff.SetActive(false);
            checkOn.SetActive(true);
            checkOn.GetComponent<UISprite>().color = Color.white;
        }
        else
        {
            checkOff.SetActive(true);
            checkOn.SetActive(false);
        }
    }
}
