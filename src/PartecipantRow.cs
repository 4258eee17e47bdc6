/*
 * Fills one tournament ranking row from a participant record. SetData only stores the data and
 * raises a flag, and Start or the next Update draws the row from it. The details button sends the
 * participant upward to ShowParticipantsGym.
 */
using UnityEngine;

public class PartecipantRow : MonoBehaviour {
	public TournamentPartecipant participant;
	public FbPicture picture;	
	public UILabel userName, points;
	public UILabel rank;	
	public GameObject btnShow;

	bool updateRow;

	void Start () {
		if (updateRow) {
			Refresh();
		}	
		btnShow.GetComponent<UIEventListener>().onClick = ShowDetails;
		if(btnShow.activeSelf)
		{
			if(Tutorial.Instance.TutorialInProgress)
				btnShow.GetComponent<UIImageButtonEx>().isEnabled = false;
			else
				btnShow.GetComponent<UIImageButtonEx>().isEnabled = true;
		}
	}
	
	public void SetData (TournamentPartecipant data)
	{
		updateRow = true;
		participant = data;
	}

	void Refresh ()
	{
		if (participant != null) {
			userName.text = participant.name;
			points.text = participant.points.ToString();
			rank.text = participant.rank.ToString();
			picture.SetPictureForProfile(participant.fbId);
			
			if (participant.isPlayer) {
				this.GetComponent<AlternateRow>().SetMe();
				btnShow.SetActive(false);
			}else
			{
				btnShow.SetActive(true);
				// The player's own row hides the details button. Other rows alternate their style
				// by rank parity: rank 3 is odd and gives SetAlt(true), while rank 4 gives
				// SetAlt(false).
				this.GetComponent<AlternateRow>().SetAlt(!((participant.rank & 1) == 0));
			}
		}
		updateRow = false;
	}

	void ShowDetails (GameObject go)
	{
		SendMessageUpwards("ShowParticipantsGym", participant);
	}

	void Update () {
		if (updateRow) {
			Refresh();
		}
	} 
}
