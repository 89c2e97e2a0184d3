/// <summary>
/// The walkthroughs; a scene's tutorial of a type is the component named after it plus "Tutorial".
/// </summary>
public enum TutorialType
{
    MainMenu,
    SongSelect,
    PreGameDialog,
    BasicGamePlay
}
