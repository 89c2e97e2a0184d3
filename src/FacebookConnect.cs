using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Prime31;
using Newtonsoft.Json;

/// <summary>
/// Facebook connect view. Facebook の認証と関わる。
/// </summary>
public class FacebookConnect : MonoBehaviour {

	/// <summary>
	/// protect about re-bind.
	/// </summary>
	private static FacebookConnect instance;

	private bool processing;

	private System.Action<FacebookConnectResult> callback;

	/// <summary>
	/// FacebookConnectエラーチェック用タイムアウト.
	/// </summary>
	private float processingTimeout = 10f;

	private string agerangeMin;
	private string agerangeMax;

	//
	// プロパティ
	//
	/// <summary>
	/// Getter アクセストークン
	/// </summary>
	/// <value>The access token.</value>
	public static string AccessToken {
		get {
			// With no current token the property yields null rather than throwing on the
			// dereference below.
			if(Facebook.Unity.AccessToken.CurrentAccessToken == null) {
				return null;
			}
			return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
		}
	}

	/// <summary>
	/// Getter 認証済みかどうかを返します.
	/// </summary>
	/// <value>認証済みの場合は true</value> 
	public static bool IsConnected {
		get { return FB.IsLoggedIn; }
	}

	/// <summary>
	/// Getter 権限が付与されているか返します.
	/// </summary>
	/// <value>権限を持っている場合は<c>true</c>.</value>
	public static bool HasPublishPermission {
		get { return true; }
	}

	/// <summary>
	/// Getter 権限を持っているか.
	/// </summary>
	/// <value>認証済みで権限を持っている場合は true</value>
	public static bool IsConnectedAndPublishable {
		get { return IsConnected && HasPublishPermission; }
	}

	/// <summary>
	/// Getter 認証済みだが権限が付与されていない状態が判別できます.
	/// </summary>
	/// <value>認証済みで権限を持っていない場合は true</value>
	public static bool IsConnectedButNotPublishable {
		get { return IsConnected && !HasPublishPermission; }
	}

	/// <summary>
	/// インスタンス作成.
	/// </summary>
	private static FacebookConnect CreateInstance() {
		// Creating a new session destroys any previous one, so only the latest callback is kept;
		// the old one's OnDestroy reports "Interrupted" if it was still processing.
		if(instance != null) {
			Destroy(instance.gameObject);
		}
		var gameObject = new GameObject(typeof(FacebookConnect).Name);
		// The helper must survive scene loads so a pending result still reaches its callback.
		DontDestroyOnLoad(gameObject);

		instance = gameObject.AddComponent<FacebookConnect>();

		return instance;
	}
	
	public static bool Transactioning {
		// False when no instance exists, so callers may poll this at any time.
		get { return (instance != null)? instance.processing: false; }
	}
	
	/// <summary>
	/// 権限を取る.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void ReauthorizePublishPermission(System.Action<FacebookConnectResult> callback) {
		// Always replaces any running session with a fresh instance and a full timeout.
		CreateInstance().ReauthorizePublishPermission(callback, "publish_actions");
	}

	/// <summary>
	/// 読み取り権限でログイン.
	/// </summary>
	public static void LogIn(System.Action<FacebookConnectResult> callback) {
		CreateInstance().DoLogIn(callback, "public_profile", "email", "user_birthday");
	}

	public static void LogOut() {
		FB.LogOut();
	}
	/// <param name="dialogType">ダイアログの種類.</param>
	/// <param name="parameters">AppRequest用パラメータ.通常変更しない</param>
	public static void ShowDialog(string dialogType, Dictionary<string, string> parameters) {
		
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable() {
		
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	private void OnDisable() {
		
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy() {
		// Destroying mid-request reports an interruption so the caller is not left waiting.
		if(processing) {
			ErrorCallback("Interrupted", false, true);
		}

		// A replaced instance must not clear the reference to its successor.
		if(this == instance) {
			instance = null;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		if(processing) {
			
			// タイムアウト
			processingTimeout -= Time.deltaTime;
			// The ten-second budget counts down only while processing; reaching zero reports a
			// timeout and ends the session.
			if(processingTimeout <= 0f) {
				ErrorCallback("Timeout", true, false);
			}
		}
	}

	/// <summary>
	/// コールバックを登録し、処理中にして、ログインする.
	/// </summary>
	private void DoLogIn(System.Action<FacebookConnectResult> callback, params string[] permissions) {

		this.callback = callback;
		this.processing = true;

		FB.LogInWithReadPermissions(permissions, (result) => {
			// A session that timed out or was replaced has already answered.
			if(!processing) {
				return;
			}
			if(result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
				ErrorCallback(result.Cancelled ? "Cancelled" : result.Error, false, false);
				return;
			}
			var me = new Dictionary<string, object>(result.ResultDictionary);
			var ageRange = me.ContainsKey("age_range") ? (Dictionary<string, object>)me["age_range"] : new Dictionary<string, object>();
			agerangeMin = GetFacebookProperty(ageRange, "min");
			agerangeMax = GetFacebookProperty(ageRange, "max");
			SuccessCallback(GetFacebookProperty(me, "id"), GetFacebookProperty(me, "name"), GetFacebookProperty(me, "email"), GetFacebookProperty(me, "gender"), GetFacebookProperty(me, "birthday"));
		});
	}

	/// <summary>
	/// Reauthorizes the publish permission.
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="permissions">Permissions.</param>
	private void ReauthorizePublishPermission(System.Action<FacebookConnectResult> callback, params string[] permissions) {

		this.callback = callback;
		this.processing = true;
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	private void Done() {
		// Clearing the callback before destroying means OnDestroy sees processing false and cannot
		// report a second result.
		callback = null;
		processing = false;

		Destroy(this.gameObject);
	}

	//
	// コールバック
	//
	private void SuccessCallback() {
		// Success on this path carries no profile fields; all are null.
		this.SuccessCallback(null, null, null, null, null);
	}
	private void SuccessCallback(string id, string name, string email, string gender, string birthday) {
		if(this.callback != null) {
			var r = new FacebookConnectResult();
			r.success = true;
			r.id = id;
			r.name = name;
			r.email = email;
			r.gender = gender;
			r.birthday = birthday;
			r.agerange_min = agerangeMin;
			r.agerange_max = agerangeMax;

			callback(r);
		}

		// DONE
		Done();
	}

	/// <summary>
	/// The callback may be null, yet Done still runs, so the object is always torn down.
	/// </summary>
	private void ErrorCallback(string errorMessage, bool isTimeOut, bool isInterrupt) {
		if(this.callback != null) {
			var r = new FacebookConnectResult {
				success = false,
				errorMessage = errorMessage,
				isTimeOut = isTimeOut,
				isInterrupt = isInterrupt
			};
			
			callback(r);
		}
		
		// DONE
		Done();
	}

	//
	// FacebookManager.cs からのコールバック
	//
	private void FacebookManager_loginSucceeded() {
	}

	private void FacebookManager_loginFailed(P31Error error) {
		this.ErrorCallback(error.message, false, false);
	}

	private void FacebookManager_reauthoPublishSucceeded() {
		this.SuccessCallback();
	}

	private void FacebookManager_reauthoPublishFailed(P31Error error) {
		this.ErrorCallback(error.message, false, false);
	}

	/// <summary>
	/// 指定したキーがなければ、空のstring型を返す
	/// </summary>
	private string GetFacebookProperty(Dictionary<string,object> hashTable, string property) {
		// Missing keys give an empty string, never null; a present null value would throw on
		// ToString.
		if(hashTable.ContainsKey(property) == true) {
			return hashTable[property].ToString();
		} else {
			return string.Empty;
		}
	}
}
