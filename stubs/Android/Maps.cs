// Stand-in for the Google Play services bindings that the app uses (Android.Gms.Maps and
// Android.Gms.Ads): a map that keeps its markers, circles, polylines, camera and info window,
// with its events fired by the device, and a plain ad banner.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Gms.Maps.Model;
using Android.Views;

namespace Android.Gms.Maps
{
	/// <summary>
	/// Keeps what the app draws in plain lists on the GoogleMap (markers, circles, polylines and
	/// the marker whose info window is open), so the device can read them back. Each marker and
	/// polyline holds its map, so Remove and ShowInfoWindow edit those same lists. Camera moves and
	/// the map handover reach the app through ActivityThread's UI queue, and the internal Click
	/// methods let the device raise the button and info-window events.
	/// </summary>
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	/// <summary>Its view is the map; GetMapAsync hands the map over from the UI queue.</summary>
	public class SupportMapFragment : Android.Support.V4.App.Fragment
	{
		internal readonly GoogleMap Map = new GoogleMap();
		public void GetMapAsync(IOnMapReadyCallback callback) { ActivityThread.Post(() => callback.OnMapReady(Map)); }
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState) { return new MapView { Map = Map }; }
	}

	internal class MapView : View
	{
		internal GoogleMap Map;
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) { return new CameraUpdate(cameraPosition.Target, cameraPosition.Zoom); }
		public static CameraUpdate NewLatLng(LatLng latLng) { return new CameraUpdate(latLng, null); }
	}

	public class CameraUpdate : Java.Lang.Object
	{
		internal readonly LatLng Target;
		internal readonly float? Zoom;
		internal CameraUpdate(LatLng target, float? zoom) { Target = target; Zoom = zoom; }
	}

	public class UiSettings : Java.Lang.Object
	{
		public bool CompassEnabled { get; set; }
		public bool ZoomControlsEnabled { get; set; }
		public bool ZoomGesturesEnabled { get; set; }
	}

	public class Projection : Java.Lang.Object
	{
		internal Projection(LatLngBounds bounds) { VisibleRegion = new VisibleRegion(bounds); }
		public VisibleRegion VisibleRegion { get; }
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		public const int MapTypeNormal = 1;
		public const int MapTypeSatellite = 2;
		public const int MapTypeHybrid = 4;

		internal readonly List<Marker> Markers = new List<Marker>();
		internal readonly List<Circle> Circles = new List<Circle>();
		internal readonly List<Polyline> Polylines = new List<Polyline>();
		internal Marker InfoWindow;
		IInfoWindowAdapter _adapter;

		internal GoogleMap() { }

		public int MapType { get; set; } = MapTypeNormal;
		public bool MyLocationEnabled { get; set; }
		public UiSettings UiSettings { get; } = new UiSettings();
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
		public Android.Locations.Location MyLocation { get { return MyLocationEnabled ? ActivityThread.Fix : null; } }

		/// <summary>The area shown at the current zoom, about 360 / 2^zoom degrees wide.</summary>
		public Projection Projection
		{
			get
			{
				// This stub derives the visible region from the zoom alone, with no view size or
				// Mercator stretch, unlike the real projection. At zoom 2, half is 45, so the
				// region spans 90 degrees of longitude and 45 of latitude around the target.
				double half = 180 / Math.Pow(2, CameraPosition.Zoom), lat = CameraPosition.Target.Latitude, lon = CameraPosition.Target.Longitude;
				return new Projection(new LatLngBounds(new LatLng(lat - half / 2, lon - half), new LatLng(lat + half / 2, lon + half)));
			}
		}

		public event EventHandler<MyLocationButtonClickEventArgs> MyLocationButtonClick;
		public event EventHandler<CameraChangeEventArgs> CameraChange;
		public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

		public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) { _adapter = adapter; }

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker(this, options);
			Markers.Add(marker);
			return marker;
		}

		public Circle AddCircle(CircleOptions options)
		{
			var circle = new Circle(options);
			Circles.Add(circle);
			return circle;
		}

		public Polyline AddPolyline(PolylineOptions options)
		{
			var line = new Polyline(this, options.Points);
			Polylines.Add(line);
			return line;
		}

		public void Clear()
		{
			Markers.Clear();
			Circles.Clear();
			Polylines.Clear();
			InfoWindow = null;
		}

		/// <summary>Moves at once; CameraChange follows from the UI queue, as on a device.</summary>
		public void MoveCamera(CameraUpdate update)
		{
			CameraPosition = new CameraPosition(update.Target, update.Zoom ?? CameraPosition.Zoom);
			ActivityThread.Post(() => CameraChange?.Invoke(this, new CameraChangeEventArgs()));
		}

		/// <summary>The view that the app's adapter builds for the open info window.</summary>
		internal View InfoWindowView
		{
			get { return InfoWindow == null ? null : _adapter?.GetInfoWindow(InfoWindow) ?? _adapter?.GetInfoContents(InfoWindow); }
		}

		internal void ClickMyLocationButton() { MyLocationButtonClick?.Invoke(this, new MyLocationButtonClickEventArgs()); }
		internal void ClickInfoWindow() { InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(InfoWindow)); }

		public interface IInfoWindowAdapter
		{
			View GetInfoWindow(Marker marker);
			View GetInfoContents(Marker marker);
		}

		public class MyLocationButtonClickEventArgs : EventArgs { }

		public class CameraChangeEventArgs : EventArgs { }

		public class InfoWindowClickEventArgs : EventArgs
		{
			internal InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
			public Marker Marker { get; }
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
	}

	public class LatLngBounds : Java.Lang.Object
	{
		readonly LatLng _southwest, _northeast;
		public LatLngBounds(LatLng southwest, LatLng northeast) { _southwest = southwest; _northeast = northeast; }

		public bool Contains(LatLng point)
		{
			// The comparison is plain, so bounds that cross the 180th meridian contain no point
			// here; the real LatLngBounds handles that wrap.
			return point.Latitude >= _southwest.Latitude && point.Latitude <= _northeast.Latitude
				&& point.Longitude >= _southwest.Longitude && point.Longitude <= _northeast.Longitude;
		}
	}

	public class VisibleRegion : Java.Lang.Object
	{
		internal VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }
		public LatLngBounds LatLngBounds { get; }
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		internal CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
		public LatLng Target { get; }
		public float Zoom { get; }

		public static Builder InvokeBuilder() { return new Builder(); }

		public sealed class Builder : Java.Lang.Object
		{
			LatLng _target = new LatLng(0, 0);
			float _zoom;
			public Builder Target(LatLng location) { _target = location; return this; }
			public Builder Zoom(float zoom) { _zoom = zoom; return this; }
			public CameraPosition Build() { return new CameraPosition(_target, _zoom); }
		}
	}

	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal BitmapDescriptor(int resourceId) { ResourceId = resourceId; }
		internal int ResourceId { get; }
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor FromResource(int resourceId) { return new BitmapDescriptor(resourceId); }
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position;
		internal string Title, Snippet;
		internal BitmapDescriptor Icon;
		public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
		/// <summary>
		/// The anchor is ignored in this stub; the real MarkerOptions keeps it to place the icon.
		/// </summary>
		public MarkerOptions Anchor(float u, float v) { return this; }
		public MarkerOptions InvokeIcon(BitmapDescriptor icon) { Icon = icon; return this; }
	}

	public sealed class Marker : Java.Lang.Object
	{
		readonly GoogleMap _map;
		internal readonly BitmapDescriptor Icon;

		internal Marker(GoogleMap map, MarkerOptions options)
		{
			_map = map;
			Position = options.Position;
			Title = options.Title;
			Snippet = options.Snippet;
			Icon = options.Icon;
		}

		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool Visible { get; set; } = true;
		public void ShowInfoWindow() { _map.InfoWindow = this; }
		/// <summary>
		/// InfoWindow still points at a removed marker here, whereas removing a real marker also
		/// closes its info window.
		/// </summary>
		public void Remove() { _map.Markers.Remove(this); }
	}

	public sealed class CircleOptions : Java.Lang.Object
	{
		internal LatLng Center;
		internal double Radius;
		internal int StrokeColor, FillColor;
		public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }
		public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }
		public CircleOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }
		public CircleOptions InvokeFillColor(int color) { FillColor = color; return this; }
		/// <summary>
		/// The width is dropped here, unlike the real CircleOptions, which keeps it.
		/// </summary>
		public CircleOptions InvokeStrokeWidth(float width) { return this; }
	}

	public sealed class Circle : Java.Lang.Object
	{
		internal readonly CircleOptions Options;
		internal Circle(CircleOptions options) { Options = options; }
	}

	public sealed class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> Points = new List<LatLng>();
		public PolylineOptions Add(LatLng point) { Points.Add(point); return this; }
	}

	public sealed class Polyline : Java.Lang.Object
	{
		readonly GoogleMap _map;
		internal readonly List<LatLng> Points;
		internal Polyline(GoogleMap map, List<LatLng> points) { _map = map; Points = points; }
		public int Color { get; set; }
		public float Width { get; set; }
		public void Remove() { _map.Polylines.Remove(this); }
	}
}

namespace Android.Gms.Ads
{
	public sealed class AdSize : Java.Lang.Object
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public sealed class AdRequest : Java.Lang.Object
	{
		public sealed class Builder : Java.Lang.Object
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	/// <summary>A plain banner: the device shows it as "[ad]".</summary>
	public sealed class AdView : View
	{
		public AdView(Android.Content.Context context) { }
		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }
		/// <summary>
		/// Loads nothing in this stub; the real AdView requests an ad.
		/// </summary>
		public void LoadAd(AdRequest request) { }
	}
}
