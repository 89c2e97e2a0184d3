/*
 * Describes one ad from the server and manages its asset file in the local ad cache. PreDownload
 * skips the download when a file of the expected size already exists; otherwise it downloads the
 * file and rechecks the size. IsReady is true only when no download is running and that check
 * passed. LoadFromDisk reads the cached file back as an AssetBundle.
 */
using System;
using System.IO;
using UnityEngine;
using P31RestKit;
using Io31.LayeredSimulation;

public class AdSource
{
	string adFileName;
	string adFileVersion;
	string adUrl;
	long sizeInBytes;
	
	FileManagerTransaction downloadTransaction;
	bool _cacheHasUpdatedDiskCache;

	public AdSource(
		string adId,
		string adAllocationDateTime,
		string adVersion,
		AdLocation adLocation,
		DeviceType adDeviceType,
		string adFileName,
		string adFileVersion,
		string adUrl,
		long sizeInBytes
	)
	{
		this.adId = adId;
		this.adAllocationDateTime = adAllocationDateTime;
		this.adVersion = adVersion;
		this.adLocation = adLocation;
		this.adDeviceType = adDeviceType;
		this.adFileName = adFileName;
		this.adFileVersion = adFileVersion;
		this.adUrl = adUrl;
		this.sizeInBytes = sizeInBytes;
	}
	
	public string adId { get; private set; }
	public string adAllocationDateTime { get; private set; }
	public string adVersion { get; private set; }
	public AdLocation adLocation { get; private set; }
	public DeviceType adDeviceType { get; private set; }
	
	public string FileName
	{
		get {
			// For example, adFileName "intro.png" with version "3" gives "intro_3.unity3d", so a
			// new version gets its own file.
			return Path.GetFileNameWithoutExtension(adFileName)+"_"+adFileVersion+".unity3d";
		}
	}
	public string FilePath
	{
		get {
			return Path.Combine(ClientSettings.CacheAdAssetsLocation, this.FileName);
		}
	}
	
	public bool IsReady
	{
		get {
			return !IsDownloading && _cacheHasUpdatedDiskCache;
		}
	}
	public bool IsDownloading
	{
		get {
			return downloadTransaction != null;
		}
	}
	internal bool HasUpdatedDiskCache
	{
		get {
			var filePath = FilePath;
			if(!File.Exists(filePath))return false;
			// The file counts as current only if its length equals sizeInBytes, so a missing or
			// resized file forces a fresh download.
			return FileIOHelper.GetFileSize(filePath) == this.sizeInBytes;
		}
	}
	
	public FileManagerTransaction PreDownload(Action<bool> callback)
	{
		if(HasUpdatedDiskCache)
		{
			_cacheHasUpdatedDiskCache = true;
			if(callback!=null)callback(true);
			return null;
		}
		_cacheHasUpdatedDiskCache = false;
		
		downloadTransaction = Download.GenericDownloadWithCache(this.FileName, ClientSettings.CacheAdAssetsLocation, adUrl,false, true, (f)=>{
			downloadTransaction = null;
			if(!f.HasError)
			{
				// Success alone does not set the flag; the size is checked again after the
				// download.
				_cacheHasUpdatedDiskCache = this.HasUpdatedDiskCache;
			}
			else
			{
			}
			if(callback != null)callback(!f.HasError);
			f.Dispose();
		});
		return downloadTransaction;
	}
	
	public void LoadFromDisk(Action<AssetBundle> callback)
	{
		if(callback == null)return;
		if(!IsReady)
		{
			callback(null);
			return;
		}
		
		Download.GenericDownload(ClientSettings.CreateFileUrl(FilePath), false, (f)=>{
			AssetBundle assetBundle = null;
			if(!f.HasError)
			{
				try{
					// A failure while reading the bundle is swallowed, and the callback receives
					// null.
					assetBundle = f.www_downloadFile.assetBundle;
				}catch{}
			}
			callback(assetBundle);
			f.Dispose();
		});
		
	}
	

}
