/*
 * Base for activities that sell products through Google Play billing. FindPurchases and BuyProduct
 * each create and connect a new billing handler, do their work, then disconnect it in finally.
 * OnActivityResult passes results to the handler created most recently. Found purchases replace
 * the local licence set: AppLicences is cleared, each purchased product id is marked licensed, and
 * refreshLicenceList then redraws extentionsList when it is set. Errors are shown as short toasts.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using SaneInAppBillingHandler;
using System;
using System.Collections.Generic;
using Tides.Core.Resources;
using Tides.Core.User;
using Tides.Droid.Adapters;
using Xamarin.InAppBilling;

namespace Tides.Droid
{
    public class BaseActivity : AppCompatActivity
	{
		AndroidX.AppCompat.App.AlertDialog.Builder alertBuilder = null;
		/// <summary>
		/// Replaced on every connect. It is kept in a field so that OnActivityResult can hand the
		/// purchase flow's result back to it.
		/// </summary>
		protected SaneInAppBillingHandler.SaneInAppBillingHandler billingHandler;
		/// <summary>
		/// Not set in this class. refreshLicenceList redraws it only when both it and its adapter
		/// are non-null.
		/// </summary>
		protected ListView extentionsList;
		public virtual async System.Threading.Tasks.Task SharedExampleMethod()
		{
		}

		/// <summary>
		/// An InAppBillingException raised while connecting is only logged and not rethrown. Other
		/// exception types reach the caller.
		/// </summary>
		private async System.Threading.Tasks.Task ConnectBillingHandlerAsync()
		{
			billingHandler = new SaneInAppBillingHandler.SaneInAppBillingHandler(this, "YOUR_GOOGLE_PLAY_LICENSE_KEY");

			try
			{
				await billingHandler.Connect();
				Console.Write("***Find Purchases: Successfully connected to google billing ****   ");
			}
			catch (SaneInAppBillingHandler.InAppBillingException ex)
			{
				Console.Write("Find Purchases: Failed to connect to google billing - {0}", ex.Message);
			}
		}

		protected async System.Threading.Tasks.Task FindPurchases()
		{
			Console.WriteLine("Purchases: FindPurchases called");

			await ConnectBillingHandlerAsync();
			if (billingHandler == null)
			{
				Console.WriteLine("Purchases: billingHandler not connected");
				showCouldNotConnectToGooglePlayError();
				return;
			}

			try
			{
				var purchases = await billingHandler.GetPurchases(ItemType.Product);

				// Clearing before re-adding makes the licences match exactly what Google Play
				// reports, so a product no longer owned loses its licence.
				AppLicences.ClearLicences();
				foreach (var purchase in purchases)
				{
					AppLicences.ChangeLicenceStatus(purchase.ProductId, true);
				}

				Console.WriteLine("Purchases: found {0} purchase(s)", purchases.Count);
			}
			catch (Exception exp)
			{
				showCouldNotConnectToGooglePlayError();
				Console.WriteLine("Purchases: GetPurchases error - " + exp.Message);
			}
			finally
			{
				// Runs on both success and failure, so each connect is paired with a disconnect.
				billingHandler.Disconnect();
			}
		}


		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			Console.Write("*** HandleActivityResult was called resultCode: {0} ***", resultCode);

			// The handler is null until the first connect, so results that arrive before then go
			// no further than the base class.
			if (billingHandler != null)
			{
				billingHandler.HandleActivityResult(requestCode, resultCode, data);
			}
		}

		protected async System.Threading.Tasks.Task BuyProduct(string productID)
		{
			Console.WriteLine("Purchases: BuyProduct called");

			await ConnectBillingHandlerAsync();
			if (billingHandler == null)
			{
				Console.WriteLine("Purchases: billingHandler not connected");
				showCouldNotConnectToGooglePlayError();
				return;
			}

			try
			{
				var products = await billingHandler.QueryInventory(new List<string>() { "android.test.purchased" }, ItemType.Product);
				products = await billingHandler.QueryInventory(new List<string>() { productID }, ItemType.Product);

				// An empty result means the store does not know the id. The throw lands in the
				// catch below, which shows the Google Play error.
				if(products.Count == 0)
					throw new Exception(String.Format("Purchases: Product not found", productID));

				var product = products[0];
				Console.WriteLine("Purchases: calling billingHandler.BuyProduct, product id: {0}", product.ProductId);
				var result = await billingHandler.BuyProduct(product);
				Console.WriteLine("Purchases: BuyProduct received result {0}", result);

				switch (result)
				{
					// 0 = instant purchase, 7 = already owned
					case 0:
					case 7:
						Android.Widget.Toast.MakeText(this, productID.ToString() + " " + AppResources.purchased, ToastLength.Short).Show();
						// Reloads licences so the bought product counts as licensed and the
						// extension list redraws.
						refreshLicenceList();
						break;
					default:
						showCouldNotConnectToGooglePlayError();
						break;
				}
			}
			catch (Exception exp)
			{
				showCouldNotConnectToGooglePlayError();
				Console.WriteLine("Purchases: BuyProduct error - " + exp.Message);
			}
			finally
			{
				billingHandler.Disconnect();
			}
		}

		protected async void refreshLicenceList()
		{
			var purchases = await billingHandler.GetPurchases(ItemType.Product);

			AppLicences.ClearLicences();
			foreach (var purchase in purchases)
			{
				AppLicences.ChangeLicenceStatus(purchase.ProductId, true);
			}

			if (extentionsList != null && extentionsList.Adapter != null)
			{
				var ela = (ExtensionListAdapter)extentionsList.Adapter;
				if (ela != null)
					ela.refreshView();
			}
		}

		protected void showErrorMessage(string title, string message)
		{
			// Title and message are joined as "title - message" in a single short toast.
			Android.Widget.Toast.MakeText(this, string.Format("{0} - {1}", title, message), ToastLength.Short).Show();
		}

		protected virtual void showCouldNotConnectToGooglePlayError()
		{
			var messageDetail = AppResources.googlePlayErrorText;
			showErrorMessage(AppResources.googlePlayErrorTitle, messageDetail);
        }

		protected virtual void showGenericErrorMessage()
		{
			showErrorMessage(AppResources.genericErrorTitle, AppResources.genericErrorText);
		}

		protected virtual void showPurchasingError(Plugin.InAppBilling.InAppBillingPurchaseException purchaseEx)
		{
			try
			{
				alertBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.DalnebexAlertTheme);

				var cType = purchaseEx.PurchaseError.GetType();
				// When the user cancelled, nothing is shown at all.
				if (purchaseEx.PurchaseError == Plugin.InAppBilling.PurchaseError.UserCancelled)
				{
					return;
				}

				alertBuilder.SetTitle(AppResources.inAppPurchaseErrorTitle);
				alertBuilder.SetMessage(AppResources.inAppPurchaseErrorText);
				alertBuilder.SetIcon(Resource.Drawable.tides_icon_main);
				alertBuilder.SetNeutralButton(AppResources.ok, delegate { });

				var transaction = this.FragmentManager.BeginTransaction();
				// Any fragment already tagged "dialog" is removed in the same transaction, so the
				// new dialog replaces it rather than stacking on top of it.
				var prev = this.FragmentManager.FindFragmentByTag("dialog");
				if (prev != null)
				{
					transaction.Remove(prev);
				}
				transaction.AddToBackStack(null);

				TidesAlertDialogFragment dialogFragment = TidesAlertDialogFragment.NewInstance(null);
				// No dialog is shown while the activity is finishing.
				if (!this.IsFinishing)
				{
					dialogFragment.Show(transaction, "dialog");
				}
			}
			catch
			{ }
		}
	}
}
