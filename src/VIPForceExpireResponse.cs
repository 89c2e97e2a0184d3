
/// <summary>
/// Response type for a forced VIP expiry; its CustomParse reads no fields.
/// </summary>
public class VIPForceExpireResponse : ResponseBase {
    protected override void CustomParse() {}
}
