using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The disk cache of downloaded assets: one file per URL in persistentDataPath/Cache, named after the URL's MD5.
/// A file is "used" when it is written or read: its write time is set to now (Touch). Files not used since
/// the app started are unused, and DisposeUnusedItems deletes them.
/// </summary>
public static class CacheManager
{
    private static readonly DateTime appStart;
    private static MonoBehaviour disposeRunner;
    private static IEnumerator disposeRoutine;

    // an explicit static constructor runs before the first call, so appStart precedes every Touch
    static CacheManager()
    {
        appStart = DateTime.UtcNow;
    }

    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "Cache"); }
    }

    public static void DeleteAll()
    {
        CancelDisposeUnusedItems();
        try
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Cache could not be cleared: " + e.Message);
        }
    }

    public static void DisposeUnusedItems(MonoBehaviour runner)
    {
        CancelDisposeUnusedItems();
        disposeRunner = runner;
        disposeRoutine = DisposeUnusedItemsCoroutine();
        runner.StartCoroutine(disposeRoutine);
    }

    public static void CancelDisposeUnusedItems()
    {
        if (disposeRoutine != null && disposeRunner != null)
        {
            disposeRunner.StopCoroutine(disposeRoutine);
        }
        disposeRoutine = null;
        disposeRunner = null;
    }

    // one file a frame, so that a download (which cancels this) is not held up
    private static IEnumerator DisposeUnusedItemsCoroutine()
    {
        string[] files = Directory.Exists(Folder) ? Directory.GetFiles(Folder) : new string[0];
        foreach (string file in files)
        {
            try
            {
                if (File.Exists(file) && File.GetLastWriteTimeUtc(file) < appStart)
                {
                    File.Delete(file);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Cache file " + file + " not deleted: " + e.Message);
            }
            yield return null;
        }
        disposeRoutine = null;
        disposeRunner = null;
    }

    /// <summary>
    /// Marks the URL's file used; false when it is not in the cache
    /// </summary>
    public static bool Touch(string url)
    {
        string path = GetPath(url);
        try
        {
            if (!File.Exists(path))
            {
                return false;
            }
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Cache file of " + url + " unusable: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// The cached bytes of the URL, or null
    /// </summary>
    public static byte[] Load(string url)
    {
        try
        {
            return Touch(url) ? File.ReadAllBytes(GetPath(url)) : null;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Cache file of " + url + " unreadable: " + e.Message);
            return null;
        }
    }

    public static void Save(string url, byte[] bytes)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(GetPath(url), bytes);
            Touch(url);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Cache file of " + url + " not written: " + e.Message);
        }
    }

    private static string GetPath(string url)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
            StringBuilder name = new StringBuilder();
            foreach (byte b in hash)
            {
                name.Append(b.ToString("x2"));
            }
            return Path.Combine(Folder, name.ToString());
        }
    }
}
