using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Demo screen for requesting, tracking and force-ending ad sessions, and for testing the event
/// log.
/// </summary>
public class SynAdDemo : MonoBehaviour 
{
	private List<SynAdSession> sessions = new List<SynAdSession>();
	private Queue<SynAdSession> endedSessions = new Queue<SynAdSession>();

	void Awake() 
	{
		// Debug mode enabled for tracking SDK log
		SynAdConfig.LogEnabled = true;

		// It's advisable to call this method just once at the start of the game
		// Demographic variables are the demographic specific variables that are being used at ad serving
		// But because the utility also uses the same variable to determine test user group, use default value for the ease of use
		SynAd.Init("YOUR_APP_ID", SynAdGender.Unknown, 0, 0, string.Empty);

		// Use direct call to SynAdEngine for setting demography
		SynAdEngine.SetDemography(22, 0);   // Age and Gender should be set. 
	}
	
	
	void OnGUI() 
	{
		GUILayout.BeginHorizontal();
		if(GUILayout.Button("Test Log", GUILayout.Width(150)))
		{
			SynAdEventsRecord rec = new SynAdEventsRecord(new string[]{"event1", "event2"});
			SynAdEventLogger.Log(rec);
		}
		if(GUILayout.Button("Test Read", GUILayout.Width(150)))
		{
			// The read records are not used. This only runs the read path.
			SynAdEventLogFile file = SynAdEngine.Instance.EventLogger.SearchLogFile_IsReadyToSend();
			SynAdEventsRecord[] recs = file.ReadRecords();
			for(int i = 0; i < recs.Length; i++)
			{

			}
		}
		if(GUILayout.Button("Test Send", GUILayout.Width(150)))
		{
			SynAdEventLogger.Send();
		}

		// Show Image creative on any placement
		if(GUILayout.Button("Request Ad Img", GUILayout.Width(150)))
		{
			SynAdShowOption opt = new SynAdShowOption();
			SynAdSession session = SynAd.Show("placement_001", opt);
			sessions.Add(session);
		}

		// Show Video Creative
		if(GUILayout.Button("Request Ad Vid", GUILayout.Width(150)))
		{
			// We request Interstitial video creative Instead of Image creative
			// Also, we say that the ad is "Skippable Video"

			SynAdShowOption opt = new SynAdShowOption();
			opt.ClientTargeting.CreativeFormat = SynAdCreativeFormat.InterstitialVideo;
			opt.ClientTargeting.VideoBehaviour = SynAdVideoBehaviour.Skippable;
			// Custom tags go with the request as extra targeting data.
			opt.ClientTargeting.CustomTags.Add("SongId", "b1022cd4-00fe-4ce8-8758-6490901b9052");		

			SynAdSession session = SynAd.Show("placement_002", opt);
			sessions.Add(session);
		}
		GUILayout.EndHorizontal();

		GUILayout.Space(20);

		// loop session list
		foreach(SynAdSession session in sessions)
		{
			// Ended sessions are queued instead of removed here, because changing the list inside
			// foreach would throw.
			if(session.IsSessionEnded)
			{	
				// Add ended session to temporary queue
				// Remove expired session from current session queue
				endedSessions.Enqueue(session);
			}
			else
			{
				GUILayout.BeginHorizontal();
				
				if(session.AdCreative != null)
				{
					GUILayout.Label("[" + session.AdCreative.CreativeId + "][" + session.AdCreative.ServerTargeting.CreativeFormat + "]");
				}
				
				GUILayout.Space(20);
				GUILayout.Label("Status : ");
				
				if(session.AdCreative == null)
					GUILayout.Label("Waiting for Ad Response");
				else 
				{
					if(session.AdCreative.IsCaching)
						GUILayout.Label("Caching Ad...");
					else if(session.AdCreative.IsFailToCache)
						GUILayout.Label("Fail to Cache Ad");
					else if(session.AdCreative.IsReady && session.AdPlayer != null)
						GUILayout.Label("Displaying Ad"); 	// Ad Actually displays content at this time
					else if(session.AdCreative.IsReady)
						GUILayout.Label("Ad Ready");		// Caching is completed. ready to display content
				}
				
				GUILayout.Space(20);
				if(GUILayout.Button("ForceEnd"))
				{
					session.ForceEndSession();
				}
				
				GUILayout.EndHorizontal();
			}

			// Drawn once for each session in the list, so the button does not appear when the list
			// is empty.
			if(GUILayout.Button("Serialize Test"))
			{
				SynAdRequest request = new SynAdRequest();
				request.MakeRequest((SynAdResponse req) => 
				                    {
				}, 0);
			}
		}
		
		// Remove all session from current list
		while(endedSessions.Count > 0)
			sessions.Remove(endedSessions.Dequeue());
	}
}
