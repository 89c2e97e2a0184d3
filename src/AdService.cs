/*
 * Builds GET URLs against the first resolved server endpoint and queues them on DatabaseHubWorker.
 * Request asks for an ad for a location and device type, and Report sends back the identity of an
 * ad that was consumed. Each call tags the query with a fresh GUID token, which is also stored on
 * the response along with the script path. Callbacks run after parsing, and the transaction is
 * disposed right after the callback returns.
 */
using UnityEngine;
using P31RestKit;

public static class AdService
{
	public static DatabaseHubTransaction Request(AdLocation location, DeviceType deviceType, System.Action<AdSuggestResponse> callback)
	{
		string requestToken = System.Guid.NewGuid().ToString();;
		string script = "v1.3/core/adrq.obj";
		var url = ServerSettings.ResolvedServerEndPoint[0]+"/"+script;
		
		// Enum values are appended by their ToString names, the same names AdSuggestResponse
		// parses back.
		url += "?"
		+"aid="+AccountPortal.CurrentAccountID+"&"
		+"did="+ApplicationHelper.DeviceUniqueID+"&"
		+"fid="+AccountPortal.CurrentAccountConnectedFacebookID+"&"
		+"loc="+location+"&"
		+"dty="+deviceType+"&"
		+"abk=brivotra-production-ad&"
		+"token="+requestToken;
		
		// The returned transaction lets the caller abort; AdBuffer keeps it as askTransaction.
		var adRequestTransaction = new DatabaseHubTransaction(url);
		
		var response = new AdSuggestResponse();
		response.transaction = adRequestTransaction;
		response.requestToken = requestToken;
		response.script = script;
		
		adRequestTransaction.callback = (t)=>{
			adRequestTransaction = null;
			response.ParseTransaction(t);
			if(response.ok)
			{
			}
			if(callback !=null) callback(response);
			t.Dispose();
		};
		DatabaseHubWorker.Enqueue(adRequestTransaction);
		return adRequestTransaction;
	}
	
	public static DatabaseHubTransaction Report(AdSource adSource, string dateTime, System.Action<AdReportResponse> callback)
	{
		string requestToken = System.Guid.NewGuid().ToString();;
		string script = "v1.3/core/adrp.obj";
		var url = ServerSettings.ResolvedServerEndPoint[0]+"/"+script;
		
		url += "?"
		+"aid="+AccountPortal.CurrentAccountID+"&"
		+"did="+ApplicationHelper.DeviceUniqueID+"&"
		+"fid="+AccountPortal.CurrentAccountConnectedFacebookID+"&"
		+"adid="+adSource.adId+"&"
		+"adal="+adSource.adAllocationDateTime+"&"
		+"advs="+adSource.adVersion+"&"
		+"loc="+adSource.adLocation+"&"
		+"dty="+adSource.adDeviceType+"&"
		+"token="+requestToken;
		
		var adReportTransaction = new DatabaseHubTransaction(url);
		
		var response = new AdReportResponse();
		response.transaction = adReportTransaction;
		response.requestToken = requestToken;
		response.script = script;
		
		adReportTransaction.callback = (t)=>{
			adReportTransaction = null;
			response.ParseTransaction(t);
			if(callback !=null) callback(response);
			t.Dispose();
		};
		DatabaseHubWorker.Enqueue(adReportTransaction);
		return adReportTransaction;
	}
}
