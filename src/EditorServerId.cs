/// <summary>
/// Editor servers; the name is what gets saved, so members keep their names.
/// </summary>
public enum EditorServerId
{
    Brivotra_TH,
    Brivotra_TV,
    Brivotra_CS,
    Brivotra_G,
    LINE_Brivotra
}
