/*
 * Caches textures by name. LoadFromBundle fills the table from a bundle's TextureHolder, and
 * LoadTexture logs an error and returns null on a miss.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureCache
{
    private Dictionary<string, Texture2D> loadedResources = null;

    public TextureCache()
    {        
        loadedResources = new Dictionary<string, Texture2D>(128);
    }

    public Dictionary<string, Texture2D> textureTable { get { return loadedResources; } }

    public Texture2D LoadTexture(string textureName)
    {
        if (loadedResources.ContainsKey(textureName))
            return loadedResources[textureName];

        DbgUtil.Error("Texture not found:" + textureName);
        return null;
    }

    public void ClearCache()
    {
        loadedResources.Clear();
    }

    public void LoadFromBundle(AssetBundle bundle)
    {
        TextureHolder holder = bundle.mainAsset as TextureHolder;
        // A name already in the table is overwritten, so the last bundle loaded wins.
        for (int i = 0; i < holder.textures.Count; ++i)
            loadedResources[holder.textures[i].name] = holder.textures[i];

    }
}
