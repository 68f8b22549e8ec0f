/*
 * Declares the callback signature used for action bar drawer change events.
 */
namespace NavDrawer.Helpers
{
	public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);

}
