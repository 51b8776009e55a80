/*
 * A singleton texture cache keyed by resource path. The typed character lookup and the coroutine
 * form both load through ResourceLoader on the first request for a path and return the stored
 * texture afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImagesPoolLoader : BaseSingleton<ImagesPoolLoader>
{
    private Dictionary<string, Texture2D> cacheTexture = new Dictionary<string, Texture2D>();

    public Texture2D LoadImage(AssetBundlePath.CharacterTextureType type, int id)
    {
        // The character type and id are turned into a path, so this method and
        // TryToLoadImageFromCache share one cache.
        var file_path = AssetBundlePath.GetCharacterTexturePath(type, id);

        if(!cacheTexture.ContainsKey(file_path))
        {
            cacheTexture.Add( file_path, ResourceLoader.Load<Texture2D>(file_path, true) );
        }

        return cacheTexture[file_path];
    }

    /// <summary>
    /// Gives onLoad the texture at path, loading it once and then from the cache.
    /// </summary>
    public IEnumerator TryToLoadImageFromCache(string path, Action<Texture2D> onLoad)
    {
        if(!cacheTexture.ContainsKey(path))
        {
            cacheTexture.Add( path, ResourceLoader.Load<Texture2D>(path, true) );
        }
        // The load runs synchronously before this yield; the yield only delays onLoad by one
        // frame.
        yield return null;
        onLoad(cacheTexture[path]);
    }
}
