/// <summary>
/// Downloads patches like PatchServer, first from the alternative server; a step that fails there
/// is tried once more against the resolved server.
/// </summary>
public class PatchFallbackServer : PatchServer
{
    private static PatchFallbackServer instance;
    public static new PatchFallbackServer Instance
    {
        get
        {
            if (instance == null)
                instance = new PatchFallbackServer();
            return instance;
        }
    }

    protected override string BaseUrl(PatchSession session)
    {
        return session.IsUrlStateEqualS3() ? ServerSettings.AlternativeServerEndPoint[0] : ServerSettings.ResolvedServerEndPoint[0];
    }

    protected override bool SwitchUrl(PatchSession session)
    {
        if (session.isAlreadyUsedFallbackUrl)
            return false;
        session.isAlreadyUsedFallbackUrl = true;
        session.SwitchUrlStateTo(session.IsUrlStateEqualS3() ? PatchSession.ServerUrlFallbackState.ServerNormal : PatchSession.ServerUrlFallbackState.ServerS3);
        return true;
    }
}
