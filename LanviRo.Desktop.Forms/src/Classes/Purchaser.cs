/*
 * Runs a store purchase. It may ask the user to confirm, then reports Purchasing and executes a
 * PCom command on a thread pool thread. Handlers are attached before the command starts and
 * detached when it completes, fails or is canceled. On success every returned playlist track is
 * handed to PurchaseManager for download, with album progress set up first. On failure or cancel
 * the item goes back to NotPurchased, and known error codes get an explanatory dialog.
 */
using System;
using System.Globalization;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure.Themes;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using PCom = LanviRo.Infrastructure.Themes.PCom;

namespace LanviRo.Desktop.Classes
{
	internal class Purchaser
	{
		/// <summary>
		/// Opened in the browser when a purchase fails for lack of a default card and the user
		/// chooses to go there.
		/// </summary>
		private const string updateAccountUri = @"https://www.amazon.com/gp/css/account/cards/view.html/ref=ya_T10_30?ie=UTF8&viewID=addCard";
		private readonly PurchaseManager purchaseManager;
		private readonly IUserPreferencesModel preferencesModel = DtModel.Instance.UserPreferences;

		internal Purchaser(PurchaseManager purchaseManager)
		{
			this.purchaseManager = purchaseManager;
		}

		public void P(ThemeManager.IStoreItem storeItem, string did, string t)
		{
			// Free items, and users who turned confirmation off, go straight to purchase. Right in
			// the dialog means cancel and returns with no state change.
			if (!storeItem.IsFree && !PurchaseWithoutConfirmation)
			{
				if (ShowPurchaseConfirmationDialog(storeItem) == BiState.Right)
				{
					return;
				}
			}
			var purchasedItemId = storeItem.ASIN;
			bool isTrack = storeItem is ThemeManager.Track;
			purchaseManager.UpdatePurchase(purchasedItemId, PurchaseTransactionState.Purchasing, isTrack);
			var pCom = new PCom(storeItem, did, t);
			// Handlers are attached before the work is queued, so a command that finishes quickly
			// cannot raise events nobody hears.
			Register(pCom);
			System.Threading.ThreadPool.QueueUserWorkItem(state => pCom.Execute());
		}

		private void Register(PCom pCom)
		{
			pCom.Completed += pCom_Completed;
			pCom.CommandError += pCom_CommandError;
			pCom.Canceled += pCom_Canceled;
		}

		private void Unregister(PCom pCom)
		{
			pCom.Completed -= pCom_Completed;
			pCom.CommandError -= pCom_CommandError;
			pCom.Canceled -= pCom_Canceled;
		}

		void pCom_CommandError(object sender, Infrastructure.ExceptionEventArgs e)
		{
			var pCom = (PCom)sender;
			Unregister(pCom);
			purchaseManager.UpdatePurchase(pCom.StoreItem.ASIN, PurchaseTransactionState.NotPurchased, pCom.StoreItem is ThemeManager.Track);
			DTInject.Kernel.Get<IErrorLog>().WriteMessage("Failed to complete purchase: " + e.Exception.Message);

			DTInject.Kernel.Get<IMainFormView>();
			// With no error code, only the log entry and the NotPurchased state remain, and no
			// dialog is shown.
			if (!string.IsNullOrEmpty(pCom.ErrorCode))
			{
				string message;
				string title = Resources.MusicStorePurchaseFailedTitle;
				// Error codes are matched by substring in this order; the first match wins, and
				// any other code gets the generic failure dialog.
				if (pCom.ErrorCode.Contains("noDefaultCreditCard"))
				{
					message = Resources.MusicStoreUpdateAccount;
					title = Resources.MusicStoreUpdateAccountCaption;
					if (CommonDesktopFunctions.ShowActionDialog(title, message, Resources.GoToAmazonCaption))
					{
						CommonFunctions.OpenBrowser(updateAccountUri);
					}
				}
				else if (pCom.ErrorCode.Contains("failedToChargeCustomer"))
				{
					message = Resources.MusicStorePurchaseFailedCannotCharge;
					// The extra sentence is chosen from the exception message text, not from the
					// error code.
					if (e.Exception.Message.Contains("Non-allowed country code"))
					{
						message = message + Resources.MusicStorePurchaseFailedBillingAddressInUSRequired;
					}
					else if (e.Exception.Message.Contains("Enum::INVALID_ADDRESS"))
					{
						message = message + Resources.MusicStorePurchaseFailedBillingAddressInvalid;
					}
					CommonDesktopFunctions.ShowOneButtonDialog(title, message, Resources.OKCaption);
				}
				else if (pCom.ErrorCode.Contains("invalidDeviceToken"))
				{
					message = string.Format(CultureInfo.CurrentUICulture, Resources.MusicStorePurchaseFailedSignInInvalid, pCom.StoreItem.Title);
					CommonDesktopFunctions.ShowOneButtonDialog(title, message, Resources.OKCaption);
				}
				else
				{
					CommonDesktopFunctions.ShowOneButtonDialog(Resources.MusicStorePurchaseFailedTitle,
															   Resources.MusicStorePurchaseFailedAmazonInternalError,
															   Resources.OKCaption);
				}
			}
		}

		void pCom_Completed(object sender, System.EventArgs e)
		{
			var pCom = (PCom)sender;
			Unregister(pCom);
			// Album progress is registered before any track download starts, so the first finished
			// track finds its entry. Every track is passed the store item's ASIN rather than an id
			// of its own.
			if (pCom.XspfPlaylist.Tracks.Count > 0 && pCom.StoreItem is ThemeManager.Album)
			{
				ThemeManager.Album album = (ThemeManager.Album)pCom.StoreItem;
				purchaseManager.StartAlbumDownload(album, pCom.XspfPlaylist.Tracks.Count);
			}
			foreach (XspfTrack track in pCom.XspfPlaylist.Tracks)
			{
				purchaseManager.DownloadTrack(pCom.StoreItem.ASIN, track);
			}
		}

		void pCom_Canceled(object sender, EventArgs e)
		{
			var pCom = (PCom)sender;
			Unregister(pCom);
			purchaseManager.UpdatePurchase(pCom.StoreItem.ASIN, PurchaseTransactionState.NotPurchased, pCom.StoreItem is ThemeManager.Track);
		}

		private BiState ShowPurchaseConfirmationDialog(ThemeManager.IStoreItem storeItem)
		{
			var dialog = new TwoButtonDialog(string.Format(Resources.StorePurchaseConfirmationMessage, storeItem.Title),
											 string.Format(Resources.StorePurchaseConfirmationInstructions, storeItem.Price),
											 Resources.StoreBuyCaption,
											 Resources.CancelCaption,
											 Resources.DoNotShowThisMessageAgainPrompt);
			dialog.OptionSelected += OnOptionSelected;
			var lb = new LightBox(DTInject.Kernel.Get<IMainFormView>());
			// Only Left (buy) and Right (cancel) are expected. Any other result throws.
			TriState result = lb.ShowLightBox(dialog, dialog.btnLeft, dialog.btnRight);
			switch (result)
			{
				case TriState.Left:
					return BiState.Left;
				case TriState.Right:
					return BiState.Right;
				default:
					throw new NotSupportedException();
			}
		}

		private void OnOptionSelected(object sender, EventArgs e)
		{
			var dialog = (TwoButtonDialog)sender;
			// Saves OptionChecked to preferences whenever OptionSelected is raised, whichever
			// button then closes the dialog.
			PurchaseWithoutConfirmation = dialog.OptionChecked;
		}

		private bool PurchaseWithoutConfirmation
		{
			get
			{
				return preferencesModel.PurchaseWithoutConfirmation;
			}
			set
			{
				preferencesModel.PurchaseWithoutConfirmation = value;
				// Each set is written to preferences right away.
				preferencesModel.SaveAndNotifyIfDirty();
			}
		}
	}
}
