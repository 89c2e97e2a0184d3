/*
 * Rotates through a fixed ring of AdBuffer objects for one location. A timer, ticked by
 * UpdateAutoFetch each frame after StartAutoFetch, decides when to start the next request.
 * TryFetchNext and TryConsume both advance the shared cursor _fetchingBufferIndex_loading.
 */
using UnityEngine;
using P31RestKit;
using Io31.LayeredSimulation;

public class AdBufferPool
{
	AdBuffer[] _loadingBuffers;
	int _fetchingBufferIndex_loading = -1;
	bool _autoFetchEnabled_loading;
	float autoFecthDelay;
	int cycle;
	
	public AdBufferPool(AdLocation location, int capacity)
	{
		_loadingBuffers = new AdBuffer[capacity];
		for(int i=capacity-1;i>=0;--i)
		{
			_loadingBuffers[i] = new AdBuffer(location);
		}
	}
	internal void UpdateAutoFetch ()
	{
		if(_autoFetchEnabled_loading)
		{
			if(autoFecthDelay > 0f)
			{
				autoFecthDelay -= Time.deltaTime;
			}
			else
			{
				// If TryFetchNext leaves the delay alone, for example when every buffer is
				// mid-request, it runs again on the next frame.
				TryFetchNext();
			}
		}
	}
	
	public void StartAutoFetch()
	{
		if(_autoFetchEnabled_loading)return;
		_autoFetchEnabled_loading = true;
		autoFecthDelay = 10f;
		cycle = 0;
	}
	
	public void StopAutoFetch()
	{
		if(!_autoFetchEnabled_loading)return;
		AbortAll();
		_autoFetchEnabled_loading = false;
	}
	
	void TryFetchNext()
	{
		int count = _loadingBuffers.Length;
		while(count-->0)
		{
			// The cursor is pre-incremented from -1, so the first pick is index 0. With capacity
			// 3, the picks go 0, 1, 2, 0.
			var b = _loadingBuffers[++_fetchingBufferIndex_loading%_loadingBuffers.Length];
			if(b.IsReady)
			{
				autoFecthDelay = 5f;
				continue;
			}
			if(b.WasRequestFail)
			{
				// Delays grow with each failure seen: 300 s, then 15*(60+60) = 1800 s, then 2700
				// s. Only StartAutoFetch resets cycle.
				if(cycle == 0)autoFecthDelay = 5f*60f;
				else autoFecthDelay = 15f*(60f + cycle*60f);
				++cycle;
				continue;
			}
			if(!b.IsRequesting)
			{
				b.Request();
				autoFecthDelay = 5f;
				break;
			}
			
		}
	}
	public AdSource TryConsume(bool stopFetching)
	{
		int count = _loadingBuffers.Length;
		while(count-->0)
		{
			var b = _loadingBuffers[++_fetchingBufferIndex_loading%_loadingBuffers.Length];
			var r = b.Consume();
			if(r != null)
			{
				// This 900 s delay is overwritten by the TryFetchNext call below whenever it meets
				// a ready, failed or idle buffer.
				autoFecthDelay = 15*60f;
				if(!stopFetching) TryFetchNext();//auto fetch
				
				return r;
			}
		}
		
		if(!stopFetching) TryFetchNext();//auto fetch
		
		return null;
	}
	public void AbortAll()
	{
		for(int i=_loadingBuffers.Length-1;i>=0;--i)
		{
			_loadingBuffers[i].Abort();
		}
	}
	
	public void DrawGUI()
	{
		for(int i=_loadingBuffers.Length-1;i>=0;--i)
		{
			_loadingBuffers[i].DrawGUI();
		}
	}
}
