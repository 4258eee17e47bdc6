/*
 * A click closes the popup, and OnClosing pops the black effect and then passes the feature to the
 * object named MainMenu in an OnFeatureUnlocked message.
 */
using UnityEngine;

public class FeatureUnlockedDialog : MonoBehaviour
{
    public GameFeature feature;

    void OnClick()
    {
        Close();
    }

    private void RefreshContents()
    {
        UIManager.Instance.BlackEffect.Push();
        PlayerData.Instance.Features.Synchronize(feature);
    }

    void OnClosing()
    {
        UIManager.Instance.BlackEffect.Pop();

        GameObject mainMenu = GameObject.Find("MainMenu");
        mainMenu.SendMessage("OnFeatureUnlocked", feature);
    }

    void Close()
    {
        UIManager.ClosePopup();
    }
}
