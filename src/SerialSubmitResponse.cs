/// <summary>
/// Reply to a serial code: the message to show on success or on rejection; the reward's "type"
/// and "value" stay in json.
/// </summary>
public class SerialSubmitResponse : ResponseBase
{
    public string serialSuccessMessage;
    public string serialErrorMessage;

    protected override void CustomParse()
    {
        serialSuccessMessage = ParseStringResult("serialSuccessMessage");
        serialErrorMessage = ParseStringResult("serialErrorMessage");
    }
}
