using UnityEngine;
using OneHourBoxing.Game.Data;
using BC_Json;
using OneHourBoxing.Game.Model;

public class ParticipantInfo : MonoBehaviour {

	public UILabel userName;
	public FbPicture picture;

	public void RefreshData(ParticipantDetails participant){

		// Shows a participant's name and profile picture.
		UITools.SetLabelText(userName, participant.name, true);
		picture.SetPictureForProfile(participant.fbId);
	}

}
