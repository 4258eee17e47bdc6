/*
 * Shows the characters of the friend stored under "Friends/Selected" in UIManager.Context, as a
 * centered scroll list beside a 3D stage. Start builds one hidden list item per boxer slot.
 * RefreshContents then fetches the friend's characters from /me/friends/gym, but only when the
 * friend has changed. ParseCharacters fills and shows the first items, and centering on an item
 * switches the stage's character through OnSelectionChanged.
 */
using System.Collections.Generic;
using BC_Json;
using UnityEngine;

public class FriendCharacter
{
    public Character character;
    public bool isCompatible;
    public bool sameCategory;
    public FbUserInfo user;
    public int priority;
}

public class FriendCharactersList : MonoBehaviour
{
    public UIDraggablePanel scrollView;
    public SelectedFriendInfo friendsDetails;
    public UIGrid listView;
    public GameObject itemPrefab;
    public List<Character> listAdapter;
    public GameObject stage;

    private FbUserInfo friendData;
    private bool started;
    private bool refreshData;

    public FbUserInfo currentFriend
    {
        get { return friendData; }
    }

    private void Start()
    {
        listAdapter = new List<Character>(10);
        // Centering finishing on an item is what changes the 3D stage's character.
        listView.GetComponentInChildren<UICenterOnChild>().onFinished = OnSelectionChanged;

        started = true;
        InitList();
        RefreshContents();
    }

    private void InitList()
    {
        BoxerSlots slots = Singleton<GameDatabase>.Instance.BoxerSlotsConfig;
        // Items are created once for the slot count and ParseCharacters reuses them by index, so
        // the number of characters must not exceed numSlots.
        for (int i = 0; i < slots.numSlots; i++)
        {
            Vector3 localPosition = listView.transform.localPosition;
            GameObject newListElement = Instantiate(itemPrefab, localPosition, Quaternion.identity) as GameObject;

            newListElement.transform.parent = listView.transform;
            newListElement.transform.localScale = Vector3.one;
            newListElement.layer = this.gameObject.layer;
        }

        listView.Reposition();
        // Kept hidden until character data arrives.
        listView.gameObject.SetActive(false);
    }

    private void RefreshContents()
    {
        // Before Start the items and listAdapter don't exist, so earlier calls do nothing.
        if (!started)
            return;

        Analytics.SendDesignEvent(Analytics.EventArea.GP, "FRIENDS", 
                    new object[]{"Friends", "FriendDetails", "View"});

        FbUserInfo friend = UIManager.Context.GetObject("Friends/Selected") as FbUserInfo;
        // Reference comparison: the same FbUserInfo object means the list already holds this
        // friend's characters and only needs recentering.
        refreshData = (friend != friendData);
        friendData = friend;

        // The render stage and boxer texture are set up on every refresh, even when the friend is
        // unchanged. OnChangePanel releases them.
        stage.GetComponent<Character3DSelection>().InitRenderStage("CameraLarge");
        GetComponentInChildren<UIBoxerTexture>().Init(stage.GetComponent<Character3DSelection>().mainCamera);

        friendsDetails.RefreshData(friend);
        if (refreshData)
        {
            listAdapter.Clear();
            GetFriendCharacters();
            // Hidden until the async reply arrives, so the previous friend's characters are not
            // shown meanwhile.
            DisableAllChildrens();
        }
        else
        {
            listView.GetComponent<UICenterOnChild>().Recenter();
        }
    }

    private void GetFriendCharacters()
    {
        ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/me/friends/gym");
        cmd.SetArg("friend_id", friendData.fbUserId);
        cmd.OnComplete += (AsyncCommand obj) => 
        {
            ParseCharacters(obj.GetJsonList());
        };
        cmd.Send();
    }

    private void OnChangePanel()
    {
        GetComponentInChildren<UIBoxerTexture>().Release();
        stage.GetComponent<Character3DSelection>().ResetRenderStage();
    }

    private void OnSelectionChanged()
    {
        GameObject go = listView.GetComponent<UICenterOnChild>().centeredObject;
        Character c = go.GetComponent<CharacterSelectionDetails>().boxer;
        stage.GetComponent<Character3DSelection>().ChangeCharacter(c);
    }

    private void ParseCharacters(List<object> data)
    {
        // A null or empty reply leaves the list hidden.
        if (data != null && data.Count > 0)
        {
            foreach (object item in data)
            {
                JsonObject chr = item as JsonObject;
                Character character = utils.ParseCharacter(chr, false);
                listAdapter.Add(character);
            }
            
            listView.gameObject.SetActive(true);            
            // Children are matched to characters by index, and each receives its character through
            // a RefreshData message.
            for (int i = 0; i < listAdapter.Count; i++)
            {
                listView.transform.GetChild(i).gameObject.SetActive(true);
                listView.transform.GetChild(i).SendMessage("RefreshData", listAdapter[i]);
            }

            // Slots left over from a friend with more characters are hidden.
            for (int i = listAdapter.Count; i < listView.transform.childCount; i++)
                listView.transform.GetChild(i).gameObject.SetActive(false);
            
            listView.Reposition();
            listView.GetComponent<UICenterOnChild>().Recenter();
        }
    }

    private void DisableAllChildrens()
    {
        listView.gameObject.SetActive(false);
    }
}
