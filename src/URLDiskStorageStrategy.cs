/*
 * Caches URL responses on disk, one file per key, under the cache path. Each store is serialized
 * in memory, written asynchronously to a temporary cache-buffer file, and renamed to the key when
 * the write ends. Fields track the file count and total bytes. When either reaches its limit, a
 * single trim runs on the thread pool and deletes queued files until both limits are met.
 * initialize removes leftover temporary files and rebuilds the totals.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class URLDiskStorageStrategy: URLStorageProvider {

	private int _maxDiskStorage;
	private int _maxNumFiles;
	private string _cachePath;
	private int _tempSequence;
	private int _diskCacheSize;
	private int _numFiles;
	private int _trimPending;
	
	public URLDiskStorageStrategy (string cachePath, int maxDiskStorage, int maxNumFiles): base()
	{
		_maxDiskStorage = maxDiskStorage;
		_maxNumFiles = maxNumFiles;
		_cachePath = cachePath;
		_tempSequence = 0;
		_numFiles = 0;
		_diskCacheSize = 0;
		_trimPending = 0;

		if (!Directory.Exists(_cachePath))
		{
			Directory.CreateDirectory(_cachePath);
		}
	}

	
	public void initialize()
	{
		_diskCacheSize = 0;
		_numFiles = 0;
		
		string[] fileNames = Directory.GetFiles(_cachePath);
		
		foreach(string fileName in fileNames)
		{
			FileInfo fileInfo = new FileInfo(fileName);
			
			// Files with the cache- prefix are temporary buffers that never reached the rename, so
			// they are deleted and not counted.
			if (Path.GetFileName(fileName).StartsWith("cache-")) {
				fileInfo.Delete();
			} else {
				_numFiles++;
				_diskCacheSize += (int)fileInfo.Length;
			}
			fileInfo = null;
		}
	}
	
	public void TrimFiles()
	{
		try
		{
			int n = 0;
			long oldSize = 0;
			string[] fileNames = Directory.GetFiles(_cachePath);
			PriorityQueue<FileInfo> oldestFilesHeap = new PriorityQueue<FileInfo>(_maxNumFiles);
			foreach(string fileName in fileNames)
			{
				FileInfo fileInfo = new FileInfo(fileName);
				oldestFilesHeap.Queue(fileInfo);
				oldSize += fileInfo.Length;
				n++;
			}
			// Deletes files in the queue's order until both size and count are within limits; with
			// a limit of 100 files and 101 on disk, one file goes.
			while (oldestFilesHeap.Count > 0 && (oldSize > _maxDiskStorage || n > _maxNumFiles))
			{
				FileInfo oldest = oldestFilesHeap.Dequeue();
				oldest.Delete();
				oldSize -= oldest.Length;
				n--;
			}
			_numFiles = n;
			_diskCacheSize = (int)oldSize;		
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
		finally
		{
			// The flag is cleared in finally, so a later PostTrim can schedule a trim even if this
			// one threw.
			Interlocked.Exchange(ref _trimPending, 0);
		}
	}
	
	private void OnDiskAsyncWrite(IAsyncResult ar)
	{
		AsyncState state = ar.AsyncState as AsyncState; 
		
		state.fs.EndWrite(ar);
		
		FileInfo fileInfo = new FileInfo(_cachePath + "/" + state.key);
		// Any older entry for the same key is removed first and its size taken off the totals, so
		// the rename does not collide.
		if (fileInfo.Exists) {
			fileInfo.Delete();
			_numFiles--;
			_diskCacheSize -= (int)fileInfo.Length;
		}
		try
		{
			_diskCacheSize += (int)state.fs.Length;
			_numFiles++;
			// The stream is closed before the move because its handle keeps the temporary file
			// open.
			state.fs.Close();
			File.Move(state.fs.Name, _cachePath + "/" + state.key);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
		
		PostTrim();
	}
		
	
	public void storeRequestForURL(string key, string URL, object requestData, int size, DateTime cacheExpire)
	{
		// Data that is not a byte array must be a string, which is stored as UTF-8; anything else
		// fails the cast.
		storeRequestForURL(key, URL, requestData is byte[] ? (byte[])requestData : System.Text.Encoding.UTF8.GetBytes((string)requestData), cacheExpire);
	}

	public void storeRequestForURL(string key, string URL, byte[] requestData, DateTime cacheExpire)
	{
		// The pre-increment gives each store its own temporary file name.
		string tempFile = String.Format("{0}/cache-buffer{1}", _cachePath, ++_tempSequence);
		
		MemoryStream ms = new MemoryStream();
		// Record layout, read back in the same order by getCachedRequest: the length-prefixed URL,
		// the expiry as an Int64 from ToBinary, the data length as an Int32, then the bytes.
		using (BinaryWriter bw = new BinaryWriter(ms))
		{
			bw.Write(URL);
			bw.Write(cacheExpire.ToBinary());
			bw.Write(requestData.Length);
			bw.Write(requestData);				
		}
		
		FileStream fs = System.IO.File.Create(tempFile);
		byte[] data = ms.ToArray();
		AsyncState asyncState = new AsyncState { fs = fs, key = key };
		fs.BeginWrite(data, 0, data.Length, OnDiskAsyncWrite, asyncState);	
	}
	
	
	private void PostTrim()
	{
		if (_numFiles >= _maxNumFiles || _diskCacheSize >= _maxDiskStorage)
		{
			// Exchange returns the old flag, so only the caller that changes it from 0 to 1 queues
			// a trim, and the others skip while one is pending.
			if (Interlocked.Exchange(ref _trimPending, 1) == 0)
			{
				ThreadPool.QueueUserWorkItem(delegate(object ignore) {
					TrimFiles();
				});
			}
		}
	}
	
	public URLCacheMemoryInfo getCachedRequest(string key, string URL)
	{
		string filename = _cachePath + "/" + key;
		
		URLCacheMemoryInfo info = null;
							
		if (File.Exists(filename))
		{
			using (FileStream fs = File.OpenRead(filename))
			{
				using (BinaryReader br = new BinaryReader(fs))
				{
					string url = br.ReadString();
					long expireBinary = br.ReadInt64();
					int dataLength = br.ReadInt32();
					
					// The file's contents are returned only if it stores the same URL, a positive
					// length and an expiry later than the current UTC time; otherwise info stays
					// null.
					if (URL == url)
					{
						if (dataLength > 0)
						{
							DateTime now = DateTime.UtcNow;
							DateTime expire = DateTime.FromBinary(expireBinary);
							
							if (now < expire)
							{
								info = new URLCacheMemoryInfo();
								info.expires = expire;
								info.lastAccessTime = now;
								info.rawData = new byte[dataLength];
								info.realURL = URL;				
								info.size = dataLength;
								br.Read((byte[])info.rawData, 0, dataLength);
								
							} else
							{
							// Expired
							}
						} else
						{
						// data bad							
						}
					} else
					{
						//Wrong URL
					}
				}							
			}
		}
		
		return info;
	}
	
	private class AsyncState 
	{ 
		public FileStream fs; 
		public string key; 
	}	

}
