/*
 * Turns the ad request reply into an AdSource, reading each field by name. Unknown location or
 * device names fall back to the Unknown enum values. A missing sizeInBytes becomes -1, which
 * HasUpdatedDiskCache compares against the cached file's length.
 */
using UnityEngine;
using P31RestKit;

public class AdSuggestResponse : ResponseBase
{
	public AdSource adSource;
	
	protected override void CustomParse()
	{
		var adId = ParseStringResult("adId");
		var adAllocationDateTime = ParseStringResult("adAllocationDateTime");
		var adVersion = ParseStringResult("adVersion");
		var _adLocation = ParseStringResult("location");
		var adLocation = EnumParser.Parse<AdLocation>(_adLocation, AdLocation.UnknownLocation);
		var _adDeviceType = ParseStringResult("deviceType");
		var adDeviceType = EnumParser.Parse<DeviceType>(_adDeviceType, DeviceType.UnknownDevice);
		var adFileName = ParseStringResult("adFileName");
		var adFileVersion = ParseStringResult("adFileVersion");
		var adUrl = ParseStringResult("adUrl");
		var sizeInBytes = ParseLongResult("sizeInBytes");
		adSource = new AdSource(adId, adAllocationDateTime, adVersion, adLocation, adDeviceType, adFileName, adFileVersion, adUrl, sizeInBytes ?? -1);
	}
}
