/// <summary>
/// Callbacks for ad receive, failure, display, click and close events keyed by ad type, plus
/// install outcome messages.
/// </summary>
public interface IRevMobListener
{

	void AdDidReceive (string revMobAdType);

	void AdDidFail (string revMobAdType);

	void AdDisplayed (string revMobAdType);
	
	void UserClickedInTheAd (string revMobAdType);		

	void UserClosedTheAd (string revMobAdType);

	void InstallDidReceive (string message);
	
	void InstallDidFail (string message);

}
