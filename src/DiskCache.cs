/*
 * Persists downloaded binary files under Application.persistentDataPath and records each file's
 * version tag in manifest.json, which maps filename to etag. InitCache loads that manifest into
 * memory. CacheBinaryFile writes a file and records its tag, HasFile and LoadBundle consult the
 * in-memory table, and SaveChanges writes the manifest back only if a file was written since the
 * last save. NullCaching implements the same interface as a cache that stores nothing and reports
 * every file as absent.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store texture cache on disk (file system)
/// </summary>

public class CacheFileInfo
{
    public string filename;
    /// <summary>
    /// Version tag compared against the version passed to HasFile.
    /// </summary>
    public string etag;

    public override string ToString() 
    {
        return String.Format("Filename:{0} Version:{1}", this.filename, this.etag);
    }
}

// just the bare minimun
public interface IDiskCache
{
    void InitCache();
    bool HasFile(string filename, string version);
    void EnableCrypto(string secret);
    void CacheBinaryFile(string filename, byte[] data, string etag);
    byte[] LoadBundle(string filename);    
    void SaveChanges();    
    void RemoveFile(string filename);    
    IEnumerator<CacheFileInfo> GetEnumerator();    
    CacheFileInfo GetFileInfo(string filename);
}

public class NullCaching : IDiskCache
{
    public void InitCache() {}
    public bool HasFile(string filename, string version) { return false; }
    public void EnableCrypto(string secret){ }    
    public void CacheBinaryFile(string filename, byte[] data, string etag) { }
    public byte[] LoadBundle(string filename) { return null; }    
    public void SaveChanges() { }    
    public void RemoveFile(string filename) {}    
    public IEnumerator<CacheFileInfo> GetEnumerator() { return null; }    
    public CacheFileInfo GetFileInfo(string filename) {  return null;}
}

internal class DiskCache : IDiskCache
{
    /// <summary>
    /// Thrown for any failure to write a cached file or the manifest, whatever the underlying
    /// cause.
    /// </summary>
    public sealed  class DiskFull : Exception {}

    /// <summary>
    /// Keyed by filename relative to persistentDataPath; this table, not the folder contents,
    /// decides what the cache reports.
    /// </summary>
    Dictionary<string, CacheFileInfo> bundles;
    public readonly string MANIFEST = "manifest.json";

    /// <summary>
    /// Set only by a successful CacheBinaryFile and cleared by SaveChanges.
    /// </summary>
    bool dirty;

    public DiskCache() 
    {
        dirty = false;
        bundles = new Dictionary<string, CacheFileInfo>();
    }

    public void InitCache( )
    {        
        string manifestFile = GetCachePath(MANIFEST);
        Dictionary<string,object> jsonObject;
        // A missing or unreadable manifest is treated as an empty cache rather than an error.
        try {
            string json = File.ReadAllText(manifestFile);
            jsonObject = json.ObjectFromJson();
        } catch(Exception) {
            jsonObject = new Dictionary<string, object>();
        }

        foreach(KeyValuePair<string,object> kv in jsonObject)
        {
            CacheFileInfo fi = new CacheFileInfo();
            fi.filename = kv.Key;
            fi.etag = (string)kv.Value;
            // Add throws on a key already present, so InitCache expects the table to be empty, as
            // it is after construction.
            bundles.Add( kv.Key , fi );
        }            
    }

    /// <summary>
    /// return the file associated to the url or null
    /// </summary>
    public CacheFileInfo GetFileInfo(string filename)
    {
        if (!bundles.ContainsKey(filename))
        {
            return null;
        }
        return bundles[filename];
    }

    /// <summary>
    /// Check if a file and version exists on disk
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="version"></param>
    /// <returns></returns>
    public bool HasFile( string filename , string version )
    {
        if( !bundles.ContainsKey(filename) )
        {
            return false;
        }

        // A null version accepts any recorded tag; otherwise the tags must match exactly.
        if( version != null && version != bundles[filename].etag )
        {
            return false;
        }

        string dataFile = GetCachePath(filename);
        // An entry can outlive its file, so existence on disk is checked last.
        if( !File.Exists(dataFile) )
        {
            return false;
        }
        return true;
    }

    public void RemoveFile(string filename)
    {
        // Only the table entry goes; the data file stays on disk and dirty is not set, so the
        // manifest shows the removal only after a later write followed by SaveChanges.
        bundles.Remove( filename );         
    }

    /// <summary>
    /// iterate over the files present in the cache.
    /// </summary>
    /// <returns></returns>
    public IEnumerator<CacheFileInfo> GetEnumerator()
    {
        return bundles.Values.GetEnumerator();
    }

    public void SaveChanges() 
    {
        if( dirty )
        {
            Dictionary<string, string> jsonObject = new Dictionary<string,string>();
            foreach( CacheFileInfo kvp in bundles.Values )
            {
                jsonObject[kvp.filename] = kvp.etag;
            }
            // dirty is cleared in finally, so after a failed write the manifest is not retried
            // until another file is cached.
            try {
                WriteTextFile(MANIFEST, BC_Json.op.Serialize(jsonObject) );
                dirty = false;
            } catch(Exception) {
                DbgUtil.Error("unable to save manifest to disk");
                throw new DiskFull();
            } finally {
                dirty = false;
            }
        }
    }

    /// <summary>
    /// Cryptography is not yet supported on this platform
    /// </summary>
    /// <param name="secret"></param>
    public void EnableCrypto(string secret)
    {
    }

    public void CacheBinaryFile(string filename, byte[] data, string etag)
    {
        string resourcePath = GetCachePath(filename);

        // The entry is recorded before the write. On failure it is removed, including an entry
        // that existed before this call.
        if (!bundles.ContainsKey(filename))
        {
            bundles.Add(filename, new CacheFileInfo());
        }
        bundles[filename].filename = filename;
        bundles[filename].etag = etag;

        // Subfolders named in filename must exist before File.Create can create the file.
        CreateFolder(filename);       
        FileStream fs = null;
        try
        {
            fs = File.Create(resourcePath);  
            fs.Write(data, 0, data.Length);
            dirty = true;
        }
        catch( Exception e)
        {
            Debug.LogException(e);
            DbgUtil.Error("Cannot save {} to disk. Store in memory cache");                
            bundles.Remove(filename); // how can I know if the item is there?
            throw new DiskFull();                            
        }
        finally
        {
            if( fs != null)
            {
                fs.Close();
            }
        }
    }

    public byte[] LoadBundle(string filename)
    {
        // Unknown names give null; a known name whose file is gone makes File.OpenRead throw
        // FileNotFoundException.
        if( !bundles.ContainsKey(filename) ) {
            return null;
        }
        string resourcePath = GetCachePath(filename);

        byte[] buffer = LoadBinaryFileFromLocalCache( resourcePath ); 

        return buffer;
    }

    /// <summary>
    /// Create all the folders up to the filename
    /// e.g
    /// filename = "a/b/c.png"
    /// will create {root}/a/b
    /// </summary>
    /// <param name="filename"></param>
    private void CreateFolder(string filename)
    {
        string folder = Path.GetDirectoryName(filename);
        if (folder != null && folder.Length > 0)
        {
            // Same root as GetCachePath, so the folders match the paths files are written to.
            string finalPath = Application.persistentDataPath + "/" + folder;
            if (!Directory.Exists(finalPath))
            {
                Directory.CreateDirectory(finalPath);
            }
        }
    }
    /// <summary>
    /// Get the local path of a givens resource
    /// </summary>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    private string GetCachePath(string resourceName)
    {
        return Application.persistentDataPath + "/" + resourceName;
    }

    private string GetCachePath(object resourceName)
    {
        return Application.persistentDataPath + "/" + resourceName;
    }

    private void WriteTextFile(string filename, String data)
    {
        string exportPath = GetCachePath( filename );

        // create the preceeding folder
        CreateFolder(filename);
        // File.CreateText overwrites any existing manifest.
        StreamWriter stream = File.CreateText(exportPath);
        stream.Write(data);
        stream.Close();
    }

    /// <summary>
    /// Load a file from the local storage if it exists
    /// </summary>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    private byte[] LoadBinaryFileFromLocalCache(string resourceName)
    {
        FileStream inputStream = File.OpenRead(resourceName);
        // Buffer sized to the whole file length.
        byte[] buffer = new byte[inputStream.Length];
        inputStream.Read(buffer, 0, buffer.Length);
        inputStream.Close();
        return buffer;
    }

}
