/// <summary>
/// Response to an event-log request; ParseResult ignores the result string.
/// </summary>
public class SynAdEventLogResponse : SynAdResponseBase<SynAdEventLogRequest>
{	
	public SynAdEventLogResponse() {}

	public override void ParseResult(string result)
	{

	}
}
