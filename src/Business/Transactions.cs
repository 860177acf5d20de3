/*
 * Sells and restores one in-app product through the Plugin.InAppBilling cross-platform API.
 * ShowPurchaseDialog builds a list-style alert, stores it in the customAlert field and starts
 * GetProductInfo, which writes the store's localized price into that alert when the query returns.
 * MakePurchase serves both the purchase and the restore buttons: it checks owned purchases first,
 * buys only when asked and nothing is owned, sets the app's pro and ad-pause state on success, and
 * reports the outcome in a new alert. Each billing method connects on entry and disconnects in
 * finally.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace ActivityTracker.Business
{
	public class Transactions
	{
		/// <summary>
		/// Signature check handed to the billing library: the three constants are joined in order
		/// into the single key string the library's verifier receives, and its synchronous result
		/// is wrapped in a completed task.
		/// </summary>
		public class Verify : IInAppBillingVerifyPurchase
		{
			private const string key1Xored = "<LICENSE_KEY_PART_1>";
			private const string key2Xored = "<LICENSE_KEY_PART_2>";
			private const string key3Xored = "<LICENSE_KEY_PART_3>";

			public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
			{
				return Task.FromResult(InAppBillingImplementation.InAppBillingSecurity.VerifyPurchase(key1Xored + key2Xored + key3Xored, signedData, signature));
			}

			public void XORPublicKey()
			{
			}
		}

		private string developerId = "com.zenmezo.ActivityTracker";
		private string productId = "activitytracker.unlock_pro";
		/// <summary>
		/// Shared with GetProductInfo, which updates its message, so it must be assigned before
		/// that method reaches the price update.
		/// </summary>
		Interface.CustomAlert customAlert;

		public void ShowPurchaseDialog(Context context)
		{
			var alertTitle = context.Resources.GetString(Resource.String.unlock_goal_form);
			// The literal "..." near the end is the price placeholder that GetProductInfo
			// replaces.
			var alertMessage =
				context.Resources.GetString(Resource.String.with_goal_form_you_can) + "\n\n" +
				"— " + context.Resources.GetString(Resource.String.unlimited_goal_forms) + " —\n" +
				"— " + context.Resources.GetString(Resource.String.goal_reached_trophies) + " —\n" +
				"— " + context.Resources.GetString(Resource.String.more_informtaion) + " —\n" +
				"— " + context.Resources.GetString(Resource.String.create_shortcuts) + " —\n" +
				"— " + context.Resources.GetString(Resource.String.daily_goal_progress_notifications_simple) + " —\n" +
				"— " + context.Resources.GetString(Resource.String.weekly_report) + " —\n\n" +
				context.Resources.GetString(Resource.String.for_only) + " ...!";
			customAlert = new Interface.CustomAlert(context, alertTitle, alertMessage, Interface.CustomAlertTypes.Default);
			// Called without await, so the dialog is shown right away and its message changes
			// later, once the price arrives.
			GetProductInfo(context, alertMessage, false);
			// Both buttons share MakePurchase; passing restore as true skips the buy step.
			customAlert.AddAction(context.Resources.GetString(Resource.String.purchase), () =>	{ MakePurchase(context); });
			customAlert.AddAction(context.Resources.GetString(Resource.String.restore), () =>	{ MakePurchase(context, true); });
			customAlert.AddAction(context.Resources.GetString(Resource.String.no_thanks), () =>	{});
			customAlert.Show();
		}
		
		public async Task<bool> MakePurchase(Context context, bool restore = false)
		{
			Toolkit.Log("");
			try
			{
				var connected = await CrossInAppBilling.Current.ConnectAsync();
				// This early return still runs the finally block, so the disconnect happens on
				// every path.
				if (!connected) return false;
				bool purchased = false;
				string alertTitle = "";
				string alertMessage = "";
				
				// Owned purchases are checked before any purchase, so pressing Purchase for an
				// already owned product reports a previous purchase instead of buying again.
				var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase, new Verify());
				if (purchases != null)
				{
					foreach (var purchase in purchases)
					{
						if (purchase.ProductId == productId)
						{
							alertTitle = context.Resources.GetString(Resource.String.previous_purchase);
							alertMessage = context.Resources.GetString(Resource.String.during_restore_no_goals_added);
							purchased = true;
							break;
						}	
					}	
				}
				
				if (restore && !purchased)
				{
					alertTitle = context.Resources.GetString(Resource.String.bug_report);
					alertMessage = context.Resources.GetString(Resource.String.no_previous_purchase_found);
				}
				
				if (!restore && !purchased)
				{
					// developerId is passed as the purchase's developer payload; a null result is
					// reported as a cancelled purchase.
					var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase, developerId, new Verify());
					if (purchase != null)
					{
						alertTitle = context.Resources.GetString(Resource.String.thank_you);
						alertMessage = context.Resources.GetString(Resource.String.during_restore_no_goals_added);
						purchased = true;
					}
					else
					{
						alertTitle = context.Resources.GetString(Resource.String.bug_report);
						alertMessage = context.Resources.GetString(Resource.String.purchase_cancelled);
					}
				}
				
				if (purchased)
				{
					// The broadcast reaches BroadcastCenter, which raises PauseAdsReceived for its
					// subscribers.
					AppState.Get.ProVersion = true;
					AppState.Get.PauseAds = true;
					context.SendBroadcast(new Intent("PauseAds"));
				}

				var alert = new Interface.CustomAlert(context, alertTitle, alertMessage, Interface.CustomAlertTypes.Default);
				alert.AddAction("OK", () => { });
				alert.Show();
				
				return purchased;
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				string message = purchaseEx.Message;
				// The four listed errors get fixed English messages; any other error keeps the
				// exception's own message.
				switch (purchaseEx.PurchaseError)
				{
					case PurchaseError.AppStoreUnavailable:
						message = "Currently the app store seems to be unavailble. Try again later.";
						break;
					case PurchaseError.BillingUnavailable:
						message = "Billing seems to be unavailable, please try again later.";
						break;
					case PurchaseError.PaymentInvalid:
						message = "Payment seems to be invalid, please try again.";
						break;
					case PurchaseError.PaymentNotAllowed:
						message = "Payment does not seem to be enabled/allowed, please try again.";
						break;
				}
					
				var alert = new Interface.CustomAlert(context, context.Resources.GetString(Resource.String.error_title), message, Interface.CustomAlertTypes.Default);
				alert.AddAction(context.Resources.GetString(Resource.String.ok), () => { });
				alert.Show();
				return false;
			}
			catch (Exception ex)
			{
				//Something bad has occurred, alert user
				var alert = new Interface.CustomAlert(context, context.Resources.GetString(Resource.String.error_title), ex.Message, Interface.CustomAlertTypes.Default);
				alert.AddAction(context.Resources.GetString(Resource.String.ok), () => { });
				alert.Show();
				return false;
			}
			finally
			{
				//Disconnect, it is okay if we never connected, this will never throw an exception
				await CrossInAppBilling.Current.DisconnectAsync();
			}
		}
		
		/// <summary>
		/// Returns true whenever the query succeeds, even with no matching item, and false when the
		/// connection fails or anything throws; errors are only logged.
		/// </summary>
		public async Task<bool> GetProductInfo(Context context, string alertMessage, bool showMessage)
		{
			Toolkit.Log("");
			try
			{
				var connected = await CrossInAppBilling.Current.ConnectAsync();
				if (!connected) return false;

				var items = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, new[] { productId });
				var message = "";
				// message collects the details of every returned item, but it is shown only when
				// showMessage is true.
				foreach (var item in items)
				{
					message += "Name: " + item.Name + "\n";
					message += "Description: " + item.Description + "\n";
					message += "ProductId: " + item.ProductId + "\n";
					message += "LocalizedPrice: " + item.LocalizedPrice + "\n";
					message += "CurrencyCode: " + item.CurrencyCode + "\n\n";

					if (item.ProductId == productId)
					{
						var newPrice = item.LocalizedPrice;
						// Replace changes every "..." in the text; for example, with a localized
						// price of "2,99 €" the dialog's closing " ...!" becomes " 2,99 €!".
						var newMessage = alertMessage.Replace("...", newPrice);
						customAlert.UpdateMessage(newMessage);
					}
				}

				if (showMessage)
				{
					var alert = new Interface.CustomAlert(context, "Details", message, Interface.CustomAlertTypes.Default);
					alert.AddAction("OK", () => { });
					alert.Show();
				}

				return true;
			}
			catch (Exception ex)
			{
				Toolkit.Log("Issue connecting: " + ex);
				return false;
			}
			finally
			{
				//Disconnect, it is okay if we never connected, this will never throw an exception
				await CrossInAppBilling.Current.DisconnectAsync();
			}
		}
	}
}
