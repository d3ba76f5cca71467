using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads images by URL. Only files (a path or a file:// URL) are served here; no network is reached.
/// </summary>
public class ImageManager
{
    public static ImageManager Instance { get; } = new ImageManager();

    private readonly Dictionary<string, Texture2D> _cache = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Calls back on a later frame with the file's name and its texture (null when it can't be
    /// read); with keepInCache, the texture is kept for the next call with the same URL.
    /// </summary>
    public void GetTexture(string url, Action<string, Texture2D> callback, bool keepInCache)
    {
        string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
        Texture2D texture;
        if (!_cache.TryGetValue(url, out texture))
        {
            texture = new Texture2D(0, 0);
            if (!File.Exists(path) || !texture.LoadImage(File.ReadAllBytes(path)))
            {
                Debug.LogError("Image not loaded: " + url);
                texture = null;
            }
            else if (keepInCache)
                _cache[url] = texture;
        }
        CallbackInvoker.Instance.InvokeCallback(param => callback(Path.GetFileName(path), texture), null);
    }
}

public static class OptimizedTextureLoader
{
    private static readonly Dictionary<string, Texture2D> Cache = new Dictionary<string, Texture2D>();

    /// <summary>
    /// A texture of the given size from the named resource, loaded once.
    /// </summary>
    public static Texture2D GetCachedTexture(string name, int width, int height)
    {
        Texture2D texture;
        if (!Cache.TryGetValue(name, out texture))
        {
            texture = Resources.Load<Texture2D>(name);
            if (texture != null)
                texture.Reinitialize(width, height);
            Cache[name] = texture;
        }
        return texture;
    }
}
