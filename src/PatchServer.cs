/*
 * Keeps one PatchSession per space name and drives it through a chain of asynchronous UnityIO
 * loads. The hash script gives the server's patch version, and a version equal to the installed
 * one ends the session as already up to date. Otherwise the files script gives the file list,
 * every listed file is downloaded into the cache under patch/<space>/, and a manifest.json of
 * their cache paths is written. Each step starts the next one from its load callback, so all
 * progress and results live on the session, and the session's finish or fail callback is called
 * once at the end of a run. A failed step stays recorded so RetrySession can resume it, and
 * InitializingData later loads the files that the manifest names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Downloads the patch of a space from the resolved server into the cache: the hash file, the
/// file list it names, the files, then the manifest. One session per space name.
/// </summary>
public class PatchServer
{
    /// <summary>
    /// ScriptUrl joins both scripts to BaseUrl and adds the space name as a query argument.
    /// </summary>
    private const string HASH_SCRIPT = "v1.3/patch/hash.obj";
    private const string FILES_SCRIPT = "v1.3/patch/files.obj";

    /// <summary>
    /// Created lazily by Instance, without locking.
    /// </summary>
    private static PatchServer instance;
    public static PatchServer Instance
    {
        get
        {
            if (instance == null)
                instance = new PatchServer();
            return instance;
        }
    }

    /// <summary>
    /// Keyed by space name. StartSession adds entries and RemoveSession drops them; a later
    /// StartSession for a removed name builds a new session.
    /// </summary>
    private readonly Dictionary<string, PatchSession> sessions = new Dictionary<string, PatchSession>();

    /// <summary>
    /// Null callbacks keep the session's. A session still running only takes the new callbacks.
    /// </summary>
    public PatchSession StartSession(string spaceName, Action<IOJob> finish, Action<IOJob> fail, string filter, string platform)
    {
        // A null or empty name starts nothing and returns null, so callers must check the result.
        if (string.IsNullOrEmpty(spaceName))
            return null;

        PatchSession session = GetSession(spaceName);
        if (session == null)
        {
            session = new PatchSession(spaceName);
            sessions[spaceName] = session;
        }
        if (finish != null)
            session.CallbackFinish = finish;
        if (fail != null)
            session.CallbackFail = fail;
        // Running means no result yet and a state other than Idle. A finished or failed session
        // falls through and starts over.
        if (IsRunning(session))
            return session;

        session.Reset();
        session.errorMessage = null;
        session.serverFilter = filter;
        session.platform = platform;
        session.isAlreadyUsedFallbackUrl = false;
        // Every start goes back to the hash check, whatever serverHashData an earlier run left on
        // the session.
        CheckHash(session);
        return session;
    }

    public PatchSession GetSession(string spaceName)
    {
        PatchSession session;
        if (string.IsNullOrEmpty(spaceName) || !sessions.TryGetValue(spaceName, out session))
            return null;
        return session;
    }

    /// <summary>
    /// A session removed while running is aborted, so its fail callback gets null.
    /// </summary>
    public void RemoveSession(string spaceName)
    {
        PatchSession session = GetSession(spaceName);
        if (session == null)
            return;
        sessions.Remove(spaceName);
        // An idle or finished session is only dropped from the dictionary; none of its callbacks
        // are called.
        if (IsRunning(session))
        {
            AbortJobs(session);
            session.Abort();
        }
    }

    /// <summary>
    /// Runs the failed step of the session again; does nothing when no step failed.
    /// </summary>
    public void RetrySession(string spaceName, Action<IOJob> finish, Action<IOJob> fail)
    {
        PatchSession session = GetSession(spaceName);
        // Only a Failed result can be retried; a running, successful or up-to-date session is left
        // untouched.
        if (session == null || session.Result != PatchDownloadResult.Failed)
            return;
        if (finish != null)
            session.CallbackFinish = finish;
        if (fail != null)
            session.CallbackFail = fail;
        session.errorMessage = null;
        // RunStep chooses the step from the state and from whether serverHashData survived. A
        // failed file list clears that data, so retrying it goes back to the hash check.
        RunStep(session);
    }

    /// <summary>
    /// Loads every file of the space's manifest from the cache and hands the batch to the
    /// callback (or the session's when null) once all are loaded.
    /// </summary>
    public void InitializingData(string spaceName, Action<IOJobBatch> callback)
    {
        if (string.IsNullOrEmpty(spaceName))
            return;

        PatchSession session = GetSession(spaceName);
        // A given callback is stored on the session for later calls. When there is no session, the
        // given callback is used for this call only and is not kept.
        if (session != null && callback != null)
            session.CallbackInitialize = callback;
        Action<IOJobBatch> handler = session != null ? session.CallbackInitialize : callback;

        IOJobBatch batch = new IOJobBatch();
        List<string> paths = ReadManifest(spaceName);
        // A missing or empty manifest calls the handler at once with an empty batch, because no
        // load callback would ever fire.
        if (paths.Count == 0)
        {
            if (handler != null)
                handler(batch);
            return;
        }
        foreach (string path in paths)
        {
            IOInstruction instruction = new IOInstruction();
            instruction.relativeCachePath = path;
            // The handler receives the whole batch, successes and failures alike; no load failure
            // is checked here.
            instruction.callback = (IOJob job) =>
            {
                if (handler != null && IsBatchDone(batch))
                    handler(batch);
            };
            batch.Add(UnityIO.Load(instruction));
        }
    }

    /// <summary>
    /// Always the first resolved endpoint here. A subclass may override it per session, and
    /// SwitchUrl is what lets a failed step rerun against another URL.
    /// </summary>
    protected virtual string BaseUrl(PatchSession session)
    {
        return ServerSettings.ResolvedServerEndPoint[0];
    }

    /// <summary>
    /// True when the failed step should run again against another URL.
    /// </summary>
    protected virtual bool SwitchUrl(PatchSession session)
    {
        // Returning true reruns the failed step at once through RunStep, with no result set and no
        // fail callback. An override must return false at some point, or a step that keeps failing
        // reruns forever.
        return false;
    }

    private static bool IsRunning(PatchSession session)
    {
        return session.Result == PatchDownloadResult.None && session.State != PatchDownloadState.Idle;
    }

    private string ScriptUrl(PatchSession session, string script)
    {
        // Only the space name is escaped here, so a space named "My Space" gives
        // "?space=My%20Space". FileUrl inserts the space name and file path unescaped.
        return BaseUrl(session) + "/" + script + "?space=" + Uri.EscapeDataString(session.spaceName);
    }

    private string FileUrl(PatchSession session, string path)
    {
        // The respondPatchVersion from the hash step picks the folder, so every file in one run
        // comes from the same version.
        return BaseUrl(session) + "/files/patch/" + session.spaceName + "/" + session.respondPatchVersion + "/" + path;
    }

    // Jobs of a batch end on later frames, one at a time: the last one to end sees all done.
    private static bool IsBatchDone(IOJobBatch batch)
    {
        foreach (IOJob job in batch)
        {
            if (!job.IsDone)
                return false;
        }
        return true;
    }

    private static string CachePath(string spaceName, string path)
    {
        return "patch/" + spaceName + "/" + path;
    }

    private void RunStep(PatchSession session)
    {
        // The result is cleared first so that IsRunning sees the session as running again while
        // the step works.
        session.Result = PatchDownloadResult.None;
        // Only a failure while downloading resumes at the download step, reusing the file list
        // already held. Any other state restarts at the hash check or at the file list.
        switch (session.State)
        {
            case PatchDownloadState.DownloadPatchFiles:
                DownloadFiles(session);
                break;
            default:
                if (session.serverHashData == null)
                    CheckHash(session);
                else
                    CheckFileList(session);
                break;
        }
    }

    private void Fail(PatchSession session, IOJob job, string message)
    {
        // A switched URL reruns the same step silently: the result stays None and no fail callback
        // fires.
        if (SwitchUrl(session))
        {
            RunStep(session);
            return;
        }
        session.Result = PatchDownloadResult.Failed;
        session.errorMessage = message;
        // CallbackFail is called without a null check. A session must therefore have received one
        // from StartSession or RetrySession before any step can fail.
        session.CallbackFail(job);
    }

    private void CheckHash(PatchSession session)
    {
        session.State = PatchDownloadState.CheckPatchFromServer;
        // currentPatchVersion records the version installed before this run, and the server's
        // version is compared against it below.
        session.currentPatchVersion = session.patchVersion;

        IOInstruction instruction = new IOInstruction();
        instruction.absoluteUri = ScriptUrl(session, HASH_SCRIPT);
        instruction.callback = (IOJob job) =>
        {
            // A failed load and a body that PatchJSON.Parse turns into null end in the same
            // failure. When the job carries no error of its own, JobError supplies "no patch
            // data".
            PatchJSON.HashData hashData = job.IsDoneSuccess ? PatchJSON.Parse<PatchJSON.HashData>((job.Asset as WWW).text, null) : null;
            if (hashData == null)
            {
                Fail(session, job, "Cannot check the patch of " + session.spaceName + ": " + JobError(job));
                return;
            }
            session.serverHashData = hashData;
            session.respondPatchVersion = hashData.patchVersion;
            // Equal versions skip the file list and the downloads entirely, so the manifest and
            // patchVersion stay as they were.
            if (session.respondPatchVersion == session.currentPatchVersion)
            {
                session.State = PatchDownloadState.Complete;
                session.Result = PatchDownloadResult.AlreadyUpToDate;
                session.CallbackFinish(job);
                return;
            }
            CheckFileList(session);
        };
        session.checkHashJob = UnityIO.Load(instruction);
    }

    private void CheckFileList(PatchSession session)
    {
        session.State = PatchDownloadState.CheckPatchFromServer;
        // FileSize restarts at zero because AddFileSize adds each listed file's size to it below.
        session.FileSize = 0;

        IOInstruction instruction = new IOInstruction();
        // The hash from the hash step goes into the query unescaped. Filter and platform are
        // escaped, and each is sent empty when null.
        instruction.absoluteUri = ScriptUrl(session, FILES_SCRIPT) + "&hash=" + session.serverHashData.hash + "&filter=" + Uri.EscapeDataString(session.serverFilter ?? "") + "&platform=" + Uri.EscapeDataString(session.platform ?? "");
        instruction.callback = (IOJob job) =>
        {
            List<PatchFileInfo> files = job.IsDoneSuccess ? PatchJSON.Parse<List<PatchFileInfo>>((job.Asset as WWW).text, "files") : null;
            if (files == null)
            {
                // Clearing the hash data makes a retry restart at the hash check instead of asking
                // again for the list with the same hash.
                session.serverHashData = null;
                Fail(session, job, "Cannot get the file list of " + session.spaceName + ": " + JobError(job));
                return;
            }
            // The list is filled in place, so holders of it see the new files.
            if (session.patchFiles == null)
                session.patchFiles = new List<PatchFileInfo>();
            session.patchFiles.Clear();
            foreach (PatchFileInfo file in files)
            {
                session.patchFiles.Add(file);
                session.AddFileSize(file.size);
            }
            DownloadFiles(session);
        };
        session.checkPatchFileListJob = UnityIO.Load(instruction);
    }

    private void DownloadFiles(PatchSession session)
    {
        session.State = PatchDownloadState.DownloadPatchFiles;
        IOJobBatch batch = new IOJobBatch();
        session.downloadJobBatch = batch;
        // An empty list writes an empty manifest at once and passes a null job to the finish
        // callback, because no download callback would fire.
        if (session.patchFiles.Count == 0)
        {
            WriteManifest(session, null);
            return;
        }
        foreach (PatchFileInfo file in session.patchFiles)
        {
            IOInstruction instruction = new IOInstruction();
            instruction.absoluteUri = FileUrl(session, file.path);
            instruction.relativeCachePath = CachePath(session.spaceName, file.path);
            instruction.expectedCacheSize = file.size;
            instruction.callback = (IOJob job) =>
            {
                if (!IsBatchDone(batch))
                    return;
                // The step fails on the first failed file, after every file has ended.
                int index = 0;
                // The index walks the batch in step with patchFiles, which holds because jobs were
                // added in list order. For example, a failure in the third job names
                // patchFiles[2].
                foreach (IOJob fileJob in batch)
                {
                    if (fileJob.IsDoneFailure)
                    {
                        Fail(session, fileJob, "Cannot download " + session.patchFiles[index].path + " of " + session.spaceName + ": " + JobError(fileJob));
                        return;
                    }
                    index++;
                }
                // The job passed on is the one that ended last, which is not necessarily the last
                // file in the list.
                WriteManifest(session, job);
            };
            batch.Add(UnityIO.Load(instruction));
        }
    }

    private void WriteManifest(PatchSession session, IOJob lastJob)
    {
        session.State = PatchDownloadState.WriteManifest;
        List<string> paths = new List<string>();
        foreach (PatchFileInfo file in session.patchFiles)
            paths.Add(CachePath(session.spaceName, file.path));
        // Creates patch/<space>/ so the manifest can be written even when no file was downloaded.
        Directory.CreateDirectory(MeldaniaCache.GetFullCachePath(CachePath(session.spaceName, "")));
        // The manifest lists cache paths that already carry the patch/<space>/ prefix, the form
        // InitializingData passes straight to relativeCachePath.
        File.WriteAllText(MeldaniaCache.GetFullCachePath(CachePath(session.spaceName, "manifest.json")), JsonConvert.SerializeObject(paths));
        session.relativeFilePaths = paths;
        // patchVersion advances only here, after every file is in the cache. A failed run
        // therefore leaves the old version for the next hash check.
        session.patchVersion = session.respondPatchVersion;
        session.State = PatchDownloadState.Complete;
        session.Result = PatchDownloadResult.Success;
        session.CallbackFinish(lastJob);
    }

    private static List<string> ReadManifest(string spaceName)
    {
        string path = MeldaniaCache.GetFullCachePath(CachePath(spaceName, "manifest.json"));
        // A missing file or a JSON null gives an empty list, never null; malformed content throws
        // from JsonConvert.
        List<string> paths = File.Exists(path) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path)) : null;
        return paths ?? new List<string>();
    }

    private static void AbortJobs(PatchSession session)
    {
        // Every job the session still holds is aborted, including jobs from earlier steps that
        // have already ended.
        if (session.checkHashJob != null)
            session.checkHashJob.Abort();
        if (session.checkPatchFileListJob != null)
            session.checkPatchFileListJob.Abort();
        if (session.downloadJobBatch != null)
        {
            foreach (IOJob job in session.downloadJobBatch)
                job.Abort();
        }
    }

    private static string JobError(IOJob job)
    {
        return job.Error != null ? job.Error : "no patch data";
    }
}
