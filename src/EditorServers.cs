/*
 * Keeps the selected editor server in the static Active property and persists the choice as an
 * enum name in player preferences. Init reads the saved name and passes it through ChangeServer,
 * which rebuilds the server description and saves the name again. GetServerInfo builds a fresh
 * EditorServerInfo from a hard-coded switch on every call. GetEditorServerFromGameServer maps a
 * game server to its editor server through BrivotraServers. Until Init or ChangeServer runs,
 * Active is the empty EditorServerInfo created by the static constructor.
 */
using UnityEngine;
using Meldania.Engine;

public class EditorServers : object
{
    /// <summary>
    /// Preference key under which ChangeServer stores, and GetSavedEditorServerId reads, the
    /// selected server's enum name.
    /// </summary>
    private const string ActiveEditorServerKey = "ActiveEditorServer";

    public static EditorServerInfo Active { get; private set; }

    /// <summary>
    /// Keeps Active non-null before Init, though this placeholder has no name or endpoint and its
    /// id holds the enum default.
    /// </summary>
    static EditorServers()
    {
        EditorServers.Active = new EditorServerInfo();
    }

    public static void Init()
    {
        // Restores the last saved choice; on first launch or an unreadable saved value this falls
        // back to Brivotra_TH.
        EditorServers.ChangeServer(EditorServers.GetSavedEditorServerId());
    }

    public static void ChangeServer(EditorServerId editorServerId)
    {
        EditorServerInfo serverInfo;
        // GetServerInfo returns a new object each time, so Active is replaced rather than updated,
        // and earlier references keep the old description.
        serverInfo = EditorServers.GetServerInfo(editorServerId);
        EditorServers.Active = serverInfo;
        // The enum name is saved, so renaming an EditorServerId member makes older saved choices
        // fall back to Brivotra_TH on the next Init.
        PlayerPrefSettings.WrapSetString(ActiveEditorServerKey, editorServerId.ToString());
        return;
    }

    private static EditorServerId GetSavedEditorServerId()
    {
        string savedServerId;
        EditorServerId editorServerId;
        // The stored default is the Brivotra_TH name, so a missing key yields Brivotra_TH, while
        // the parse default covers a saved string that no longer names a member.
        savedServerId = PlayerPrefSettings.WrapGetString(ActiveEditorServerKey, EditorServerId.Brivotra_TH.ToString());
        editorServerId = EnumParser.Parse<EditorServerId>(savedServerId, EditorServerId.Brivotra_TH);
        return editorServerId;
    }

    public static EditorServerInfo GetServerInfo(EditorServerId editorServerId)
    {
        EditorServerInfo editorServerInfo;
        editorServerInfo = new EditorServerInfo();
        // An id not listed here goes through the default branch and yields an object with only id
        // set and an empty publishableServers list.
        switch (editorServerId)
        {
            case EditorServerId.Brivotra_TH:
            {
                editorServerInfo.name = "Brivotra TH";
                editorServerInfo.endPoint = "http://ed.api.example";
                // Only Brivotra_TH uses the legacy schema and script layout; every other server
                // leaves both flags false.
                editorServerInfo.isLegacyEditorDatabaseSchema = true;
                editorServerInfo.isLegacyScriptFolderAndExtension = true;
                editorServerInfo.fileServerId = FileServerId.TH_EDITOR;
                editorServerInfo.publishableServers.Add(BrivotraServerId.TH_Sandbox_SDK_v1);
                editorServerInfo.publishableServers.Add(BrivotraServerId.TH_Production);
                break;
            }
            case EditorServerId.Brivotra_TV:
            {
                editorServerInfo.name = "Brivotra TV";
                editorServerInfo.endPoint = "http://tv-editor.levels.example";
                editorServerInfo.fileServerId = FileServerId.TV_EDITOR;
                editorServerInfo.publishableServers.Add(BrivotraServerId.TV_Dev);
                editorServerInfo.publishableServers.Add(BrivotraServerId.TV_Sandbox);
                editorServerInfo.publishableServers.Add(BrivotraServerId.TV_Production);
                break;
            }
            case EditorServerId.Brivotra_CS:
            {
                editorServerInfo.name = "Brivotra CS";
                editorServerInfo.endPoint = "http://cs-editor.levels.example";
                editorServerInfo.fileServerId = FileServerId.CS_EDITOR;
                editorServerInfo.publishableServers.Add(BrivotraServerId.CS_Dev);
                editorServerInfo.publishableServers.Add(BrivotraServerId.CS_Sandbox);
                editorServerInfo.publishableServers.Add(BrivotraServerId.CS_Production);
                break;
            }
            case EditorServerId.Brivotra_G:
            {
                editorServerInfo.name = "G Brivotra";
                editorServerInfo.endPoint = "http://g-editor.levels.example";
                editorServerInfo.fileServerId = FileServerId.G_EDITOR;
                editorServerInfo.publishableServers.Add(BrivotraServerId.G_Dev);
                editorServerInfo.publishableServers.Add(BrivotraServerId.G_Sandbox);
                editorServerInfo.publishableServers.Add(BrivotraServerId.G_Production);
                break;
            }
            case EditorServerId.LINE_Brivotra:
            {
                editorServerInfo.name = "LINE Brivotra";
                // LINE_Brivotra has no endpoint, no publishable servers and fileServerId left at
                // its default, so callers must handle a null endPoint.
                editorServerInfo.endPoint = null;
                break;
            }
            default:
            {
                break;
            }
        }
        // Set after the switch so every branch, including default, reports the requested id.
        editorServerInfo.id = editorServerId;
        return editorServerInfo;
    }

    public static EditorServerInfo GetEditorServerFromGameServer(BrivotraServerId brivotraServerId)
    {
        BrivotraServerInfo gameServerInfo;
        EditorServerInfo editorServerInfo;
        // Two-step lookup: the game server's editorServerId chooses which editor description is
        // built, so the result is a new object and never Active itself.
        gameServerInfo = BrivotraServers.GetServerInfo(brivotraServerId);
        editorServerInfo = EditorServers.GetServerInfo(gameServerInfo.editorServerId);
        return editorServerInfo;
    }
}
