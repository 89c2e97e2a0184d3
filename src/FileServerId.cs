/// <summary>
/// File servers registered in FileServers.
/// </summary>
public enum FileServerId
{
    TH_PRODUCTION,
    TH_SANDBOX,
    TH_EDITOR,
    TV_PRODUCTION,
    TV_SANDBOX,
    TV_DEV,
    TV_EDITOR,
    CS_PRODUCTION,
    CS_SANDBOX,
    CS_DEV,
    CS_EDITOR,
    G_PRODUCTION,
    G_SANDBOX,
    G_DEV,
    G_EDITOR
}
