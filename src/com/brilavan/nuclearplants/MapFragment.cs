/*
 * Shows a map of nuclear plants, and on request recent earthquakes and plate boundaries, inside a
 * retained support fragment. OnCreateView requests the map asynchronously; OnMapReady then sets up
 * the map, restores the camera and calls LoadMarkers, which adds plant markers with two circles
 * each, quake markers and boundary polylines. Plant data, marker options, boundary shapes, the
 * pending plant selection and the last camera position are static, so they are built once per
 * process and shared by every instance. OnPause stores the camera and removes the map event
 * handlers, and OnResume adds the handlers again and reapplies the map type and overlay
 * preferences.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Flurry.Analytics;
using Java.Lang;
using NuclearPlants;
using OzQuake;
using Volcanoes;
using com.brilavan.utils;
using System.Globalization;

namespace com.brilavan.nuclearplants
{
    public class MapFragment : Android.Support.V4.App.Fragment, IOnMapReadyCallback
    {
        /// <summary>
        /// Null until OnMapReady runs, which is why OnResume and SetMapType check it before using
        /// the map.
        /// </summary>
        GoogleMap map;
        /// <summary>
        /// Set on every OnCreateView, so Instance returns the fragment that most recently created
        /// its view.
        /// </summary>
        static MapFragment _instance; 
        /// <summary>
        /// This key and the next name entries in Setting storage; MapCameraChanged writes both on
        /// each camera move, and OnMapReady reads them when no static camera position exists yet.
        /// </summary>
        const string CurrentLocationCoordinates = "CurrentLocationCoordinates";
        const string CurrentLocationZoom = "CurrentLocationZoom";
        /// <summary>
        /// Static pending selection shared by every instance; LoadAllNuclear acts on it and
        /// SelectLocationByName clears it.
        /// </summary>
        static Nuclear _locationToSelect = null;

        public MapFragment() : base()
        {
            // This call ensures that the fragment is not destroyed when the 
            // configuration of the underlying activity changes.    
            RetainInstance = true;
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            map = googleMap;
            // A new map holds none of the plant markers kept from an earlier map.
            nuclearMarkers.Clear();
            // Shows the device's location layer on the map; MyLocationButtonClick reads
            // map.MyLocation from it.
            map.MyLocationEnabled = true;
            map.SetInfoWindowAdapter(new CustomInfoWindowAdapter(this));
            map.UiSettings.CompassEnabled = true;
            map.UiSettings.ZoomControlsEnabled = true;
            map.UiSettings.ZoomGesturesEnabled = true;

            if (map != null)
            {
                map.MyLocationButtonClick += this.MyLocationButtonClick;
                map.CameraChange += this.MapCameraChanged;
                map.InfoWindowClick += this.InfoWindowClicked;
            }


            // cp is static and is set by OnPause or by a plant selection, so the saved settings
            // are read only when no camera has been kept yet in this process.
            if (cp == null)
            {
                // Defaults used when neither saved coordinates nor a saved zoom can be parsed.
                double lat = 37.797865, lon = -122.402526;
                float zoom = 6f;
                // Parsing with a fixed en-US culture matches the format MapCameraChanged writes,
                // so '.' is read as the decimal separator whatever the device locale.
                CultureInfo number_format = new CultureInfo("en-US");
                var latlongsetting = Setting.GetSetting(CurrentLocationCoordinates);
                if (latlongsetting != null)
                {

                    string item = latlongsetting.ToString();
                    // Stored as "lat;lon", so "37.8;-122.4" splits into "37.8" and "-122.4"; a
                    // part that fails to parse leaves its default in place.
                    string[] coordinates = item.Split(';');
                    double res;
                    if (double.TryParse(coordinates[0], NumberStyles.Any, number_format, out res))
                    {
                        lat = res;
                    }
                    if (double.TryParse(coordinates[1], NumberStyles.Any, number_format, out res))
                    {
                        lon = res;
                    }
                }
                var zoomsetting = Setting.GetSetting(CurrentLocationZoom);
                float zoomValue = 0;
                // GetSetting returns null when no zoom has been saved, and TryParse then returns
                // false, so the zoom stays at 6.
                if (float.TryParse(zoomsetting, NumberStyles.Any, number_format, out zoomValue))
                {
                    zoom = zoomValue;
                }


                LatLng l = new LatLng(lat, lon);
                CameraPosition.Builder b = CameraPosition.InvokeBuilder();


                b.Target(l);
                b.Zoom(zoom);
                cp = b.Build();
            }

            // The jump is not animated, so the map opens directly at the restored position.
            map.MoveCamera(CameraUpdateFactory.NewCameraPosition(cp));
            SetMapType();
            // Markers are loaded only after the map type is set; plant markers go on this map
            // because nuclearMarkers was cleared above.
            LoadMarkers();

            if (LocationHelper.IsLocationEnabled())
            {
                LatLng v = LocationHelper.GetCurrentLocation();
            }
        }

        private void SetMapType()
        {
            Android.Content.ISharedPreferences myprefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            // An empty default falls through to the default case, which keeps the normal map type.
            string type = myprefs.GetString("map_type", string.Empty);

            var t = GoogleMap.MapTypeNormal;
            switch (type)
            {
                case "Normal":
                    t = GoogleMap.MapTypeNormal;  
                    break;
                case "Satellite":
                    t = GoogleMap.MapTypeHybrid;
                    break;
                case "Hybrid":
                    t = GoogleMap.MapTypeHybrid;
                    break;
                default:
                    break;
            }
            if (map != null)
            {
                map.MapType = t;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Options menu items come from OnCreateOptionsMenu, which runs only because
            // HasOptionsMenu is set here.
            Activity.Title = Resources.GetString(Resource.String.menu_map);
            HasOptionsMenu = true;
            View v = inflater.Inflate(Resource.Layout.MapViewLayout, null);

            SupportMapFragment mapFragment = (SupportMapFragment)ChildFragmentManager.FindFragmentById(Resource.Id.map);
            // OnMapReady is called later on the UI thread with the map; until then map stays null.
            mapFragment.GetMapAsync(this);

            _instance = this;
            // The ad banner is added only for users without the ad-free purchase; HideAds hides
            // the container if the purchase happens later.
            if (!SettingsActivity.IsAdFreeItemPurchased())
            {
                LinearLayout adView = v.FindViewById<LinearLayout>(Resource.Id.map_layout_to_add_ads);
                AdMobHelper.StartAdMob(adView, Activity);
            }

            return v;
        }

        public void HideAds()
        {
            // Returns when the fragment is not attached, because the container is looked up
            // through the Activity.
            if (this == null || this.Activity == null)
                return;

            if (SettingsActivity.IsAdFreeItemPurchased())
            {
                LinearLayout adView = Activity.FindViewById<LinearLayout>(Resource.Id.map_layout_to_add_ads);
                // Gone also frees the container's layout space, not just its drawing.
                adView.Visibility = ViewStates.Gone;
                FlurryAgent.LogEvent("Hiding Ads");
            }
        }

        public static MapFragment Instance
        {
            get { return _instance; }
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.actions_map, menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;
            switch (itemId)
            {
                // Only the settings item is handled here; any other item goes to the base
                // implementation.
                case Resource.Id.menu_settings:
                    {
                        var intent = new Intent(Activity, typeof(SettingsActivity));
                        StartActivity(intent);
                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        void LoadMarkers()
        {
            // Plants first, then quakes and boundaries; the last two change the map only when
            // their preference differs from the state last applied.
            LoadAllNuclear();
            LoadRecentQuakes();
            LoadBoundaries();
        }
        public override void OnResume()
        {
            base.OnResume();
            this.HideAds();
            // Before the map is ready there is nothing to update; OnMapReady does the loading once
            // the map arrives.
            if (this.Activity == null || map == null)
                return;
            // Preferences are read again because they may have been changed in SettingsActivity
            // while this fragment was paused.
            SetMapType();
            LoadMarkers();

            if (map != null)
            {
                map.MyLocationButtonClick += this.MyLocationButtonClick;
                map.CameraChange += this.MapCameraChanged;
                map.InfoWindowClick += this.InfoWindowClicked;
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            if (map != null)
            {
                // Saving the camera into the static cp makes the next OnMapReady in this process
                // restore this exact view instead of the stored settings.
                cp = map.CameraPosition;
                map.MyLocationButtonClick -= this.MyLocationButtonClick;
                map.CameraChange -= this.MapCameraChanged;
                map.InfoWindowClick -= this.InfoWindowClicked;
            }
        }

        
        /// <summary>
        /// Last applied quake state; since it starts false, nothing is loaded until the
        /// show_earthquakes preference is true.
        /// </summary>
        bool prevShowQuakes = false;
        /// <summary>
        /// Marker options are static and are built once per process. Plant markers are added to
        /// each map once.
        /// </summary>
        static List<MarkerOptions> nuclearMarkerOptions = null;
        /// <summary>
        /// Quake markers belong to this instance and are kept while hidden, so showing them again
        /// needs no new fetch.
        /// </summary>
        List<Marker> quakeMarkers = new List<Marker>();
        List<Marker> nuclearMarkers = new List<Marker>();
        public static List<QuakeInfo> RecentQuakes;
        /// <summary>
        /// Plant list loaded from the database once per process and reused by every later
        /// LoadAllNuclear call.
        /// </summary>
        static List<Nuclear> locations = null;

        /// <summary>
        /// CAll this method before showing a map 
        /// </summary>
        /// <param name="v"></param>
        public void Locate(Nuclear v)
        {
            // A null plant is ignored, so an earlier pending selection is kept.
            if (v == null)
                return;

            // Only stored here; the camera move and info window happen the next time
            // LoadAllNuclear runs.
            _locationToSelect = v;
        }


        public static Nuclear LocationToSelect
        {
            get
            {
                return _locationToSelect;
            }
            set
            {
                _locationToSelect = value;
            }
        }

        /// <summary>
        /// Finds the first plant marker whose title equals the pending plant's name and opens its
        /// info window; the selection is cleared whether or not a marker matched. The caller checks
        /// that _locationToSelect is not null.
        /// </summary>
        private void SelectLocationByName()
        {
            //! this should be called only AFTER we know markers are initialized 
            Marker activeItem = nuclearMarkers.Where(e => e.Title == _locationToSelect.Name).FirstOrDefault();
            if (activeItem != null)
                activeItem.ShowInfoWindow();
            _locationToSelect = null;

        }

        private void MyLocationButtonClick(object sender, GoogleMap.MyLocationButtonClickEventArgs args)
        {
            LatLng coord = null;
            // The map's own location layer is tried first; without a fix, the last known location
            // from the location service is used.
            if (map.MyLocation != null)
            {
                coord = new LatLng(map.MyLocation.Latitude, map.MyLocation.Longitude);
            }
            else
            {
                coord = LocationHelper.GetCurrentLocation();

            }

            if (coord != null)
            {
                // NewLatLng changes only the target, so the current zoom is kept.
                map.MoveCamera(CameraUpdateFactory.NewLatLng(coord));
            }
        }

        private void MapCameraChanged(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            CultureInfo number_format = new CultureInfo("en-US");
            var location = map.CameraPosition.Target;
            // Stored as "lat;lon" in en-US format, the same form OnMapReady parses.
            string locationKey = location.Latitude.ToString(number_format) + ';' + location.Longitude.ToString(number_format);
            // Runs on every camera change, so the stored position always follows the latest view.
            Setting.SetSetting(CurrentLocationCoordinates, locationKey);

            var zoom = map.CameraPosition.Zoom;
            Setting.SetSetting(CurrentLocationZoom, zoom.ToString(number_format));

        }

        private void InfoWindowClicked(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            string name = e.Marker.Title;
            // Only a marker whose title names a plant with a non-empty URL opens the details
            // screen; for any other marker the click does nothing.
            string url = GetLocationUrl(name);

            if (!string.IsNullOrEmpty(url))
            {
                var intent = new Intent(Activity, typeof(DetailsActivity));
                intent.PutExtra("Url", url);
                StartActivity(intent);
                FlurryAgent.LogEvent("Opened Details screen");
            }
        }
        private string GetLocationUrl(string name)
        {
            // The first plant returned for the name supplies the URL; if none is found the result
            // is null.
            Nuclear location = NuclearRepository.GetLocationByName(name).FirstOrDefault();
            if (location != null)
                return location.URL;
            return null;
        }
        void LoadRecentQuakes()
        {
            // Acts only when the preference differs from the state last applied, so repeated
            // resumes with an unchanged setting do no work.
            if (prevShowQuakes == ShowRecentQuakes)
                return;

            if (!ShowRecentQuakes)
            {
                //Remove Quakes from map
                foreach (var marker in quakeMarkers)
                {
                    // Hidden rather than removed, so turning the setting back on can reuse them.
                    marker.Visible = false;
                }
                prevShowQuakes = ShowRecentQuakes;
                return;
            }

            System.Console.WriteLine("LoadRecentQuakes");
            prevShowQuakes = ShowRecentQuakes;
            // Markers from an earlier fetch are shown again instead of fetching anew.
            if (quakeMarkers != null && quakeMarkers.Count > 0)
            {
                foreach (var marker in quakeMarkers)
                {
                    marker.Visible = true;
                }
                return;
            }

            // The fetch and the building of marker options run on a pool thread so the UI thread
            // is not blocked.
            ThreadPool.QueueUserWorkItem(new WaitCallback(
                        delegate(object e)
                        {
                            List<MarkerOptions> markerOptions = new List<MarkerOptions>();
                            RecentQuakes = QuakesRepository.GetQuakesList();

                            // A null map, a failed fetch or a fragment detached meanwhile just drops
                            // this load, but prevShowQuakes is already true, so no retry happens
                            // until the setting toggles.
                            if (RecentQuakes == null || map == null || Activity == null) //This may happen if the type of map changes
                                return;
                            foreach (QuakeInfo quake in RecentQuakes)
                            {
                                var marker = new MarkerOptions();
                                marker.SetPosition(new LatLng(quake.Latitude, quake.Longitude));
                                marker.SetTitle(quake.Name);
                                // The snippet holds three lines, for example a recent label, then
                                // "Magnitude: 5.1", then the local time formatted like "03 Mar
                                // 2015 14:07".
                                marker.SetSnippet(Resources.GetString(Resource.String.recent) + "\n" +
                                    Resources.GetString(Resource.String.magnitude) + ": " +
                                    quake.Magnitude + "\n" +
                                    Resources.GetString(Resource.String.quake_time) + ": " +
                                    quake.TimeUtc.ToLocalTime().ToString("dd MMM yyyy HH:mm"));
                                marker.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.qtable));
                                markerOptions.Add(marker);
                            }
                            // Execute back to the main thread, but here, add the results to the map. 
                            Activity.RunOnUiThread(() =>
                            {
                                // Markers can only be added on the UI thread, so only ready-made
                                // options cross over from the worker.
                                foreach (MarkerOptions m in markerOptions)
                                {

                                    Marker marker = map.AddMarker(m);
                                    quakeMarkers.Add(marker);

                                }
                            });
                        }
                    ));
            System.Console.WriteLine("Total quakes: " + quakeMarkers.Count);
        }

        void LoadAllNuclear()
        {
            
            DateTime start = DateTime.Now;

            // The repository is loaded only on the first call in the process; later calls reuse
            // the static list.
            if (locations == null)
            { 
                NuclearRepository.LoadFromDatabase();
                locations = NuclearRepository.Nuclear;
                System.Console.WriteLine("Loaded nuclear: " + locations.Count);
                TimeSpan load_time = DateTime.Now.Subtract(start);

            }

            // Options are built only once per process and later applied to each new map.
            if (nuclearMarkerOptions == null)
            {
                nuclearMarkerOptions = new List<MarkerOptions>();

                foreach (Nuclear location in locations)
                {
                    bool PointInBounds = false;
                    foreach (var mrk in nuclearMarkers)
                    {
                        // A plant is skipped when a marker in this fragment's list sits at the
                        // same position after rounding to two decimals; for example a marker at
                        // 37.7979 rounds to 37.8 and matches a plant stored as 37.8.
                        if (System.Math.Round(mrk.Position.Latitude, 2) == location.Latitude
                            && System.Math.Round(mrk.Position.Longitude, 2) == location.Longitude)
                        {
                            PointInBounds = true;
                            break;
                        }
                    }

                    if (PointInBounds)
                        continue;

                    string url = string.Empty;
                    // The more-info text is appended only for plants with a URL, the same plants
                    // whose info window click opens details.
                    if (!string.IsNullOrEmpty(location.URL))
                    {
                        url = Resources.GetString(Resource.String.more_info);
                    }

                    var marker = new MarkerOptions();
                    marker.SetPosition(new LatLng(location.Latitude, location.Longitude));
                    marker.SetTitle(location.Name);
                    // The snippet is formed by placing the plant's unit count and capacity into
                    // the num_reactors_power resource string.
                    marker.SetSnippet(string.Format(Resources.GetString(Resource.String.num_reactors_power), location.Units, location.Capacity)
                        + url);
                    
                    // Centering the icon puts the middle of the icon on the plant position rather
                    // than its bottom edge.
                    marker.Anchor(.5f, .5f);
                    // Plants whose Type is 2 get the location_2 icon; every other value gets
                    // location_1.
                    if (location.Type == 2)
                    {
                        marker.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.location_2));
                    }
                    else
                    {
                        marker.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.location_1));
                    }
                    nuclearMarkerOptions.Add(marker);
                }
            }

            // Markers and circles go on this map once; a later call, as on resume, only applies
            // the selection below.
            if (nuclearMarkers.Count == 0)
            {
                //Execute back to the main thread, but here, add the results to the map. 
                Activity.RunOnUiThread(() =>
                {
                    // LoadMarkers runs on the UI thread here, and there RunOnUiThread runs the
                    // action at once, so the markers exist before the circles and the selection
                    // below.
                    foreach (MarkerOptions m in nuclearMarkerOptions)
                    {
                        Marker marker = map.AddMarker(m);
                        nuclearMarkers.Add(marker);
                    }
                });


                // Each plant gets two circles of 16 and 80 km radius.
                foreach (var location in locations)
                {
                    AddCircle(0x7FFF0000, 0x0DFF0000, new LatLng(location.Latitude, location.Longitude), 16); // 10 miles
                    AddCircle(0x7FFFFF00, 0x0DFFFF00, new LatLng(location.Latitude, location.Longitude), 80); // 50 miles
                    //I havent found any evacuation zone around nuclear plants, so we are using CTBTO 
                }
            }

            // A pending selection moves the camera to the plant at zoom 6 and keeps that position
            // in cp, so a later pause and resume stays there.
            if (_locationToSelect != null)
            {
                Activity.RunOnUiThread(() =>
                {  //Swithing to that plant and showing info Window

                    var location = new LatLng(_locationToSelect.Latitude, _locationToSelect.Longitude);
                    var zoom = 6f;
                    CameraPosition.Builder b = CameraPosition.InvokeBuilder();
                    b.Target(location);
                    b.Zoom(zoom);
                    cp = b.Build();
                    CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cp);
                    map.MoveCamera(cameraUpdate);
                });
                // Runs after the markers were added above, so it can find the marker by title.
                SelectLocationByName();

            }

        }

        void AddCircle(int strokeColor, int fillColor, LatLng coord, double radiusKm)
        {
            // The radius is given in kilometres and the map takes metres, so 16 becomes 16000.
            map.AddCircle(new CircleOptions()
              .InvokeCenter(coord)
              .InvokeRadius(1000 * radiusKm)
              .InvokeStrokeColor(strokeColor)
              .InvokeFillColor(fillColor)
              .InvokeStrokeWidth(2f));
        }

        void RemoveAllAnnotations()
        {
            nuclearMarkers.Clear();
            map.Clear();
        }
        void RemoveAllNotVisibleAnnotations()
        {
            List<Marker> nativeAnnotationsToRemove = new List<Marker>();

            foreach (Marker annotation in nuclearMarkers)
            {
                var position = annotation.Position;
                if (!map.Projection.VisibleRegion.LatLngBounds.Contains(position))
                {
                    nativeAnnotationsToRemove.Add(annotation);
                }
            }

            foreach (var nativeAnnotation in nativeAnnotationsToRemove)
            {
                nuclearMarkers.Remove(nativeAnnotation);
                nativeAnnotation.Remove();
            }
        }

        /// <summary>
        /// Picks a line color from a boundary layer name; "Subduction zone" gives blue, and any
        /// name not listed gives red.
        /// </summary>
        static Color GetColor(string style)
        {
            Color c = Color.Red;
            switch (style)
            {

                case "Oceanic spreading ridge":
                    c = Color.Red;
                    break;
                case "Oceanic transform fault":
                    c = Color.Green;
                    break;
                case "Oceanic convergent boundary":
                    c = Color.Magenta;
                    break;
                case "Continental transform fault":
                    c = Color.Brown;
                    break;
                case "Continental rift boundary":
                    c = Color.Yellow;
                    break;
                case "Continental convergent boundary":
                    c = Color.White;
                    break;
                case "Subduction zone":
                    c = Color.Blue;
                    break;
                default:
                    break;
            }
            return c;
        }

        public bool ShowPlateBoundaries
        {
            get
            {
                // Read from default shared preferences on each access, false when unset; the
                // setter does not store anything.
                Android.Content.ISharedPreferences myprefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(MyApplication.AppContext);
                bool showBoundaries = myprefs.GetBoolean("show_boundaries", false);
                return showBoundaries;
            }
            set
            {

            }
        }

        public bool ShowRecentQuakes
        {
            get
            {
                // Read on each access from the show_earthquakes preference, false when unset; the
                // setter does not store anything.
                Android.Content.ISharedPreferences myprefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(MyApplication.AppContext);
                bool showQuakes = myprefs.GetBoolean("show_earthquakes", false);
                return showQuakes;
            }
            set
            {

            }
        }
        /// <summary>
        /// Static boundary caches: layers from the database, one PolylineOptions per line mapped to
        /// its layer name, and the polylines now on a map.
        /// </summary>
        static List<MyLayer> myLayers;
        static Dictionary<PolylineOptions, string> polylineOptions;
        static List<Polyline> polylines;
        bool prevShowBoundaries = false;
        /// <summary>
        /// Loads the layers at most once and builds the polyline options at most once; it runs on a
        /// pool thread from LoadBoundaries.
        /// </summary>
        static void PreloadBoundaries()
        {
            if (myLayers == null)
                myLayers = BoundariesRepository.GetPolyLinesFromDatabase();

            if (polylineOptions == null)
            {
                polylineOptions = new Dictionary<PolylineOptions, string>();
                polylines = new List<Polyline>();
                foreach (MyLayer l in myLayers)
                {
                    string layerName = l.Name;
                    foreach (MyLine ml in l.Lines)
                    {
                        PolylineOptions pOptions = new PolylineOptions();
                        foreach (MyPoint pt in ml.Points)
                        {
                            // Each point's X is passed as latitude and Y as longitude.
                            pOptions.Add(new LatLng(pt.X, pt.Y));
                        }
                        polylineOptions.Add(pOptions, layerName);

                    }
                }
            }
        }

        void LoadBoundaries()
        {
            // Like the quake toggle, only a change of the preference since the last applied state
            // does anything.
            if (prevShowBoundaries == ShowPlateBoundaries)
                return;
            if (!ShowPlateBoundaries && polylines != null)
            {
                foreach (Polyline p in polylines)
                {
                    // Polylines are removed from the map and the list is emptied, so showing them
                    // again adds new polylines from the cached options.
                    p.Remove();
                }
                polylines.Clear();
                prevShowBoundaries = ShowPlateBoundaries;
                return;
            }
            prevShowBoundaries = ShowPlateBoundaries;

            ThreadPool.QueueUserWorkItem(new WaitCallback(
                        delegate(object e)
                        {
                            // The database read and option building happen off the UI thread; only
                            // adding to the map is sent back to it.
                            PreloadBoundaries();
                            // Execute back to the main thread, but here, add the results to the map.
                            Activity?.RunOnUiThread(() =>
                            {
                                foreach (var kvp in polylineOptions)
                                {
                                    Polyline poly = map.AddPolyline(kvp.Key);
                                    // The color comes from the layer name via GetColor, as an ARGB
                                    // int.
                                    poly.Color = GetColor(kvp.Value).ToArgb();
                                    poly.Width = 5;
                                    polylines.Add(poly);
                                }
                            });
                        }));
        }


        // This method knows if 2 locations are closer than radiusKm
        public static bool IsTooClose(double fromLatitude, double fromLongitude, double latitude, double longitude, double radiusKm)
        {
            // The distance is already rounded to whole kilometres, so 10.4 km counts as 10 and
            // lies within a 10 km radius.
            return GetDistanceKm(fromLatitude, fromLongitude, latitude, longitude) <= radiusKm;
        }


        // Distance in kilometers between two locations.
        public static double GetDistanceKm(double fromLatitude, double fromLongitude, double toLatitude, double toLongitude)
        {

            // Get the distance between cities using Haversine formula.  
            return GetDistanceHaversineKm(fromLatitude, fromLongitude, toLatitude, toLongitude);
        }

        /// <summary>
        /// Great-circle distance on a sphere of radius 6371 km, rounded to whole kilometres. One
        /// degree of latitude along a meridian gives c ≈ 0.017453 and d ≈ 111.19, so it returns
        /// 111.
        /// </summary>
        public static int GetDistanceHaversineKm(double lat1, double lon1, double lat2, double lon2)
        {
            int R = 6371; // km 
            double dLat = (lat2 - lat1).ToRad();
            double dLon = (lon2 - lon1).ToRad();

            lat1 = lat1.ToRad();
            lat2 = lat2.ToRad();

            double a = System.Math.Sin(dLat / 2) * System.Math.Sin(dLat / 2) + System.Math.Sin(dLon / 2) * System.Math.Sin(dLon / 2) * System.Math.Cos(lat1) * System.Math.Cos(lat2);
            // c is the central angle in radians; Atan2 keeps the result stable for both very close
            // and nearly opposite points.
            double c = 2 * System.Math.Atan2(System.Math.Sqrt(a), System.Math.Sqrt(1 - a));

            double d = R * c;

            // Round up with no decimal point therefore using Math.Round
            return (int)System.Math.Round(d);
        }

        /// <summary>
        /// Static last camera position, set by OnPause and by plant selection and read in
        /// OnMapReady; it outlives instances of the fragment.
        /// </summary>
        static CameraPosition cp = null;
    }

    /// <summary>
    /// Supplies the contents of marker info windows using a custom layout with a title line and a
    /// text line.
    /// </summary>
    class CustomInfoWindowAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {
        MapFragment _parent;

        public CustomInfoWindowAdapter(MapFragment parent)
        {
            _parent = parent;
        }

        public View GetInfoWindow(Marker marker)
        {
            // Returning null keeps the map's default window frame and makes the map ask
            // GetInfoContents for the inner view.
            return null;
        }

        public View GetInfoContents(Marker marker)
        {
            // Inflated through the parent fragment's Activity, so it needs the fragment to be
            // attached when a marker is tapped.
            View customInfoWindow = _parent.Activity.LayoutInflater.Inflate(Resource.Layout.custom_info_window, null);

            TextView txtTitle = (TextView)customInfoWindow.FindViewById(Resource.Id.InfoWindowTitle);
            txtTitle.Text = marker.Title;

            TextView text = (TextView)customInfoWindow.FindViewById(Resource.Id.InfoWindowText);
            // The snippet may hold several lines separated by "\n", as the quake snippets do.
            text.Text = marker.Snippet;

            return customInfoWindow;
        }
    }
}
