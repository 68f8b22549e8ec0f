using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using BrilaVan.Marketing;

namespace com.brilavan.nuclearplants
{
	/// <summary>
	/// Lists the maker's other apps from the web service; a row opens that app's link.
	/// </summary>
	[Activity(Label = "@string/moreAppsTitle", ParentActivity = typeof(HomeView))]
	public class MoreAppsActivity : BaseActivity
	{
		NagMessageContract.AppInfo[] _apps = new NagMessageContract.AppInfo[0];

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.MoreAppsView;
			}
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			ListView list = FindViewById<ListView>(Resource.Id.moreAppsList);
			list.ItemClick += (sender, e) =>
			{
				StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(_apps[e.Position].Url)));
			};

			// The request blocks, so it runs off the UI thread.
			ThreadPool.QueueUserWorkItem(state =>
			{
				var apps = NagMessageServiceHelper.GetMoreAppsRest(HomeView.ApplicationId) ?? new NagMessageContract.AppInfo[0];
				RunOnUiThread(() =>
				{
					_apps = apps;
					list.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, apps.Select(a => a.Name).ToList());
				});
			});
		}
	}
}
