/*
 * Drives patch sessions for manual testing: each public method makes one call on the PatchServer
 * or PatchFallbackServer singleton with fixed, empty or null arguments, covering session start,
 * data initialization, retry and removal under the space names "meldania-testing" and
 * "meldania-testing.test". The three callback fields are passed into those calls; finishCallback
 * and failCallback do nothing, while initCallback logs what it receives.
 */
using UnityEngine;
using System;

public class PatchSample2 : MonoBehaviour {

	// Use this for deciding whether success or failure on patching
	private Action<IOJob> finishCallback = (IOJob j) => {
	};

	private Action<IOJob> failCallback = (IOJob j) => {
	};

	// Use this for loading patched data to assetbundle if it's prepared step
	private Action<IOJobBatch> initCallback = (IOJobBatch jobBatch) => {
		// Logs each job in the batch, reading its Asset as a WWW to print the url.
		foreach(IOJob job in jobBatch)
		{
			Debug.Log("Data list in local : " + (job.Asset as WWW).url);
		}
	};

	public void StartAllNull()
	{
		PatchServer.Instance.StartSession(null, null, null, string.Empty, string.Empty);
	}

	public void StartOnlySpaceName()
	{
		PatchServer.Instance.StartSession("meldania-testing", null, null, string.Empty, string.Empty);
	}

	public void StartWithCallback()
	{
		PatchServer.Instance.StartSession("meldania-testing", finishCallback, failCallback, string.Empty, string.Empty);
	}

	/// <summary>
	/// The caller's filter goes in the fourth argument with "all" in the fifth, the same fifth
	/// argument StartWithPlatform passes without a filter.
	/// </summary>
	public void StartWithFilter(string filter)
	{
		PatchServer.Instance.StartSession("meldania-testing", finishCallback, failCallback, filter, "all");
	}

	public void StartWithPlatform()
	{
		PatchServer.Instance.StartSession("meldania-testing", finishCallback, failCallback, string.Empty, "all");
	}

	public void StartWithFallback()
	{
		PatchFallbackServer.Instance.StartSession("meldania-testing.test", finishCallback, failCallback, string.Empty, string.Empty);
	}

	public void ResetAll()
	{
		// Each session is removed only after GetSession returns it non-null; the fallback session
		// is handled first, then the normal one.
		var session = PatchFallbackServer.Instance.GetSession("meldania-testing.test");
		if(session != null)
			PatchFallbackServer.Instance.RemoveSession("meldania-testing.test");
		
		var session1 = PatchServer.Instance.GetSession("meldania-testing");
		if(session1 != null)
			PatchServer.Instance.RemoveSession("meldania-testing");
	}
	public void InitializingDataNullBoth()
	{
		PatchServer.Instance.InitializingData(null, null);
	}

	public void InitializingDataNullCallback()
	{

		PatchServer.Instance.InitializingData("meldania-testing", null);
	}
	public void InitializingData()
	{
		PatchServer.Instance.InitializingData("meldania-testing", initCallback);
	}

	public void RetrySessionWithNull()
	{
		PatchServer.Instance.RetrySession(null, null, null);
	}
	public void RetrySessionWithoutCallback()
	{

		PatchServer.Instance.RetrySession("meldania-testing", null, null);
	}
	public void RetrySessionWithCallback()
	{
		PatchServer.Instance.RetrySession("meldania-testing", finishCallback, failCallback);
	}
}
