/*
 * One row of the friends list: RefreshData binds an FbUserInfo to the name, gym name, score and
 * picture. The details button sends ShowFriendDetails up the hierarchy with that friend.
 */
using UnityEngine;

public class FriendListItem : ListElementBehavior 
{
	private FbUserInfo friendData;

    public UILabel points;
	public UILabel fbName;
    public UILabel gymName;
	public FbPicture picture;

    public GameObject btnDetails;

    private void Start()
    {
        UIEventListener.Get(btnDetails).onClick = delegate(GameObject go) 
        {
            SendMessageUpwards("ShowFriendDetails", friendData, SendMessageOptions.DontRequireReceiver);
        };
    }

    public override void RefreshData(object data)
    {
        friendData = data as FbUserInfo;
        UITools.SetLabelText(fbName, friendData.name);
        // Friends without game data have no gym name. The label is cleared so a reused row doesn't
        // keep the previous friend's name.
        if (friendData.gymName != null)
        {
            UITools.SetLabelText(gymName, friendData.gymName);
        }
        else
        {
            UITools.SetLabelText(gymName, string.Empty);
        }
        UITools.SetLabelValue(points, friendData.score);
        picture.SetPictureForProfile(friendData.fbUserId);
    }
}
