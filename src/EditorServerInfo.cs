/*
 * Describes one editor server: its endpoint, its legacy flags and the game servers it may publish
 * to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Meldania.Engine;

[Serializable]
public class EditorServerInfo
{
    public EditorServerId id;
    public string name;
    public string endPoint;
    public bool isLegacyEditorDatabaseSchema;
    public bool isLegacyScriptFolderAndExtension;
    [HideInInspector]
    public List<BrivotraServerId> publishableServers;
    public FileServerId fileServerId;

    /// <summary>
    /// Looked up on every read; yields null when fileServerId has no registered entry.
    /// </summary>
    public FileServerInfo FileServer
    {
        get { return FileServers.GetFileServerInfo(fileServerId); }
    }

    public EditorServerInfo()
    {
        publishableServers = new List<BrivotraServerId>();
    }
}
