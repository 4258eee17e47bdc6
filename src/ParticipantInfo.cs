/*
 * Shows a participant's name and profile picture, filled by RefreshData from a ParticipantDetails
 * record.
 */
using UnityEngine;
using BC_Json;

public class ParticipantInfo : MonoBehaviour {

	public UILabel userName;
	public FbPicture picture;

	public void RefreshData(ParticipantDetails participant){

		UITools.SetLabelText(userName, participant.name, true);
		picture.SetPictureForProfile(participant.fbId);
	}

}
