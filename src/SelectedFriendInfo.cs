using UnityEngine;

public class SelectedFriendInfo : MonoBehaviour
{
	public UILabel friendName;			// The label showing the friend name.
	public FbPicture friendPicture;		// The friend picture.

	/// Refreshes the friend data.
	/// \param newFriendData The new friend data.
	public void RefreshData(FbUserInfo newFriendData)
	{
		if (newFriendData != null)
		{
			UITools.SetLabelText(friendName, newFriendData.name, true);
			friendPicture.SetPictureForProfile(newFriendData.fbUserId);
		}
	}
}
