/*
 * Picks which bar under UIRoot/TopBar this screen shows: the character StatusBar, the GymBar, or
 * neither, in which case the whole top bar is hidden. It runs on Start and on every later enable.
 * Switching to a bar that was hidden, or a forced call, sends that bar RefreshContents so it can
 * redraw what it missed.
 */
using UnityEngine;

public class StatusBarChooser : MonoBehaviour
{
    public enum StatusType
    {
        Character,
        Gym,
        None
    }

    GameObject characterBar;
    GameObject gymBar;
    GameObject statusBar;

    public StatusType statusType;

    void OnEnable()
    {
        // OnEnable can run before Start has found the bars, so those early calls are skipped.
        if (characterBar != null && gymBar != null)
        {
            SelectCurrentBar(false);
        }
    }

    void Start()
    {
        statusBar = GameObject.Find("UIRoot/TopBar");
        characterBar = statusBar.transform.FindChild("StatusBar").gameObject;
        gymBar = statusBar.transform.FindChild("GymBar").gameObject;

        SelectCurrentBar(false);
    }

    public void SelectCurrentBar(bool forceRefresh = true)
    {
        if(statusType == StatusType.Character)
        {
            if(!statusBar.activeSelf)
            {
                statusBar.SetActive(true);
            }
            if (!characterBar.activeSelf || forceRefresh)
            {
                characterBar.SetActive(true);
                // DontRequireReceiver keeps the message harmless if the bar has no RefreshContents
                // handler.
                characterBar.SendMessage ("RefreshContents", SendMessageOptions.DontRequireReceiver);
            }
            gymBar.SetActive(false);
        }
        else if(statusType == StatusType.Gym)
        {
            if(!statusBar.activeSelf)
            {
                statusBar.SetActive(true);
            }
            if (!gymBar.activeSelf || forceRefresh)
            {            
                gymBar.SetActive(true);
                gymBar.SendMessage ("RefreshContents", SendMessageOptions.DontRequireReceiver);
            }
            characterBar.gameObject.SetActive(false);
        }
        else
        {
            // The child bars keep their state; only the parent is hidden.
            statusBar.SetActive(false);
        }
    }
}
