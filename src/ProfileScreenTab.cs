/// <summary>
/// The pages of the profile screen; Trophies has no localized name and shows its enum name.
/// </summary>
public enum ProfileScreenTab
{
    Account,
    Songs,
    Trophies,
    Friends,
    Help
}
