/*
 * Sets easy three-key standard mode, shows a localized loading label, then loads the tutorial
 * scene after 1.5 seconds.
 */
using UnityEngine;

public class TutorialScreenLauncher : MonoBehaviour {

	public UILabel loading;

	void Awake()
	{
		TheGame.Set3KeyEasy();
		TheGame.GamePlayMode = GamePlayMode.Standard;

		Invoke("Load", 1.5f);
		loading.text = Locale.Strings.loading;
	}

	void Load()
	{
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(typeof(TutorialScreen).Name);
	}

}
