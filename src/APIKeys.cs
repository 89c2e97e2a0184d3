public static class APIKeys {
#if UNITY_IOS || UNITY_TVOS
	public const string UrbanAirshipPushKey = "YOUR_URBAN_AIRSHIP_IOS_KEY";
	public const string UrbanAirshipPushSecret = "YOUR_URBAN_AIRSHIP_IOS_SECRET";
#else
	public const string UrbanAirshipPushKey = "YOUR_URBAN_AIRSHIP_KEY";
	public const string UrbanAirshipPushSecret = "YOUR_URBAN_AIRSHIP_SECRET";
#endif
}
