/// <summary>
/// Server environments; BrivotraConfig parses its environmentId into one of these by name.
/// </summary>
public enum BrivotraServerId
{
    Unknown,
    TH_Sandbox_SDK_v1,
    TH_Production,
    TV_Dev,
    TV_Sandbox,
    TV_Production,
    CS_Dev,
    CS_Sandbox,
    CS_Production,
    G_Dev,
    G_Sandbox,
    G_Production
}
