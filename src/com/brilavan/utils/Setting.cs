/*
 * Stores and reads named string values in the app's default shared preferences, the same store
 * that holds the map preferences.
 */
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Preferences;
using Android.App;

namespace com.brilavan.utils
{
    public class Setting
    {
        public Setting()
        {
        }

        //! Dont store there user data 
        public static void SetSetting(string name, string value)
        {
            // Each call opens the default preferences through the application context, so no
            // Activity is needed.
            ISharedPreferences myprefs = PreferenceManager.GetDefaultSharedPreferences(MyApplication.AppContext);
            ISharedPreferencesEditor editor = myprefs.Edit();

            // The old entry is removed first, so an entry of another type under the same name is
            // replaced by the string.
            editor.Remove(name);
            editor.PutString(name, value);
            // Commit writes the change synchronously before returning.
            editor.Commit();
        }

        public static string GetSetting(string name)
        {
            ISharedPreferences myprefs = PreferenceManager.GetDefaultSharedPreferences(MyApplication.AppContext);
            // Returns null when no value has been stored under the name.
            return myprefs.GetString(name, null);
        }
    }
}
