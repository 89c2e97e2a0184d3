public interface IAdPlacement
{
	/// <summary>
	/// Shows the ad.
	/// </summary>
	/// <param name="onFinished">
	/// On finished.
	/// The parameter indicates a result, in which case
	/// if the advertisement is succeded to show then it sends the true;
	/// otherwise false.
	/// </param>
	void ShowAd (System.Action<bool> onFinished);
}
