/*
 * Shows one character in a large 3D render view with a details panel and a back button.
 * RefreshContents reads the character from the UI context, sets up the render stage, fills the
 * details and binds the boxer texture to the stage camera. OnClosing undoes that setup by
 * releasing the texture and resetting the stage.
 */
using UnityEngine;


public class CharacterView : MonoBehaviour 
{
    public GameObject details;
    public GameObject stage;
    public GameObject btnBack;

    private Character currentCharacter;

    protected virtual void Start()
    {
        btnBack.AddComponent<UIEventListener>().onClick =
            (go) =>
            {
                // Ignores clicks while this view is disabled or inactive, so a hidden view does
                // not trigger navigation.
                if (enabled && gameObject.activeSelf)
                    UIManager.Instance.Back();
            };
    }
    
    public void OnClosing()
    {
        GetComponentInChildren<UIBoxerTexture>().Release();

        stage.GetComponent<Character3DSelection>().ResetRenderStage();
    }

    public virtual void RefreshContents()
    {
        // A context value that is not a Character becomes null here and is passed on as null.
        currentCharacter = UIManager.Context.GetObject("CharacterViewData") as Character;

        // The stage is initialized before the character is changed and before the texture reads
        // mainCamera.
        stage.GetComponent<Character3DSelection>().InitRenderStage("CameraLarge", true);

        details.GetComponent<CharacterSelectionDetails>().RefreshData(currentCharacter);
        stage.GetComponent<Character3DSelection>().ChangeCharacter(currentCharacter);

        GetComponentInChildren<UIBoxerTexture>().Init(stage.GetComponent<Character3DSelection>().mainCamera);
    }

}
