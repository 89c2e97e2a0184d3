using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Tracks one download session for a space name. The client version is stored once for the whole
/// app; the patch version is stored per space name.
/// </summary>
public class PatchSession
{
	private const string CLIENT_KEY = "ClientVersion";
	private const string PATCH_KEY = "PatchVersion";

	// For serving distinct users by filtering
	public string serverFilter;

	// For multiple buffers with same spaceName per download session
	private string _spaceName;

	// For accurate error message on downloading process
	public string errorMessage;

	// Callbacks for patched data completion notification
	internal Action<IOJob> CallbackFinish = (IOJob j) => {};
	internal Action<IOJob> CallbackFail = (IOJob j) => {};
	internal Action<IOJobBatch> CallbackInitialize = (IOJobBatch j) => {};

	// Each jobs for each task in patching steps
	public IOJob checkHashJob;
	public IOJob checkPatchFileListJob;
	public IOJobBatch downloadJobBatch;

	// Server response
	private int _fileSizes = 0; // Total file size need to download in bytes

	public string platform;

	public List<string> relativeFilePaths;

	public int currentPatchVersion;

	public int respondPatchVersion;

	public PatchJSON.HashData serverHashData;
	internal List<PatchFileInfo> patchFiles;

	internal bool isRetryDownloadAll;
	internal bool isRetryWriteManifest;

	private int _clientVersion;
	private int _patchVersion;

	private bool _isAlreadyUsedFallbackUrl;

	public enum ServerUrlFallbackState
	{
		ServerNormal,
		ServerS3,
	}

	// Time of the last state change
	private DateTime _changingTimeState = DateTime.Now;
	public PatchSession(string space)
	{
		spaceName = space;
	}

	public event Action<PatchDownloadState, PatchDownloadState> StateChangedEvent;

	public string spaceName {
		get { return _spaceName; }
		set {
			// Only the first name assigned is kept as the default, and Reset goes back to it. A
			// null or empty first value lets a later assignment become the default.
			if(string.IsNullOrEmpty(spaceNameDefault))
			{
				spaceNameDefault = value;
			}
			_spaceName = value;
		}
	}

	public string spaceNameDefault { get; private set; }

	// pseudo variable for save a size of files to downloading in bytes
	public int FileSize {
		get {
			return _fileSizes;
		}

		internal set {
			_fileSizes = value;
		}
	}

	/// <summary>
	/// Sizes are counted only while checking against the server, so calls in any other state are
	/// ignored.
	/// </summary>
	public void AddFileSize(int size) {
		if(State == PatchDownloadState.CheckPatchFromServer)
			_fileSizes += size;
	}

	public int clientVersion {
		get {
			// Reads the stored value rather than the field, so it survives restarts and is shared
			// by every session.
			return PlayerPrefSettings.WrapGetPositiveInt(CLIENT_KEY, 0);
		}

		internal set {
			_clientVersion = value;
			PlayerPrefSettings.WrapSetPositiveInt(CLIENT_KEY, value);
		}
	}

	public int patchVersion {
		get {
			// The key is prefixed with the space name, e.g. "shop" gives "shop_PatchVersion", so
			// each space keeps its own patch version.
			return PlayerPrefSettings.WrapGetPositiveInt(spaceName + "_" + PATCH_KEY, 0);
		}

		internal set {
			_patchVersion = value;
			PlayerPrefSettings.WrapSetPositiveInt(spaceName + "_" + PATCH_KEY, value);
		}
	}

	// Variable for accessing state machine status like Idle, Checking, Download, Complete 
	private PatchDownloadState _state ;
	public PatchDownloadState State {
		get { return _state; }
		set {
			// The timestamp and previous state are taken before assigning, so listeners get the
			// old and new states in that order.
			_changingTimeState = DateTime.Now;
			PatchDownloadState prevState = _state;
			_state = value;
			if (StateChangedEvent != null)
			{
				StateChangedEvent(prevState, _state);
			}
		}
	}

	// Store finishing state to result in the last state like Checking, Download, Complete
	private PatchDownloadResult _result;
	public PatchDownloadResult Result {
		get { return _result; }
		set { _result = value; }
	}

	// Switch value of url from server to s3 and s3 to server if previous server doesn't response
	private ServerUrlFallbackState _urlFallbackState = ServerUrlFallbackState.ServerS3;
	public ServerUrlFallbackState UrlFallbackState {
		get { return _urlFallbackState; }
		protected set {
			_urlFallbackState = value;		
		}
	}

	public bool isAlreadyUsedFallbackUrl {
		get { return _isAlreadyUsedFallbackUrl; }

		internal set {
			_isAlreadyUsedFallbackUrl = value;
		}
	}

	internal bool IsUrlStateEqualS3() {
		return UrlFallbackState == ServerUrlFallbackState.ServerS3;
	}

	internal void SwitchUrlStateTo(ServerUrlFallbackState state) {
		UrlFallbackState = state;
	}

	/// <summary>
	/// Fail listeners are called before the session is cleared, with a null job because no job
	/// caused the failure.
	/// </summary>
	public void Abort()
	{
		CallbackFail(null);
		Reset();
	}

	/// <summary>
	/// Writes the fields directly, so StateChangedEvent is not raised. Client and patch versions,
	/// FileSize and the callbacks are left as they are.
	/// </summary>
	public void Reset()
	{
		_result = PatchDownloadResult.None;
		_state = PatchDownloadState.Idle;
		_spaceName = spaceNameDefault;

		checkHashJob = null;
		checkPatchFileListJob = null;
		downloadJobBatch = null;
		// The list is emptied but kept, so any code holding a reference sees it cleared.
		if(patchFiles != null)
			patchFiles.Clear();

		serverHashData = null;
		currentPatchVersion = 0;
		respondPatchVersion = 0;

		isRetryDownloadAll = false;
		isRetryWriteManifest = false;

		_urlFallbackState = ServerUrlFallbackState.ServerS3;
		_isAlreadyUsedFallbackUrl = false;
	}
}
