using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using NuclearPlants;

namespace com.brilavan.nuclearplants
{
	/// <summary>
	/// Lists the plants whose names hold the typed text. A tapped plant opens in DetailsActivity;
	/// after Locate there, coming back here shows the map at that plant.
	/// </summary>
	public class SearchFragment : Android.Support.V4.App.Fragment
	{
		List<Nuclear> _found = new List<Nuclear>();

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			Activity.Title = Resources.GetString(Resource.String.menu_search);
			View view = inflater.Inflate(Resource.Layout.SearchView, null);

			ListView list = view.FindViewById<ListView>(Resource.Id.searchList);
			EditText text = view.FindViewById<EditText>(Resource.Id.searchText);
			text.TextChanged += (sender, e) => ShowPlants(list, text.Text);
			list.ItemClick += (sender, e) => OpenDetails(_found[e.Position]);
			ShowPlants(list, string.Empty);
			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			if (MapFragment.LocationToSelect != null)
			{
				((HomeView)Activity).ListItemClicked(0);
			}
		}

		void ShowPlants(ListView list, string text)
		{
			if (NuclearRepository.Nuclear == null)
			{
				NuclearRepository.LoadFromDatabase();
			}
			_found = NuclearRepository.Nuclear.Where(n => n.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
			list.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleListItem1, _found.Select(n => n.Name).ToList());
		}

		void OpenDetails(Nuclear plant)
		{
			// DetailsActivity locates Location on the map when it is given no page.
			DetailsActivity.Location = plant;
			var intent = new Intent(Activity, typeof(DetailsActivity));
			intent.PutExtra("Url", plant.URL);
			StartActivity(intent);
		}
	}
}
