// Kept by hand: the app is built without the Android build tools, so this file is
// not regenerated. Every id, layout, menu, string, drawable and array that the code
// or the resources name must be listed here, with a value distinct from the others.

[assembly: global::Android.Runtime.ResourceDesignerAttribute("com.brilavan.nuclearplants.Resource", IsApplication = true)]

namespace com.brilavan.nuclearplants
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int ic_menu = 2130837504;
			public const int Icon = 2130837505;
			public const int location_1 = 2130837506;
			public const int location_2 = 2130837507;
			public const int qtable = 2130837508;
		}

		public partial class Id
		{
			public const int browser = 2131361792;
			public const int content_frame = 2131361793;
			public const int drawerLayout = 2131361794;
			public const int frameContent = 2131361795;
			public const int InfoWindowText = 2131361796;
			public const int InfoWindowTitle = 2131361797;
			public const int labelVersionNumber = 2131361798;
			public const int linearLayoutDetails = 2131361799;
			public const int locate_button = 2131361800;
			public const int mainmoreappsclick = 2131361801;
			public const int map = 2131361802;
			public const int map_layout_to_add_ads = 2131361803;
			public const int menu_settings = 2131361804;
			public const int moreAppsList = 2131361805;
			public const int nav_about = 2131361806;
			public const int nav_map = 2131361807;
			public const int nav_search = 2131361808;
			public const int navigationView = 2131361809;
			public const int searchList = 2131361810;
			public const int searchText = 2131361811;
			public const int toolbar = 2131361812;
		}

		public partial class Layout
		{
			public const int AboutView = 2130903040;
			public const int AndroidOptions = 2130903041;
			public const int custom_info_window = 2130903042;
			public const int DetailsView = 2130903043;
			public const int Main = 2130903044;
			public const int MapViewLayout = 2130903045;
			public const int MoreAppsView = 2130903046;
			public const int SearchView = 2130903047;
			public const int SettingsView = 2130903048;
		}

		public partial class Menu
		{
			public const int actions_map = 2131623936;
			public const int LocateMenu = 2131623937;
			public const int nav_menu = 2131623938;
		}

		public partial class String
		{
			public const int aboutTitle = 2131492864;
			public const int aboutVersion = 2131492865;
			public const int app_name = 2131492866;
			public const int AppAndroid = 2131492867;
			public const int detailsActionBarTitleBrowser = 2131492868;
			public const int detailsActionBarTitleLocate = 2131492869;
			public const int GoogleMapsName = 2131492870;
			public const int info = 2131492871;
			public const int magnitude = 2131492872;
			public const int MainViewTitleFormat = 2131492873;
			public const int MapTypeHybridTitle = 2131492874;
			public const int MapTypeSatelliteTitle = 2131492875;
			public const int menu_about = 2131492876;
			public const int menu_map = 2131492877;
			public const int menu_search = 2131492878;
			public const int more_info = 2131492879;
			public const int moreAppsTitle = 2131492880;
			public const int num_reactors_power = 2131492881;
			public const int pref_map_type = 2131492882;
			public const int pref_rate_it = 2131492883;
			public const int pref_send_feedback = 2131492884;
			public const int pref_show_boundaries = 2131492885;
			public const int pref_show_earthquakes = 2131492886;
			public const int quake_time = 2131492887;
			public const int recent = 2131492888;
			public const int RemoveAdsTitle = 2131492889;
			public const int settings = 2131492890;
		}

		public partial class Array
		{
			public const int map_type_names = 2131558400;
			public const int map_type_values = 2131558401;
		}
	}
}
