/*
 * Fills a multi-column picker with numFriends placeholder friends named "FB_USER_0" onward, all
 * unselected, passing true as the second argument to SetContents.
 */
using UnityEngine;
using System.Collections;

public class InviteTest : MonoBehaviour {

	public MultiColWrapped multiSelect;

	private ArrayList mList;
	public int numFriends = 100;
	
	// Use this for initialization
	void Start () {
		mList = new ArrayList (numFriends);
		for (int i = 0; i < numFriends; i++) {
			mList.Add( new MultiFbSelectObject(new FbUserInfo(), false));
		}
		for (int i = 0; i < numFriends; i++) {
			(mList[i] as MultiFbSelectObject).info.name = "FB_USER_" + i;
		}

		multiSelect.SetContents(mList, true);
	}
}
