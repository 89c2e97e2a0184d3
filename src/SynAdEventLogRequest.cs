using System;
using System.Collections.Generic;

/**
 * Client Request to track event
 *
 */
public class SynAdEventLogRequest : SynAdRequestBase<SynAdEventLogResponse>
{
	// URL to access event log
	private string REQUEST_URL = SynAdConfig.ServerUrl + "events";

	// Request body key for event data
	private string REQUEST_KEY = "EventList";

	private Dictionary<string, string> _postBody;
	private Dictionary<string, string> _postHeader;


	/// <summary>
	/// Builds the request body from the records in a log file. A null or empty file gives an empty
	/// JSON array.
	/// </summary>
	public SynAdEventLogRequest(SynAdEventLogFile logFile)
	{
		// Convert each event record's json to Object , Adding Object to event data list

		List<object> request_log = new List<object>();
		if(logFile != null && logFile.ReadRecords().Length > 0)
		{
			foreach(SynAdEventsRecord rec in logFile.ReadRecords())
			{
				// Each record is turned back into an object so the list is serialized once as a
				// single array, not as an array of JSON strings.
				request_log.Add(MiniJSON.Deserialize(rec.SerializeToJson()));
			}
		}

		// Setting for Header
		_postHeader = new Dictionary<string, string>();
		_postHeader.Add("Content-Type", "application/json");

		// Setting for Body
		_postBody = new Dictionary<string, string>();
		// The whole record list goes under the single EventList key.
		_postBody.Add(REQUEST_KEY, MiniJSON.Serialize(request_log));
	}

	protected override string GenerateRequestURL() 	
	{
		return REQUEST_URL;
	}

	protected override Dictionary<string, string> PostBody()
	{
		return _postBody;
	}

	protected override Dictionary<string, string> PostHeaders()
	{
		return _postHeader;
	}
}
