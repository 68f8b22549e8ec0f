using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace com.brilavan.utils
{
	/// <summary>
	/// None means no choice was made.
	/// </summary>
	public enum MessageBoxResult
	{
      None,
      OK,
      Cancel,
      Yes,
      No
	}

	public enum MessageBoxButton
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel
	}

    /// <summary>
    /// Keys for button captions, separate from the results they return.
    /// </summary>
    public enum MessageBoxButtonText
    {
        Ok,
        Cancel,
        Yes,
        No
    }
}
