// Stand-in for Android.Views, Android.Widget, Android.Text and Android.Webkit: a view tree read
// from the app's layout files, menus, lists and a web view that keeps its address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum ScrollbarStyles { InsideOverlay = 0, OutsideOverlay = 33554432 }

	public class View : Java.Lang.Object
	{
		internal View() { }

		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public ScrollbarStyles ScrollBarStyle { get; set; }
		public bool ScrollbarFadingEnabled { get; set; }
		public bool VerticalScrollBarEnabled { get; set; }
		public bool HorizontalScrollBarEnabled { get; set; }
		public event EventHandler Click;

		public View FindViewById(int id) { return Descendants().FirstOrDefault(v => v.Id == id); }
		public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }

		internal void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }
		internal virtual IEnumerable<View> Children { get { return Enumerable.Empty<View>(); } }
		internal IEnumerable<View> Descendants() { return new[] { this }.Concat(Children.SelectMany(c => c.Descendants())); }
	}

	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();
		public void AddView(View child) { _children.Add(child); }
		public void RemoveAllViews() { _children.Clear(); }
		internal override IEnumerable<View> Children { get { return _children.ToList(); } }
	}

	/// <summary>
	/// Builds views from a layout file. A &lt;fragment&gt; element joins the fragment manager that
	/// the inflater belongs to: the activity's own, or a fragment's ChildFragmentManager.
	/// </summary>
	public class LayoutInflater : Java.Lang.Object
	{
		readonly Activity _activity;
		readonly FragmentHost _owner;

		internal LayoutInflater(Activity activity, FragmentHost owner)
		{
			_activity = activity;
			_owner = owner ?? activity.Managers.Last();
		}

		/// <summary>
		/// Unlike Android's LayoutInflater, which returns root whenever a root is given, this stub
		/// always returns the inflated view and only adds it to root.
		/// </summary>
		public View Inflate(int resource, ViewGroup root)
		{
			var view = Create(ActivityThread.LoadXml("layout", resource));
			root?.AddView(view);
			return view;
		}

		View Create(XElement e)
		{
			string Attr(string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
			View view;
			if (e.Name.LocalName == "fragment")
			{
				var name = (Attr("class") ?? Attr("name")).Replace("com.google.android.gms", "Android.Gms").Replace(".maps.", ".Maps.");
				var type = typeof(View).Assembly.GetType(name) ?? ActivityThread.AppAssembly.GetType(name);
				view = _owner.AddFromLayout((IFragment)Activator.CreateInstance(type), ActivityThread.RefId(Attr("id")), _activity) ?? new View();
			}
			else
			{
				var name = e.Name.LocalName.Contains('.') ? string.Join(".", e.Name.LocalName.Split('.').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)))
					: new[] { "Android.Widget.", "Android.Webkit.", "Android.Views." }.Select(ns => ns + e.Name.LocalName).FirstOrDefault(n => typeof(View).Assembly.GetType(n) != null);
				var type = name == null ? null : typeof(View).Assembly.GetType(name);
				view = type != null ? (View)Activator.CreateInstance(type, true) : e.HasElements ? new ViewGroup() : new View();
				view.Id = ActivityThread.RefId(Attr("id"));
				if (view is Android.Widget.TextView text && Attr("text") != null)
					text.Text = ActivityThread.Resolve(Attr("text"));
				if (view is Android.Support.Design.Widget.NavigationView nav)
					new MenuInflater().Inflate(ActivityThread.RefId(Attr("menu")), nav.Menu);
				foreach (var child in e.Elements())
					((ViewGroup)view).AddView(Create(child));
			}
			return view;
		}
	}

	public interface IMenu
	{
		IMenuItem GetItem(int index);
		IMenuItem FindItem(int id);
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		IMenuItem SetTitle(string title);
	}

	internal class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		public IMenuItem GetItem(int index) { return Items[index]; }
		public IMenuItem FindItem(int id) { return Items.FirstOrDefault(i => i.ItemId == id); }
	}

	internal class MenuItem : Java.Lang.Object, IMenuItem
	{
		internal string Title;
		public int ItemId { get; internal set; }
		public IMenuItem SetTitle(string title) { Title = title; return this; }
	}

	public class MenuInflater : Java.Lang.Object
	{
		internal MenuInflater() { }

		public void Inflate(int menuRes, IMenu menu)
		{
			foreach (var e in ActivityThread.LoadXml("menu", menuRes).Elements())
			{
				string Attr(string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
				((Menu)menu).Items.Add(new MenuItem { ItemId = ActivityThread.RefId(Attr("id")), Title = ActivityThread.Resolve(Attr("title")) });
			}
		}
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs { }
}

namespace Android.Widget
{
	using Android.Views;

	public class TextView : View
	{
		string _text = string.Empty;
		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		public string Text
		{
			get { return _text; }
			set { _text = value ?? string.Empty; TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs()); }
		}
	}

	public class Button : TextView { }

	public class EditText : TextView { }

	public class LinearLayout : ViewGroup { }

	public class FrameLayout : ViewGroup { }

	public interface IListAdapter
	{
		int Count { get; }
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		public abstract int Count { get; }
		internal abstract string RowText(int position);
	}

	public class ArrayAdapter<T> : BaseAdapter
	{
		readonly IList<T> _objects;
		/// <summary>
		/// The context and the row layout id are ignored here; row text comes from each object's
		/// ToString, which is also the default row text of Android's ArrayAdapter.
		/// </summary>
		public ArrayAdapter(Android.Content.Context context, int textViewResourceId, IList<T> objects) { _objects = objects; }
		public override int Count { get { return _objects.Count; } }
		internal override string RowText(int position) { return _objects[position]?.ToString(); }
	}

	public abstract class AdapterView : ViewGroup
	{
		public event EventHandler<ItemClickEventArgs> ItemClick;
		internal void PerformItemClick(int position) { ItemClick?.Invoke(this, new ItemClickEventArgs(position)); }

		public class ItemClickEventArgs : EventArgs
		{
			internal ItemClickEventArgs(int position) { Position = position; }
			public int Position { get; }
		}
	}

	public class ListView : AdapterView
	{
		public IListAdapter Adapter { get; set; }
	}
}

namespace Android.Webkit
{
	public class WebViewClient : Java.Lang.Object { }

	public class WebChromeClient : Java.Lang.Object
	{
		public virtual void OnProgressChanged(WebView view, int newProgress) { }
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool LoadWithOverviewMode { get; set; }
		public bool UseWideViewPort { get; set; }
		/// <summary>
		/// Ignored in this stub, whereas Android's WebSettings records whether zoom is supported.
		/// </summary>
		public void SetSupportZoom(bool support) { }
	}

	/// <summary>Keeps the address that it was asked to load.</summary>
	public class WebView : Android.Views.View
	{
		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		/// <summary>
		/// The client is dropped, so unlike Android's WebView no page events ever reach it.
		/// </summary>
		public void SetWebViewClient(WebViewClient client) { }
		/// <summary>
		/// Only records the address; unlike Android's WebView, nothing is fetched or drawn.
		/// </summary>
		public void LoadUrl(string url) { Url = url; }
	}
}
