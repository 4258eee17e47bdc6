/*
 * Modal rating prompt. SetData localizes the title and a body formatted with the player's name,
 * pushes input control and activates the dialog; the labels are written on the next Update. Each
 * button closes the dialog and pops input control before invoking its callback.
 */
using System;
using UnityEngine;

public class RatingDialog : MonoBehaviour
{
    public Action onRateApp;
    public Action onDecline;
    private string mText;
    private string mTitle;
    /// <summary>
    /// Defers the label writes to Update, which runs only while the object is active.
    /// </summary>
    private bool updateContents;

	public void SetData(string title, string body)
    {
        mTitle = TextManager.GetText(title);
        mText = TextManager.GetFormattedText(body, Singleton<PlayerData>.Instance.Player.playerName);

        updateContents = true;
		OpenDialog();
    }

    void Update()
    {
        if(updateContents)
        {
            UITools.SetLabelText(transform, "txt_body", mText, false);
            UITools.SetLabelText(transform, "txt_title", mTitle, false);
            updateContents = false;
        }
    }

    private void OpenDialog()
    {
        UIManager.Instance.InputControl.Push();
        gameObject.SetActive(true);
    }

    private void OnCloseDialog()
    {
        UIManager.Instance.InputControl.Pop();
        gameObject.SetActive(false);
    }

    void OnRateApp(GameObject btn)
    {
		OnCloseDialog();
        if(onRateApp != null)
            onRateApp();
    }

    void OnDeclineRate(GameObject btn)
    {
        OnCloseDialog();
        if(onDecline != null)
            onDecline();
    }
}
