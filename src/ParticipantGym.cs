/*
 * Shows another player's gym. The selected participant is read from the UI context, that player's
 * boxers are fetched from the server, and each boxer fills one item from a pool of list items
 * created once in Start. Centering the list on an item swaps the 3D stage to that item's boxer.
 * Each refresh hides the list until the server reply arrives. OnChangePanel releases the render
 * texture and resets the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BC_Json;

public class ParticipantGym : MonoBehaviour {
	
	public UIDraggablePanel scrollView;
	public UIGrid listView;	
	public List<Character> listAdapter;	
	public GameObject stage;
	public GameObject itemPrefab;
	public ParticipantInfo userDetails;
	bool started;
	ParticipantDetails participant;
	void Start() {
		listAdapter = new List<Character>(10);
		listView.GetComponentInChildren<UICenterOnChild>().onFinished = OnSelectionChanged;
		started = true;
		InitList();
		RefreshContents();
	}
	
	void RefreshContents() {
		// A refresh can arrive before Start has run. It is skipped then, and Start calls it itself
		// once the item pool exists.
		if (!started) {
			return;
		}
		participant = UIManager.Context.GetObject("Participant") as ParticipantDetails;
		userDetails.RefreshData(participant);
		stage.GetComponent<Character3DSelection>().InitRenderStage("CameraLarge", true);
		GetComponentInChildren<UIBoxerTexture>().Init(stage.GetComponent<Character3DSelection>().mainCamera);
		listAdapter.Clear();
		GetGym();
		DisableAllChildrens();
		
		
	}
	
	/// <summary>
	/// Creates one item per configured boxer slot. ParseCharacters later fills these children in
	/// order by index.
	/// </summary>
	void InitList() {
		BoxerSlots slotsConf = Singleton<GameDatabase>.Instance.BoxerSlotsConfig;
		for (int i = 0; i < slotsConf.numSlots; i++) {		
			Vector3 pos = listView.transform.localPosition;
			GameObject child = Instantiate(itemPrefab, pos, Quaternion.identity) as GameObject;
			child.transform.parent = listView.transform;
			child.transform.localScale = Vector3.one;
			child.layer = gameObject.layer;
		}
		listView.Reposition();
		listView.gameObject.SetActive(false);
	}
	
	void OnChangePanel() {
		GetComponentInChildren<UIBoxerTexture>().Release();
		stage.GetComponent<Character3DSelection>().ResetRenderStage();
	}
	
	void OnSelectionChanged() {
		GameObject focused = listView.GetComponent<UICenterOnChild>().centeredObject;
		Character boxer = focused.GetComponent<CharacterSelectionDetails>().boxer;
		stage.GetComponent<Character3DSelection>().ChangeCharacter(boxer);
	}
	
	void GetGym() {
		var command = new ChallengeCommand(HttpVerb.Get, "/users/gym");
		command.SetArg("user_id", participant.userId);
		command.OnComplete += obj => ParseCharacters(obj.GetJsonList());
		command.Send();
	}
	void ParseCharacters(IList<object> data) {
		// An empty or null reply leaves the list hidden, as DisableAllChildrens left it during the
		// refresh.
		if (data != null && data.Count > 0) {
			foreach (object obj in data) {
				JsonObject jsonObj = obj as JsonObject;
				Character character = utils.ParseCharacter(jsonObj, false, false);
				listAdapter.Add(character);
			}
			
			listView.gameObject.SetActive(true);
			
			// Items past the returned count are hidden. For example, 3 boxers with 5 slots shows
			// children 0 to 2 and hides 3 and 4.
			for (int i = 0; i < listAdapter.Count; i++) {
				listView.transform.GetChild(i).gameObject.SetActive(true);
				listView.transform.GetChild(i).SendMessage("RefreshData", listAdapter[i]);			
			}
			for (int i = listAdapter.Count; i < listView.transform.childCount; i++) {
				listView.transform.GetChild(i).gameObject.SetActive(false);
			}
			listView.Reposition();
			listView.GetComponent<UICenterOnChild>().Recenter(null, true);
		}
	}

	void DisableAllChildrens ()
	{
		listView.gameObject.SetActive(false);
	}
}
