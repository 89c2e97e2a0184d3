/// <summary>
/// Decides which YouTube quality presets a player may use: VIP players, and levels whose sponsor
/// has a non-empty name, get any preset, while others get only resolutions under 360.
/// GetEligibleYoutubeQuality follows the fallbackPreset chain until it finds an eligible preset,
/// and returns null when the chain runs out first.
/// </summary>
public static class VIPPrivilege {

	#region Public Functions

    public static bool IsYoutubeQualityEligible(YoutubeQualityPreset quality) {
        bool eligible = true;

        if(!VIPManagerInstance.Instance.IsActive()) {
            if(string.IsNullOrEmpty(AppRegionMeta.Active.GetSponsor(TheGame.LevelId).SponsorName)) {
                // limit quality under youtube360
                eligible = quality.videoResolution < 360;
            }
        }

		return eligible;
	}

    public static YoutubeQualityPreset GetEligibleYoutubeQuality(YoutubeQualityPreset preferredQuality) {
        while (! IsYoutubeQualityEligible(preferredQuality) ) {
            if(!string.IsNullOrEmpty(preferredQuality.fallbackPreset)) { // continue with each fallbackQuality
                preferredQuality = YoutubeQualityPreset.Get(preferredQuality.fallbackPreset);
            } else { // no more fallbackQuality
                preferredQuality = null;
                break;
            }
        }

        return preferredQuality;
    }
	#endregion
}
