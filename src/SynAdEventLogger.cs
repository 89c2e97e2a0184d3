using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Writes event records to a log file in the cache, one JSON record a line. The file to send is
/// set apart first, so records logged while it is being sent go to a new file.
/// </summary>
public class SynAdEventLogger
{
    private const string LogFolder = "SynAdCache/Events/";
    private const string CurrentLogName = "current.log";
    private const string ReadyLogName = "ready.log";

    private bool isSending;

    public static void Log (SynAdEventsRecord record)
    {
        string path = MeldaniaCache.GetFullCachePath (LogFolder + CurrentLogName);
        Directory.CreateDirectory (Path.GetDirectoryName (path));
        File.AppendAllText (path, record.SerializeToJson () + "\n");
    }

    /// <summary>
    /// The file set apart for sending, set apart now from the current log if there is none yet;
    /// null when nothing was logged.
    /// </summary>
    public SynAdEventLogFile SearchLogFile_IsReadyToSend ()
    {
        string readyPath = MeldaniaCache.GetFullCachePath (LogFolder + ReadyLogName);
        if (!File.Exists (readyPath)) {
            string currentPath = MeldaniaCache.GetFullCachePath (LogFolder + CurrentLogName);
            if (!File.Exists (currentPath))
                return null;
            File.Move (currentPath, readyPath);
        }
        return new SynAdEventLogFile (readyPath);
    }

    /// <summary>
    /// Posts the file to send; it is deleted once the server answers ok, and kept for the next Send
    /// otherwise.
    /// </summary>
    public static void Send ()
    {
        var logger = SynAdEngine.Instance.EventLogger;
        if (logger.isSending)
            return;

        var file = logger.SearchLogFile_IsReadyToSend ();
        if (file == null)
            return;

        logger.isSending = true;
        new SynAdEventLogRequest (file).MakeRequest ((SynAdEventLogResponse response) =>
        {
            logger.isSending = false;
            if (response != null && response.ok) {
                file.Delete ();
            }
        });
    }
}

public class SynAdEventLogFile
{
    public string FilePath{ get; private set; }

    public SynAdEventLogFile (string filePath)
    {
        FilePath = filePath;
    }

    public SynAdEventsRecord[] ReadRecords ()
    {
        if (!File.Exists (FilePath))
            return new SynAdEventsRecord[0];

        return File.ReadAllLines (FilePath)
            .Where (line => line.Length > 0)
            .Select (line => SynAdEventsRecord.DeserializeFromJson (line))
            .ToArray ();
    }

    public void Delete ()
    {
        File.Delete (FilePath);
    }
}

public class SynAdEventsRecord
{
    private const string TimeKey = "t";
    private const string EventsKey = "ev";

    public string[] Events{ get; private set; }

    /// <summary>
    /// Unix seconds (UTC) when the record was made.
    /// </summary>
    public long Time{ get; private set; }

    public SynAdEventsRecord (string[] events)
    {
        Events = events;
        Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
    }

    public string SerializeToJson ()
    {
        var dict = new Dictionary<string, object> ();
        dict.Add (TimeKey, Time);
        dict.Add (EventsKey, Events);
        return MiniJSON.Serialize (dict);
    }

    public static SynAdEventsRecord DeserializeFromJson (string jsonString)
    {
        var decoded = MiniJSON.Deserialize (jsonString) as Dictionary<string, object>;
        var events = SynAdHelper.TryGetDictionary (decoded, EventsKey, new List<object> ());
        var record = new SynAdEventsRecord (events.Select (e => e == null ? null : e.ToString ()).ToArray ());
        record.Time = SynAdHelper.TryGetDictionary (decoded, TimeKey, (long)0);
        return record;
    }
}
