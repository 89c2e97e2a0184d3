/// <summary>
/// The VIP features that can be switched on and off one by one; the value is VIPManager's index.
/// </summary>
public enum VipFeatureCategory
{
    AdFree = 0,
    VideoQuality = 1,
    FreePlay = 2,
    Discount = 3,
}
