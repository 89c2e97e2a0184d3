/*
 * Holds at most one ad for a single location. Request first asks AdService for ad details, then
 * pre-downloads the ad's file through AdSource.PreDownload. A failed step calls Retry, which
 * aborts and requests again until the quota runs out, then sets WasRequestFail. Consume hands over
 * the ready ad once and, if its cached file matches the expected size, reports it to the server.
 */
using UnityEngine;
using P31RestKit;

public class AdBuffer
{
	public AdBuffer(AdLocation location)
	{
		this.location = location;
	}
	
	public DatabaseHubTransaction askTransaction
	{
		get; private set;
	}
	public FileManagerTransaction downloadTransaction
	{
		get; private set;
	}
	
	public bool IsRequesting
	{
		get {
			return _isRequesting;
		}
	}
	public bool IsReady
	{
		get {
			return _next != null && _next.IsReady;
		}
	}
	public bool WasRequestFail
	{
		get; internal set;
	}
	
	AdLocation location;
	bool _isRequesting;
	AdSource _next;
	int retryQuota = 1;
	
	public void Request()
	{
		Request(false);
	}
	void Request(bool isRetry)
	{
		if(_isRequesting || this.IsReady)return;
		
		_isRequesting = true;
		if(!isRetry)
		{
			WasRequestFail = false;
			// A fresh request allows two retries, so there are three attempts in all before
			// WasRequestFail is set.
			retryQuota = 2;
		}
		
		askTransaction = AdService.Request(location, ApplicationHelper.DeviceType, (r)=>{
			askTransaction = null;
			// Abort clears _isRequesting, so a reply that arrives after an abort is dropped here.
			if(!_isRequesting)return;
			
			if(r.ok)
			{
				_next = r.adSource;
				downloadTransaction = r.adSource.PreDownload((success)=>{
					downloadTransaction = null;
					
					if(!_isRequesting)return;
					_isRequesting = false;
					
					if(!success)
					{
						Retry();
					}
					else
					{
					}
					
				});
			}
			else
			{
				_isRequesting = false;
				Retry();
			}
		});
	}
	void Retry()
	{
		// Abort resets _isRequesting and drops the half-loaded source, so the guard in Request
		// lets the retry through.
		Abort();
		if(retryQuota > 0)
		{
			--retryQuota;
			Request(true);
		}
		else
		{
			WasRequestFail = true;
		}
	}
	public void Abort()
	{
		_next = null;
		_isRequesting = false;
		if(askTransaction != null)
		{
			askTransaction.Abort();
			askTransaction = null;
		}
		if(downloadTransaction != null)
		{
			downloadTransaction.Abort();
			downloadTransaction = null;
		}
	}
	
	public AdSource Consume()
	{
		if(IsReady)
		{
			var adSource = _next;
			_next = null;
			if(adSource.HasUpdatedDiskCache)
			{
				AdService.Report(adSource, DateTimeLib.BrivotraDateTimeString, (r)=>{
					if(r.ok)
					{
					}else{
					}
				});
			}
			return adSource;
		}else{
			return null;
		}
	}
	
	public void DrawGUI()
	{
		if(askTransaction != null)
		{
			GUILayout.Label("Retrieving ["+location+" Ad] Info");
		}
		else if(downloadTransaction != null)
		{
			GUILayout.Label("Downloading ["+location+" Ad] : "+downloadTransaction.www_downloadFile.progress.ToString("0%"));
		}
	}
}
