/*
 * Ad event codes; past None each value is a distinct power of two, so codes combine as bit flags.
 */
using UnityEngine;

public enum SkyRocketEvent: int{
	None 						= 0,
	BurstlyEventSucceeded 				= 1, //プレイ可能な状態がロードされた時に飛んで来る通知
	BurstlyEventFailed 					= 2, //プレイ可能な状態のロードに失敗した時
	BurstlyEventTakeoverFullscreen 		= 4,
	BurstlyEventDismissFullscreen 		= 8,
	BurstlyEventHidden 					= 16,
	BurstlyEventShown 					= 32,
	BurstlyEventCached 					= 64,
	BurstlyEventClicked 				= 128,
};
