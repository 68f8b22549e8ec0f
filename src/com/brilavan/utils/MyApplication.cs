using System;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace com.brilavan.utils
{
	/// <summary>
	/// The app's Application class. AppContext is set when Android creates it, so helpers can reach
	/// a context without an activity.
	/// </summary>
	[Application]
	public class MyApplication : Application
	{
		public static Context AppContext { get; private set; }

		public MyApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			AppContext = ApplicationContext;
		}
	}
}
