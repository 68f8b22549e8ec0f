/*
 * Builds and shows an alert dialog with a title, a message and buttons chosen by MessageBoxButton,
 * reporting the choice through a callback. The positive button reports true and the negative
 * button false. The two short overloads show a single OK button with a callback that does nothing.
 */
using System;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace com.brilavan.utils
{
    public static class MessageBoxHelper
    {
        public static void Show(Context context, Action<bool> callback,
                                string messageBoxText, string caption, MessageBoxButton buttonType)
        {
            // Each call creates a new builder, so dialogs share no state.
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetTitle(caption);
            builder.SetMessage(messageBoxText);

            switch (buttonType)
            {
                case MessageBoxButton.OK:
                    // Button labels are the enum member names, so this button reads "Ok".
                    builder.SetPositiveButton(MessageBoxButtonText.Ok.ToString(), (object sender, DialogClickEventArgs e) =>
                    {
                        callback(true);
                    });
                    break;

                case MessageBoxButton.OKCancel:
                    // OKCancel adds both buttons; only OK reports true.
                    builder.SetPositiveButton(MessageBoxButtonText.Ok.ToString(), (object sender, DialogClickEventArgs e) =>
                    {
                        callback(true);
                    });
                    builder.SetNegativeButton(MessageBoxButtonText.Cancel.ToString(), (object sender, DialogClickEventArgs e) =>
                    {
                        callback(false);
                    });
                    break;

                case MessageBoxButton.YesNo:
                    // The Yes and No labels come from MessageBoxButtonText in the same way as Ok
                    // and Cancel.
                    builder.SetPositiveButton(MessageBoxButtonText.Yes.ToString(), (object sender, DialogClickEventArgs e) =>
                    {
                        callback(true);
                    });
                    builder.SetNegativeButton(MessageBoxButtonText.No.ToString(), (object sender, DialogClickEventArgs e) =>
                    {
                        callback(false);
                    });
                    break;
            }
            // Show builds and displays the dialog at once and returns without waiting for a
            // button.
            builder.Show();
        }

        public static void Show(Context context, string messageBoxText)
        {
            // An empty caption and a callback that ignores the result give a plain informational
            // dialog.
            Show(context, b => { }, messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static void Show(Context context, string messageBoxText, string caption)
        {
            Show(context, b => { }, messageBoxText, caption, MessageBoxButton.OK);
        }
    }

	public enum MessageBoxResult
	{
      None,
      OK,
      Cancel,
      Yes,
      No
	}

	/// <summary>
	/// Selects the button set used by Show.
	/// </summary>
	public enum MessageBoxButton
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel
	}

    /// <summary>
    /// Its member names are used as button captions through ToString.
    /// </summary>
    public enum MessageBoxButtonText
    {
        Ok,
        Cancel,
        Yes,
        No
    }
}
