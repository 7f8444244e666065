using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that fetch an asset by URL through the disk cache (CacheManager).
/// cache: a copy on disk is used instead of the network, and what is downloaded is kept on disk.
/// A failed download hands on null; nothing here throws.
/// </summary>
public static class Download
{
    public static IEnumerator LoadAsset(string url, Action<Texture2D> result, bool cache = true)
    {
        byte[] bytes = null;
        IEnumerator fetch = Fetch(url, cache, cache, value => bytes = value);
        while (fetch.MoveNext())
        {
            yield return fetch.Current;
        }
        result(ToTexture(bytes, url));
    }

    /// <summary>
    /// isImage: the bytes must decode as an image (PNG/JPG), otherwise null is handed on
    /// </summary>
    public static IEnumerator LoadAsset(string url, Action<byte[]> result, bool cache, bool isImage)
    {
        byte[] bytes = null;
        IEnumerator fetch = Fetch(url, cache, cache, value => bytes = value);
        while (fetch.MoveNext())
        {
            yield return fetch.Current;
        }
        if (isImage)
        {
            Texture2D check = ToTexture(bytes, url);
            if (check == null)
            {
                bytes = null;
            }
            else
            {
                UnityEngine.Object.Destroy(check);
            }
        }
        result(bytes);
    }

    /// <summary>
    /// Puts the asset in the disk cache only. cache: an asset already on disk is not downloaded again.
    /// </summary>
    public static IEnumerator LoadAssetInRom(string url, bool cache)
    {
        return Fetch(url, cache, true, null);
    }

    private static IEnumerator Fetch(string url, bool fromDisk, bool keep, Action<byte[]> done)
    {
        byte[] bytes = null;
        if (!string.IsNullOrEmpty(url))
        {
            bytes = fromDisk ? CacheManager.Load(url) : null;
            WWW www = bytes == null ? Request(url) : null;
            if (www != null)
            {
                yield return www;
                if (www.error != null)
                {
                    Debug.LogWarning("Download failed " + url + ": " + www.error);
                }
                else
                {
                    bytes = www.bytes;
                    if (keep)
                    {
                        CacheManager.Save(url, bytes);
                    }
                }
                www.Dispose();
            }
        }
        if (done != null)
        {
            done(bytes);
        }
    }

    private static WWW Request(string url)
    {
        try
        {
            return new WWW(url);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Download failed " + url + ": " + e.Message);
            return null;
        }
    }

    private static Texture2D ToTexture(byte[] bytes, string url)
    {
        if (bytes == null)
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(bytes))
        {
            Debug.LogWarning("Not an image: " + url);
            UnityEngine.Object.Destroy(texture);
            return null;
        }
        return texture;
    }
}
