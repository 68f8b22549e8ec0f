/*
 * Checks a remote service for a nag message and shows it in a dialog. ShowNagMessageIfAvailable
 * rewrites the stored check date, then queries the service on a thread-pool thread. A non-null
 * reply goes to DisplayNagMessage, which switches to the UI thread and shows a message box. If the
 * user accepts and the link is http or https, it opens in a browser. Both steps share the activity
 * held in a static field.
 */
using System;
using System.Threading;
using BrilaVan.Marketing;
using Android.App;
using Android.Views;
using Android.Text;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Android.Support.V7.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Net;
using Android.Webkit;
using Android.Gms.Ads;


namespace com.brilavan.utils
{
  public class NagMessageHelper
	{
		const string LAST_CHECKED_DATE = "Last Checked Nag Message Date";

		static Activity _context = null;

		public NagMessageHelper ()
		{
		}

		public static void ShowNagMessageIfAvailable(string applicationId, Activity context)
		{
			_context = context;

			// Get last time it was displayed
			try
			{
				string strLastDisplayedDate = Setting.GetSetting (LAST_CHECKED_DATE);
				// With no stored date the current time is sent; if parsing fails, TryParse leaves
				// DateTime.MinValue.
				DateTime dtLastDisplayedDate = DateTime.Now;
				if (strLastDisplayedDate != null) {
					// The new date is saved before the request and without a time of day, so a
					// failed request still moves it forward.
					DateTime.TryParse (strLastDisplayedDate, out dtLastDisplayedDate);
				}

				// Update/Store the new last check date
				Setting.SetSetting (LAST_CHECKED_DATE, DateTime.Now.ToString("dd MMM yyyy"));

				// Check if there are any messages to display to the user
				ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object notUsed)
					{
						// This blocks the worker thread until the request ends, and null covers
						// both failure and no message.
						var nagMessage = NagMessageServiceHelper.GetNagMessageRest(applicationId, dtLastDisplayedDate);
						if (nagMessage != null) {
							DisplayNagMessage (nagMessage.Url, nagMessage.Message);
						}
						else {
							// no nag messages.
						}
					}));
			}
			catch(Exception)
			{
			}
		}

		static bool IsWebLink(Android.Net.Uri uri)
		{
			// A null URI gives a null scheme, which matches neither string, so the result is
			// false.
			var scheme = uri == null ? null : uri.Scheme;
			return string.Equals(scheme, "http", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(scheme, "https", StringComparison.OrdinalIgnoreCase);
		}

		static void DisplayNagMessage(string link, string message)
		{
			// This runs on a pool thread, so the dialog work must be posted to the UI thread.
			_context.RunOnUiThread(() => {

				Flurry.Analytics.FlurryAgent.LogEvent("Displayed nag message");

				// Display Nag Message on UI thread
				Action<bool> MessageBoxCallback = delegate(bool flag) {
					if (flag) {
						// cancel would have returned false
						if (string.IsNullOrEmpty(link)) {
							return;
						}
						var uri = Android.Net.Uri.Parse(link.Trim());
						// Links with any other scheme are dropped silently.
						if (!IsWebLink(uri)) {
							return;
						}
						var intent = new Intent(Intent.ActionView, uri);
						intent.AddCategory(Intent.CategoryBrowsable);
						_context.StartActivity(intent);

						Flurry.Analytics.FlurryAgent.LogEvent("Went to nag message URL");
					}
					else {
						// user canceled
						Flurry.Analytics.FlurryAgent.LogEvent("Did not go to nag message URL");
					}
				};

				// Without a link only OK is offered, and the callback then returns early.
				if (!String.IsNullOrEmpty(link)) {
					// Show message box with link
					MessageBoxHelper.Show(_context, MessageBoxCallback, message, string.Empty, MessageBoxButton.OKCancel);
				}
				else {
					// Show message box without link
					MessageBoxHelper.Show(_context, MessageBoxCallback, message, string.Empty, MessageBoxButton.OK);
				}
			});
		}
	}
}
