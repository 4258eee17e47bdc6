/*
 * Shows a profile picture on a UITexture, with the placeholder texture in place until
 * FacebookWrapper.Pictures can supply the image for the current URL. SetPictureForProfile builds
 * the URL, and SetImage restarts loading only when that URL changes. LoadTexture either takes a
 * texture at once or registers OnPictureLoaded. The imageURL and loading fields tie a pending
 * callback to the URL it was asked for, and CancelLoading unregisters it on disable, on destroy or
 * when the placeholder is set.
 */
using UnityEngine;

public class FbPicture : MonoBehaviour
{
    public UITexture image;
    public Texture2D placeholder;

    private string imageURL;
    private bool loading;

    private void OnDestroy()
    {
        CancelLoading();
    }

    private void OnDisable()
    {
        CancelLoading();
    }

    public void SetPlaceholder()
    {
        CancelLoading();
        image.mainTexture = this.placeholder;
    }

    public void SetPictureForProfile(string profileId)
    {
        if (string.IsNullOrEmpty(profileId) || profileId == "None")
            SetPlaceholder();
        else
            SetImage(FBUtils.GetPictureURL(profileId, false, "square", 160, 160));
    }

    private void SetImage(string url)
    {
        // An unchanged URL keeps the current texture or the pending load, so list refreshes don't
        // fetch the picture again.
        if (imageURL != url)
        {
            CancelLoading();
            imageURL = url;
            LoadTexture();
        }
    }

    private void LoadTexture()
    {
        Texture2D texture;
        // A true result means the cache handed the texture back at once and no callback will come.
        // Otherwise OnPictureLoaded is registered, and loading marks it for cancellation.
        if(FacebookWrapper.Pictures.Load(imageURL, OnPictureLoaded, out texture))
        {
            image.mainTexture = texture;
        }
        else
        {
            image.mainTexture = this.placeholder;
            loading = true;
        }
    }

    private void OnPictureLoaded(string loadedURL, Texture2D loadedTexture)
    {
        // Recover textures are async, the object maybe is inactive
        if (!gameObject.activeInHierarchy)
            return;
            
        loading = false;
        if (imageURL != null)
        {
            // A callback for any other URL is logged and its texture is not applied.
            if (imageURL == loadedURL)
            {
                image.mainTexture = loadedTexture;
            }
            else
            {
                DbgUtil.Error("IMAGE URL DIFFERENTS: {0} : {1}", imageURL, loadedURL);
            }
        }
        else
        {
            DbgUtil.Error("Trying setting image {0} on a placeholder FB picture", loadedURL);
        }
    }

    private void CancelLoading()
    {
        // Cancel is only needed while a callback is registered. Clearing imageURL afterwards lets
        // the next SetImage call load again, even for the same URL.
        if (loading)
        {
            FacebookWrapper.Pictures.Cancel(imageURL, OnPictureLoaded);
            loading = false;
        }
        imageURL = null;
    }
}
