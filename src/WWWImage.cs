/*
 * Shows a remote image on a UITexture by registering OnCompletion with the shared WWWImageCache
 * and falling back to a placeholder. Each URL request is matched by one release: when SetImage
 * switches URLs, on Reset, or in OnDestroy.
 */
using UnityEngine;

public class WWWImage : MonoBehaviour
{
    public UITexture image;
    public Texture2D placeholder;
    private string imageURL;

    void OnDestroy ()
    {
        if (imageURL != null)
        {
            Singleton<WWWImageCache>.Instance.ReleaseImage (imageURL, OnCompletion);
        }
    }

    public void SetPlaceholder ()
    {
        image.mainTexture = placeholder;
    }

    public void SetImage (string url, Texture2D replacePlaceholder = null)
    {
        // Repeating the current URL does nothing, so no extra request is added.
        if (imageURL != url)
        {
            Reset ();
            imageURL = url;
            // A false result shows replacePlaceholder if given, otherwise the default placeholder.
            if (!Singleton<WWWImageCache>.Instance.RequestImage (url, false, OnCompletion))
            {
                if (replacePlaceholder != null)
                {
                    image.mainTexture = replacePlaceholder;
                } else
                {
                    image.mainTexture = placeholder;
                }
            }
        }
    }

    public void Reset ()
    {
        // Setting URL to null so OnDestroy doesn't doubly release the image.
        if (imageURL != null)
        {
            Singleton<WWWImageCache>.Instance.ReleaseImage (imageURL, OnCompletion);
            imageURL = null;
        }
    }

    void OnCompletion (Texture2D texture)
    {
        image.mainTexture = texture;
    }
}
