/*
 * Decides how a level may be started and with which currency, checks that the account can pay, and
 * asks the server for a play request. DoClientPlay builds a dialog of play options. Each
 * StartGame_* entry runs CheckRequirement, then ValidatePlayable where a currency is spent, then
 * TheGame.Load. Request validates first and refuses while currentTransaction is set. It then
 * queues a server transaction whose callback clears that field, verifies the reply and passes
 * accepted replies to Handle, which updates balances and the local play record.
 */
using I2.Loc;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public static class PlayRequest
{
	/// <summary>
	/// Set by Request just before it enqueues a transaction and cleared first thing in that
	/// transaction's callback. While it is non-null, IsTransactioning is true and Request turns an
	/// otherwise valid request into client error 2001.
	/// </summary>
	private static DatabaseHubTransaction currentTransaction;
	/// <summary>
	/// Play request ids from accepted server replies, newest last. Handle caps the queue at 10 and
	/// drops the oldest id first.
	/// </summary>
	private static Queue<string> usedRequestIds = new Queue<string>();
	public static bool IsTransactioning
	{
		get
		{
			return PlayRequest.currentTransaction != null;
		}
	}
	/// <summary>
	/// Builds the title as "[code] " plus the localized client-error title, and puts the code into
	/// the "XXXXX" placeholder of the message. The support message is appended, and onOk runs when
	/// the dialog is dismissed.
	/// </summary>
	private static void DoClientPlayClientError(int errorcode, string errormessage, Action onOk)
	{
		string title = Locale.Strings.clientError;
		string message = Locale.Strings.unableToStartGame.Replace("XXXXX", errorcode.ToString());
		message = message + "\n" + ClientSettings.SupportMessage;
		MsgBox.OK("[" + errorcode + "] " + title, message, onOk, false, null, null, false);
	}
	[Obsolete]
	public static void DoClientPlay(bool isBrivotraMode, string levelId, string shoppingBackScreen, Action buyAction, string overrideInfoBackScreen, bool showInfo, bool showBuy, Action notPlay)
	{
		PlayRequest.DoClientPlay(isBrivotraMode, levelId, shoppingBackScreen, buyAction, overrideInfoBackScreen, showInfo, showBuy, notPlay, null);
	}
	[Obsolete]
	public static void DoClientPlay(bool isBrivotraMode, string levelId, string shoppingBackScreen, Action buyAction, string overrideInfoBackScreen, bool showInfo, bool showBuy, Action notPlay, PreGameItemMeta[] items)
	{
		// Expiry is checked before anything else. The single OK button runs notPlay, so the caller
		// learns that play did not start.
		if (ProductsTable.Instance.IsExpired(isBrivotraMode, levelId, false))
		{
			string text = Locale.Strings.songRemovedFromGame;
			MsgBox.Show(Locale.Strings.expired, text, new string[]
			{
				Locale.Strings.ok
			}, new Action[]
			{
				notPlay
			}, false, null, null, false);
			return;
		}
		if (!ClientSettings.IsAccountCanPlayBeta)
		{
			MsgBox.OK(Locale.Strings.betaLocked, Locale.Strings.betaLocked_msg, null, false, null, null, false);
			return;
		}
		// Parallel lists: entry i of options and entry i of actions form one dialog button.
		// Cancel, bound to notPlay, is always the first entry.
		List<string> options = new List<string>();
		List<Action> actions = new List<Action>();
		options.Add(Locale.Strings.playRequestCancel);
		actions.Add(notPlay);
		string displayName = ProductsTable.Instance.GetDisplayName(levelId);
		string playMode = PlayRequest.PredictPlayMode(isBrivotraMode, levelId);
		if (playMode == "Arcade" || playMode == "DcArcade")
		{
			// In Brivotra arcade mode there is a single pay button, labelled with the level's
			// ticket cost in a colour tag.
			if (isBrivotraMode)
			{
				options.Add("[46C7C7]" + ProductsTable.Instance.GetBrivotraModeTicket(levelId) + " Ticket");
				actions.Add(delegate
				{
					string text12;
					bool flag5;
					int num5;
					// Validation runs when the button is pressed, so balances are checked at that
					// moment. flag5 true means only the balance is short, which leads to a shop
					// prompt; any other failure shows the numbered error dialog.
					if (!PlayRequest.ValidatePlayable(isBrivotraMode, levelId, "tmticket", out text12, out num5, out flag5))
					{
						if (flag5)
						{
							MsgBox.YesNo(Locale.Strings.play, Locale.Strings.notEnoughTicket, delegate
							{
								ScreenFader.FadeIn(4f, new Action(delegate
								{
									ShoppingScreen.overrideBackScreen = shoppingBackScreen;
									SceneManager.LoadScene(typeof(ShoppingScreen).Name);
								}));
							}, notPlay, false, null, null, false);
						}
						else
						{
							PlayRequest.DoClientPlayClientError(num5, text12, notPlay);
						}
					}
					else
					{
						// Ticket and TP plays load with isPaid true, while TC plays load with
						// false.
						TheGame.Load(levelId, true, "tmticket", items);
					}
				});
			}
			else
			{
				// The TP button appears only when shopping is enabled and the TC button only when
				// the product allows coin. With neither, the dialog offers just cancel and
				// possibly info.
				bool shoppingEnabled = ClientSettings.IsShoppingEnabled;
				bool thapCoinAllowed = ProductsTable.Instance.IsAllowThapCoin(levelId);
				int discountedArcadeThapPoint = ProductsTable.Instance.GetDiscountedArcadeThapPoint(levelId);
				if (shoppingEnabled)
				{
					// "YYYYY" becomes the discounted TP price, so a price of 120 shows 120 on the
					// button.
					options.Add(Locale.Strings.playRequestUseTP.Replace("YYYYY", discountedArcadeThapPoint.ToString()));
					actions.Add(delegate
					{
						string text12;
						bool flag5;
						int num5;
						if (!PlayRequest.ValidatePlayable(isBrivotraMode, levelId, "tp", out text12, out num5, out flag5))
						{
							if (flag5)
							{
								MsgBox.YesNo(Locale.Strings.play, Locale.Strings.playRequestNotEnoughTP, delegate
								{
									ScreenFader.FadeIn(4f, new Action(delegate
									{
										ShoppingScreen.overrideBackScreen = shoppingBackScreen;
										SceneManager.LoadScene(typeof(ShoppingScreen).Name);
									}));
								}, notPlay, false, null, null, false);
							}
							else
							{
								PlayRequest.DoClientPlayClientError(num5, text12, notPlay);
							}
						}
						else
						{
							TheGame.Load(levelId, true, "tp", items);
						}
					});
				}
				if (thapCoinAllowed)
				{
					int arcadeThapCoin = ProductsTable.Instance.GetArcadeThapCoin(levelId);
					options.Add(Locale.Strings.playRequestUseTC.Replace("YYYYY", arcadeThapCoin.ToString()));
					actions.Add(delegate
					{
						string text12;
						bool flag5;
						int num5;
						if (!PlayRequest.ValidatePlayable(isBrivotraMode, levelId, "tc", out text12, out num5, out flag5))
						{
							if (flag5)
							{
								// Unlike the TP shortage, a TC shortage only shows an OK dialog
								// that runs notPlay and offers no route to the shop.
								MsgBox.OK(Locale.Strings.play, Locale.Strings.playRequestNotEnoughTC, notPlay, false, null, null, false);
							}
							else
							{
								PlayRequest.DoClientPlayClientError(num5, text12, notPlay);
							}
						}
						else
						{
							TheGame.Load(levelId, false, "tc", items);
						}
					});
				}
			}
		}
		else
		{
			// Non-arcade modes get one play button. Purchased loads as paid; Free and Pass do not.
			// Currency is "fsd" only for Free mode with a daily limit and an active FSD promotion,
			// and "free" otherwise.
			bool isPaid = false;
			string currency = "free";
			Debug.Log("=====================");
			Debug.Log("PLAY MODE 1 " + playMode);
			if (playMode == "Free")
			{
				int freeDailyLimit = ProductsTable.Instance.GetFreeDailyLimit(levelId);
				int playCount = AccountPlaysTable.Instance.GetPlayCount(levelId, "FreePlay");
				if (freeDailyLimit > 0)
				{
					if (Promotions.IsFSD(levelId, false, false))
					{
						options.Add(Locale.Strings.playRequestFreePlay);
						currency = "fsd";
					}
					else
					{
						options.Add(Locale.Strings.playRequestFreePlay);
					}
				}
				else
				{
					options.Add(Locale.Strings.playRequestFreePlay);
				}
			}
			else if (playMode == "Purchased")
			{
				isPaid = true;
				options.Add(Locale.Strings.play);
			}
			else if (playMode == "Pass")
			{
				isPaid = false;
				options.Add(Locale.Strings.play);
			}
			// The delegate captures isPaid and currency as set by the branch above.
			actions.Add(delegate
			{
				TheGame.Load(levelId, isPaid, currency, items);
			});
		}
		// Pads the lists with null entries up to 3 so that the info button lands fourth. Cancel
		// plus one play button gives 4-2-1 = 1 pad. Cancel, TP and TC give 0. A negative count
		// skips the loop.
		int padCount = 4 - options.Count - 1;
		for (int k = 0; k < padCount; k++)
		{
			options.Add(null);
			actions.Add(null);
		}
		// After padding there are at least 3 entries, so info is added only when exactly 3 exist,
		// and never while the info screen is already loaded.
		if (showInfo && options.Count < 4 && Application.loadedLevelName != typeof(SongInfoScreen).Name)
		{
			options.Add("[FFE87C]" + Locale.Strings.playRequestInfo);
			actions.Add(delegate
			{
				ScreenFader.FadeIn(2f, new Action(delegate
				{
					SongInfoScreen.productId = levelId;
					// With no override, the info screen returns to the scene that is loaded now.
					SongInfoScreen.overrideBackScreen = (string.IsNullOrEmpty(overrideInfoBackScreen) ? Application.loadedLevelName : overrideInfoBackScreen);
					SceneManager.LoadScene(typeof(SongInfoScreen).Name);
				}));
			});
		}
		string expireWarning = null;
		// The expiry warning is shown only for products the account does not own. One day is added
		// to the time left before it is formatted, and an empty formatted string means no warning.
		if (!InventoryTable.Instance.HasProduct(levelId))
		{
			string expireDate = ProductsTable.Instance.GetExpireDate(true, levelId);
			if (!string.IsNullOrEmpty(expireDate))
			{
				DateTime time;
				bool flag6 = DateTimeLib.TryParseDateString(expireDate, out time);
				if (flag6)
				{
					TimeSpan timeSpan = time - DateTimeLib.BrivotraTime;
					timeSpan = timeSpan.Add(TimeSpan.FromDays(1.0));
					string timeSpanString = DateTimeLib.GetTimeSpanString(timeSpan, 15);
					if (!string.IsNullOrEmpty(timeSpanString))
					{
						expireWarning = Locale.Strings.expireWarning1;
						expireWarning = expireWarning.Replace("XXXXX", "\"" + timeSpanString + "\"");
						// The buy hint is added only when the product can be bought in this mode.
						bool flag7 = ProductPurchase.IsBuyable(isBrivotraMode, levelId);
						if (flag7)
						{
							expireWarning = expireWarning + "\n[AAFC57]" + Locale.Strings.expireWarning2;
						}
					}
				}
			}
		}
		// The title names the current difficulty.
		string title = Locale.Strings.play + " (" + GameModeKeys.GetLevelName(TheGame.Difficulty) + ")";
		string message = "[FFFFFF]" + Locale.Strings.playRequest.Replace("XXXXX", "\"" + displayName + "\"");
		if (!string.IsNullOrEmpty(expireWarning))
		{
			message = expireWarning + "\n" + message;
		}
		if (playMode == "Arcade" || playMode == "DcArcade")
		{
			// When neither coin nor shopping can pay and the free limit is reached, the title and
			// message are replaced outright. The buttons built above stay as they are.
			bool flag9 = !ProductsTable.Instance.IsAllowThapCoin(levelId) && !ClientSettings.IsShoppingEnabled && AccountPlaysTable.Instance.ReachedFreeLimit(levelId);
			if (flag9)
			{
				title = "Free limit reached";
				message = "You can play \"" + displayName + "\" again tomorrow.";
			}
			else
			{
				bool flag10 = AccountPlaysTable.Instance.ReachedFreeLimit(levelId);
				if (flag10)
				{
					// Otherwise a reached free limit is only appended as a notice.
					message = message + "\n[FFE87C]" + Locale.Strings.freeLimitReached;
				}
			}
		}
		else if (playMode == "Free")
		{
			int freeDailyLimit2 = ProductsTable.Instance.GetFreeDailyLimit(levelId);
			bool flag11 = freeDailyLimit2 > 0;
			if (flag11)
			{
				int playCount2 = AccountPlaysTable.Instance.GetPlayCount(levelId, "FreePlay");
				// "ZZZZZ" becomes the free quota left, wrapped in colour tags so the number stands
				// out in white.
				string freeLimitInform = Locale.Strings.freeLimitInform.Replace("ZZZZZ", "[FFFFFF]" + ProductsTable.Instance.GetFreeQuotaLeft(levelId) + "[AAFC57]");
				message = message + "\n[AAFC57]" + freeLimitInform;
			}
		}
		// The padded null entries go into the arrays together with the real buttons.
		MsgBox.Show(title, message, options.ToArray(), actions.ToArray(), false, null, null, false);
	}
	/// <summary>
	/// Shared precondition for every StartGame_* entry. Brivotra mode needs account level 1 or
	/// higher, and the account must be allowed to play beta. On failure it shows a dialog and
	/// returns false.
	/// </summary>
	private static bool CheckRequirement()
	{
		if (TheGame.IsBrivotraMode && AccountPortal.CurrentAccountLevel < 1)
		{
			string message = Locale.Strings.brivotraModeLevelLimit;
			message = message.Replace("XXXXX", 1.ToString());
			MsgBox.OK("Brivotra Mode", message, null, false, null, null, false);
			return false;
		}
		if (!ClientSettings.IsAccountCanPlayBeta)
		{
			MsgBox.OK(Locale.Strings.betaLocked, Locale.Strings.betaLocked_msg, null, false, null, null, false);
			return false;
		}
		return true;
	}
	/// <summary>
	/// Trial skips ValidatePlayable. It always loads unpaid with currency "trial" and no pre-game
	/// items, and starting runs just before the load.
	/// </summary>
	public static void StartGame_TrialPlay(string levelId, Action starting = null)
	{
		if (PlayRequest.CheckRequirement())
		{
			bool isPaid = false;
			string currency = "trial";
			MeldaniaAnalyticsTagManager.TrackEventGamePlayCost("Trial", ProductsTable.Instance.GetName(levelId), 0L);
			MeldaniaAnalyticsTagManager.TrackScreenTrialSongStart();
			if (starting != null)
			{
				starting();
			}
			TheGame.Load(levelId, isPaid, currency, null);
		}
	}
	/// <summary>
	/// Currency becomes "fsd" only when the level has a daily free limit and an FSD promotion is
	/// active, matching the choice in DoClientPlay.
	/// </summary>
	public static void StartGame_FreePlay(string levelId, PreGameItemMeta[] items, Action starting = null)
	{
		if (PlayRequest.CheckRequirement())
		{
			bool isPaid = false;
			string currency = "free";
			int freeDailyLimit = ProductsTable.Instance.GetFreeDailyLimit(levelId);
			int playCount = AccountPlaysTable.Instance.GetPlayCount(levelId, "FreePlay");
			bool flag2 = freeDailyLimit > 0 && Promotions.IsFSD(levelId, false, false);
			if (flag2)
			{
				currency = "fsd";
			}
			MeldaniaAnalyticsTagManager.TrackEventGamePlayCost("Free", ProductsTable.Instance.GetName(levelId), 0L);
			if (starting != null)
			{
				starting();
			}
			TheGame.Load(levelId, isPaid, currency, items);
		}
	}
	/// <summary>
	/// Marked as paid, yet the currency sent is "free".
	/// </summary>
	public static void StartGame_PurchasedPlay(string levelId, PreGameItemMeta[] items, Action starting = null)
	{
		if (PlayRequest.CheckRequirement())
		{
			bool isPaid = true;
			string currency = "free";
			MeldaniaAnalyticsTagManager.TrackEventGamePlayCost("Purchased", ProductsTable.Instance.GetName(levelId), 0L);
			if (starting != null)
			{
				starting();
			}
			TheGame.Load(levelId, isPaid, currency, items);
		}
	}
	/// <summary>
	/// Unlike the other entries, pass play records no analytics event.
	/// </summary>
	public static void StartGame_PassPlay(string levelId, PreGameItemMeta[] items, Action starting = null)
	{
		if (PlayRequest.CheckRequirement())
		{
			bool isPaid = false;
			string currency = "free";
			if (starting != null)
			{
				starting();
			}
			TheGame.Load(levelId, isPaid, currency, items);
		}
	}
	/// <summary>
	/// On success it records the discounted TP cost, runs starting, then loads as paid with "tp". A
	/// balance shortage offers the IAP shop, with notPlay as the cancel action; other failures show
	/// the numbered error.
	/// </summary>
	public static void StartGame_TP(bool isBrivotraMode, string levelId, PreGameItemMeta[] items, Action notPlay, Action starting = null)
	{
		if (PlayRequest.CheckRequirement())
		{
			string text;
			bool flag2;
			int num;
			bool flag3 = PlayRequest.ValidatePlayable(isBrivotraMode, levelId, "tp", out text, out num, out flag2);
			if (flag3)
			{
				long discountedArcadeThapPoint = ProductsTable.Instance.GetDiscountedArcadeThapPoint(levelId);
				string name = ProductsTable.Instance.GetName(levelId);
				MeldaniaAnalyticsTagManager.TrackEventGamePlayCost("TP", name, discountedArcadeThapPoint);
				MeldaniaAnalyticsTagManager.TrackEventTPTCSpent("TP", name, discountedArcadeThapPoint);
				if (starting != null)
				{
					starting();
				}
				TheGame.Load(levelId, true, "tp", items);
			}
			else
			{
				if (flag2)
				{
					MsgBox.TwoOptions("TP", Locale.Strings.playRequestNotEnoughTP, Locale.Strings.playRequestNotEnoughTP_BuyButton, "[BDBDBD]" + Locale.Strings.cancel, delegate
					{
						EasyShopDialog.Show(EasyShopType.IAP, null, null, false);
					}, notPlay, true, null, null, false);
				}
				else
				{
					PlayRequest.DoClientPlayClientError(num, text, notPlay);
				}
			}
		}
	}
	/// <summary>
	/// Same flow as StartGame_TP, but it loads with isPaid false and a shortage opens the TP/TC
	/// shop.
	/// </summary>
	public static void StartGame_TC(bool isBrivotraMode, string levelId, PreGameItemMeta[] items, Action notPlay, Action starting = null)
	{
		if (PlayRequest.CheckRequirement())
		{
			string text;
			bool flag2;
			int num;
			bool flag3 = PlayRequest.ValidatePlayable(isBrivotraMode, levelId, "tc", out text, out num, out flag2);
			if (flag3)
			{
				long arcadeThapCoin = ProductsTable.Instance.GetArcadeThapCoin(levelId);
				string name = ProductsTable.Instance.GetName(levelId);
				MeldaniaAnalyticsTagManager.TrackEventGamePlayCost("TC", name, arcadeThapCoin);
				MeldaniaAnalyticsTagManager.TrackEventTPTCSpent("TC", name, arcadeThapCoin);
				if (starting != null)
				{
					starting();
				}
				TheGame.Load(levelId, false, "tc", items);
			}
			else
			{
				if (flag2)
				{
					MsgBox.TwoOptions("TC", Locale.Strings.playRequestNotEnoughTC, Locale.Strings.playRequestNotEnoughTC_BuyButton, "[BDBDBD]" + Locale.Strings.cancel, delegate
					{
						EasyShopDialog.Show(EasyShopType.ThapPoint_ThapCoin, null, null, false);
					}, notPlay, true, null, null, false);
				}
				else
				{
					PlayRequest.DoClientPlayClientError(num, text, notPlay);
				}
			}
		}
	}
	/// <summary>
	/// Same flow for Brivotra tickets: it loads as paid with "tmticket", and a shortage opens the
	/// TP/ticket shop.
	/// </summary>
	public static void StartGame_Ticket(bool isBrivotraMode, string levelId, PreGameItemMeta[] items, Action notPlay, Action starting = null)
	{
		if (PlayRequest.CheckRequirement())
		{
			string text;
			bool flag2;
			int num;
			bool flag3 = PlayRequest.ValidatePlayable(isBrivotraMode, levelId, "tmticket", out text, out num, out flag2);
			if (flag3)
			{
				long brivotraModeTicket = ProductsTable.Instance.GetBrivotraModeTicket(levelId);
				string name = ProductsTable.Instance.GetName(levelId);
				MeldaniaAnalyticsTagManager.TrackEventGamePlayCost("Ticket", name, brivotraModeTicket);
				MeldaniaAnalyticsTagManager.TrackEventTicketSpent(name, brivotraModeTicket);
				if (starting != null)
				{
					starting();
				}
				TheGame.Load(levelId, true, "tmticket", items);
			}
			else
			{
				if (flag2)
				{
					MsgBox.TwoOptions("Ticket", Locale.Strings.playRequestNotEnoughTicket, Locale.Strings.playRequestNotEnoughTicket_BuyButton, "[BDBDBD]" + Locale.Strings.cancel, delegate
					{
						EasyShopDialog.Show(EasyShopType.ThapPoint_TmTicket, null, null, false);
					}, notPlay, true, null, null, false);
				}
				else
				{
					PlayRequest.DoClientPlayClientError(num, text, notPlay);
				}
			}
		}
	}
	/// <summary>
	/// Trial is allowed only when no other way to play applies: enough Brivotra tickets, an active
	/// free period, an FSD promotion, coin play, or ownership each rule it out.
	/// </summary>
	public static bool IsTrialValid(bool isBrivotraMode, string productId)
	{
		// Here the ticket balance is compared without the temporary bias that ValidatePlayable
		// adds.
		bool flag = isBrivotraMode && AccountPortal.CurrentAccountTmTicket >= ProductsTable.Instance.GetBrivotraModeTicket(productId);
		if (flag)
		{
			return false;
		}
		bool flag2 = ProductsTable.Instance.IsFreeActive(productId);
		if (flag2)
		{
			return false;
		}
		bool flag3 = Promotions.IsFSD(productId, false, false);
		if (flag3)
		{
			return false;
		}
		bool flag4 = ProductsTable.Instance.IsAllowThapCoin(productId);
		if (flag4)
		{
			return false;
		}
		bool flag5 = InventoryTable.Instance.HasProduct(productId);
		return !flag5;
	}
	/// <summary>
	/// Standard-mode shortcut for the two-argument overload.
	/// </summary>
	public static string PredictPlayMode(string productId)
	{
		return PlayRequest.PredictPlayMode(false, productId);
	}
	/// <summary>
	/// Returns one of "Pass", "Purchased", "Free" or "Arcade". The order matters: a pass takes
	/// priority over ownership, and ownership over free. In standard mode every path ends in
	/// "Free", so "Arcade" is returned only in Brivotra mode.
	/// </summary>
	public static string PredictPlayMode(bool isBrivotraMode, string productId)
	{
		bool flag = isBrivotraMode;
		if (flag)
		{
			bool flag2 = InventoryTable.Instance.HasProduct(productId);
			if (flag2)
			{
				return "Purchased";
			}
			bool flag3 = ProductsTable.Instance.IsFreeForever(productId);
			if (flag3)
			{
				return "Free";
			}
			return "Arcade";
		}
		else
		{
			List<string> currentAccountPasses = AccountPortal.CurrentAccountPasses;
			// A pass applies when the list holds "all" or the product's label id and the pass
			// limit is not reached. A null list means no pass.
			bool flag4 = currentAccountPasses != null && (currentAccountPasses.Contains("all") || AccountPortal.CurrentAccountPasses.Contains(ProductsTable.Instance.GetLabelId(productId))) && !AccountPlaysTable.Instance.ReachedPassLimit(productId);
			if (flag4)
			{
				return "Pass";
			}
			bool flag5 = InventoryTable.Instance.HasProduct(productId);
			if (flag5)
			{
				return "Purchased";
			}
			bool flag6 = ProductsTable.Instance.IsFreeActive(productId);
			if (flag6)
			{
				bool flag7 = !AccountPlaysTable.Instance.ReachedFreeLimit(productId);
				if (flag7)
				{
					return "Free";
				}
			}
			bool flag8 = Promotions.IsFSD(productId, false, false) && !Promotions.ReachedFSDLimit;
			if (flag8)
			{
				return "Free";
			}
			return "Free";
		}
	}
	/// <summary>
	/// Checks run in a fixed order and the first failure returns its code: 202 missing or hidden,
	/// 203 unreleased, 204 not a Level, 209 invalid trial or zero ticket price, 205 and 206 for TP,
	/// 207 and 208 for TC, 210 for a ticket shortage. notEnoughThap is set only with 206, 208 and
	/// 210.
	/// </summary>
	private static bool ValidatePlayable(bool isBrivotraMode, string productId, string currency, out string errorMessage, out int errorCode, out bool notEnoughThap)
	{
		notEnoughThap = false;
		errorCode = 0;
		bool flag = !ProductsTable.Instance.ProductExist(productId) || !ProductsTable.Instance.IsVisible(isBrivotraMode, productId, false, false);
		if (flag)
		{
			errorMessage = "Invalid product to play";
			errorCode = 202;
			return false;
		}
		bool flag2 = !ProductsTable.Instance.IsReleased(isBrivotraMode, productId);
		if (flag2)
		{
			errorMessage = "Product not released";
			errorCode = 203;
			return false;
		}
		DdbItem product = ProductsTable.Instance.GetProduct(productId);
		// Non-arcade modes pass after the type check for any currency other than "trial".
		string text = PlayRequest.PredictPlayMode(isBrivotraMode, productId);
		bool flag3 = product.GetAttribute("ProductType") != "Level";
		if (flag3)
		{
			errorMessage = "Invalid product to play";
			errorCode = 204;
			return false;
		}
		bool flag4 = currency == "trial";
		if (flag4)
		{
			bool flag5 = !PlayRequest.IsTrialValid(isBrivotraMode, productId);
			if (flag5)
			{
				errorMessage = "Invalid trial";
				errorCode = 209;
				return false;
			}
			errorMessage = null;
			return true;
		}
		else
		{
			bool flag6 = text == "Arcade" || text == "DcArcade";
			if (flag6)
			{
				// The ticket branch needs both Brivotra mode and the "tmticket" currency.
				// "tmticket" outside Brivotra mode falls through to the tp/tc checks and passes
				// unchecked.
				bool flag7 = isBrivotraMode && currency == "tmticket";
				if (flag7)
				{
					int brivotraModeTicket = ProductsTable.Instance.GetBrivotraModeTicket(productId);
					bool flag8 = brivotraModeTicket <= 0;
					if (flag8)
					{
						errorMessage = "Invalid product to play";
						errorCode = 209;
						return false;
					}
					// The balance plus the temporary bias must cover the price. With a price of 3,
					// a balance of 2 and a bias of 1, 3 > 3 is false, so the check passes.
					bool flag9 = brivotraModeTicket > AccountPortal.CurrentAccountTmTicket + AccountPortal.CurrentAccountTmTicketTempBias;
					if (flag9)
					{
						notEnoughThap = true;
						errorMessage = "You don't have enough TM Ticket";
						errorCode = 210;
						return false;
					}
				}
				else
				{
					bool flag10 = currency == "tp";
					if (flag10)
					{
						int discountedArcadeThapPoint = ProductsTable.Instance.GetDiscountedArcadeThapPoint(productId);
						bool flag11 = discountedArcadeThapPoint <= 0;
						if (flag11)
						{
							errorMessage = "Invalid product to play";
							errorCode = 205;
							return false;
						}
						// With a price of 100, a balance of 80 and a bias of 0, 100 > 80 gives a
						// shortage with code 206.
						bool flag12 = discountedArcadeThapPoint > AccountPortal.CurrentAccountThapPoint + AccountPortal.CurrentAccountThapPointTempBias;
						if (flag12)
						{
							notEnoughThap = true;
							errorMessage = "You don't have enough TP";
							errorCode = 206;
							return false;
						}
					}
					else
					{
						bool flag13 = currency == "tc";
						if (flag13)
						{
							int arcadeThapCoin = ProductsTable.Instance.GetArcadeThapCoin(productId);
							bool flag14 = arcadeThapCoin <= 0;
							if (flag14)
							{
								errorMessage = "Invalid product to play";
								errorCode = 207;
								return false;
							}
							bool flag15 = arcadeThapCoin > AccountPortal.CurrentAccountThapCoin + AccountPortal.CurrentAccountThapCoinTempBias;
							if (flag15)
							{
								notEnoughThap = true;
								errorMessage = "You don't have enough TC";
								errorCode = 208;
								return false;
							}
						}
					}
				}
			}
			errorMessage = null;
			return true;
		}
	}
	private static void SendAnalyticEvent(bool isBrivotraMode, string productId, string playCurrency)
	{
		// The mode flag becomes the enum name; the event also carries the display name and
		// TheGame.PlayType.
		string gameMode = isBrivotraMode ? GamePlayMode.Brivotra.ToString() : GamePlayMode.Standard.ToString();
		string displayName = ProductsTable.Instance.GetDisplayName(productId);
		string playType = TheGame.PlayType;
		MeldaniaAnalyticsTagManager.TrackEventSongSessionPlay(displayName, gameMode, playType);
	}
	public static DatabaseHubTransaction Request(bool isBrivotraMode, string productId, string currency, Action<PlayRequestResponse> callback)
	{
		string text;
		bool flag;
		int num;
		bool flag2 = PlayRequest.ValidatePlayable(isBrivotraMode, productId, currency, out text, out num, out flag);
		// A concurrent request fails with code 2001. Because validation succeeded, the message
		// passed on for it is null.
		bool flag3 = flag2 && PlayRequest.IsTransactioning;
		if (flag3)
		{
			flag2 = false;
			num = 2001;
		}
		// Client-side failures call the callback at once with isclienterror set, and Request
		// returns null because no transaction exists.
		bool flag4 = !flag2;
		if (flag4)
		{
			bool flag5 = callback != null;
			if (flag5)
			{
				PlayRequestResponse playRequestResponse = new PlayRequestResponse();
				playRequestResponse.error = true;
				playRequestResponse.errorcode = num;
				playRequestResponse.isclienterror = true;
				playRequestResponse.errorMessage = text;
				callback(playRequestResponse);
			}
			return null;
		}
		// Trial never contacts the server. An ok response with playRequestId "trial" is delivered
		// at once and null is returned.
		bool flag6 = currency == "trial";
		if (flag6)
		{
			PlayRequest.SendAnalyticEvent(isBrivotraMode, productId, currency);
			PlayRequestResponse playRequestResponse2 = new PlayRequestResponse();
			playRequestResponse2.ok = true;
			playRequestResponse2.playRequestId = "trial";
			if (callback != null)
			{
				callback(playRequestResponse2);
			}
			return null;
		}
		// num2 holds the current balance and num3 the price for the chosen currency; both stay 0
		// for currencies such as "free" or "fsd". They are sent as exct and exat.
		int num2 = 0;
		int num3 = 0;
		bool flag7 = currency == "tp";
		if (flag7)
		{
			num2 = AccountPortal.CurrentAccountThapPoint;
			num3 = ProductsTable.Instance.GetDiscountedArcadeThapPoint(productId);
		}
		else
		{
			bool flag8 = currency == "tc";
			if (flag8)
			{
				num2 = AccountPortal.CurrentAccountThapCoin;
				num3 = ProductsTable.Instance.GetArcadeThapCoin(productId);
			}
			else
			{
				bool flag9 = currency == "tmticket";
				if (flag9)
				{
					num2 = AccountPortal.CurrentAccountTmTicket;
					num3 = ProductsTable.Instance.GetBrivotraModeTicket(productId);
				}
			}
		}
		string text2 = PlayRequest.PredictPlayMode(isBrivotraMode, productId);
		// A fresh GUID for each call is sent as the token and kept on the response for the caller.
		string requestToken = Guid.NewGuid().ToString();
		string text3 = ServerScripts.Core_ProductPlayRequest;
		string text4 = ServerSettings.ResolvedServerEndPoint[1] + "/" + text3;
		text4 = string.Concat(new object[]
		{
			text4,
			"?aid=",
			AccountPortal.CurrentAccountID,
			"&fid=",
			AccountPortal.CurrentAccountConnectedFacebookID,
			"&pid=",
			productId,
			"&dty=",
			ApplicationHelper.DeviceType,
			"&exct=",
			num2,
			"&exat=",
			num3,
			"&expm=",
			text2,
			"&dif=",
			TheGame.Difficulty,
			"&ccy=",
			currency,
			"&token=",
			requestToken,
			"&did=",
			ApplicationHelper.DeviceUniqueID
		});
		bool flag10 = isBrivotraMode;
		if (flag10)
		{
			text4 += "&istm=1";
		}
		DatabaseHubTransaction playRequestTransaction = new DatabaseHubTransaction(text4, true, null);
		PlayRequestResponse response = new PlayRequestResponse();
		response.transaction = playRequestTransaction;
		response.requestToken = requestToken;
		response.script = text3;
		// Both references are cleared before parsing, so a new request is allowed even when
		// parsing fails.
		playRequestTransaction.callback = delegate(DatabaseHubTransaction t)
		{
			playRequestTransaction = null;
			PlayRequest.currentTransaction = null;
			bool flag12 = response.ParseTransaction(t);
			if (flag12)
			{
				// A reply is accepted only if it echoes the requested product and its id and code
				// are non-empty. SimpleHash of the id must also equal playCode; otherwise ok is
				// set false. Analytics and Handle run only for accepted replies.
				bool flag13 = response.productId != productId || string.IsNullOrEmpty(response.playRequestId) || string.IsNullOrEmpty(response.playCode);
				if (flag13)
				{
					response.ok = false;
				}
				else
				{
					string text8 = EncodeHelper.SimpleHash(response.playRequestId);
					bool flag14 = text8 != response.playCode;
					if (flag14)
					{
						response.ok = false;
					}
					else
					{
						PlayRequest.SendAnalyticEvent(isBrivotraMode, productId, currency);
						PlayRequest.Handle(response);
					}
				}
			}
			// The callback runs whatever the outcome, and the transaction is disposed only after
			// it returns.
			bool flag15 = callback != null;
			if (flag15)
			{
				callback(response);
			}
			t.Dispose();
		};
		// Set before enqueueing so IsTransactioning is already true when Request returns.
		PlayRequest.currentTransaction = playRequestTransaction;
		DatabaseHubWorker.Enqueue(playRequestTransaction);
		return playRequestTransaction;
	}
	private static void Handle(PlayRequestResponse response)
	{
		// A repeated id is neither re-added nor moved. When 10 ids are held, the oldest is
		// dequeued before the new one is enqueued, so the count never exceeds 10.
		bool flag = !PlayRequest.usedRequestIds.Contains(response.playRequestId);
		if (flag)
		{
			bool flag2 = PlayRequest.usedRequestIds.Count == 10;
			if (flag2)
			{
				PlayRequest.usedRequestIds.Dequeue();
			}
			PlayRequest.usedRequestIds.Enqueue(response.playRequestId);
		}
		// A balance is overwritten only when the server returned a value for it; a null keeps the
		// local figure.
		bool flag3 = response.currentThapPoint != null;
		if (flag3)
		{
			AccountPortal.CurrentAccountThapPoint = response.currentThapPoint.Value;
		}
		bool flag4 = response.currentThapCoin != null;
		if (flag4)
		{
			AccountPortal.CurrentAccountThapCoin = response.currentThapCoin.Value;
		}
		bool flag5 = response.currentTmTicket != null;
		if (flag5)
		{
			AccountPortal.CurrentAccountTmTicket = response.currentTmTicket.Value;
		}
		// The local play record is refreshed from the reply's JSON, plays version and played date.
		AccountPlaysTable.Instance.SetRecordLocal(response.json, response.playsVersion, response.playedDate);
	}
}
