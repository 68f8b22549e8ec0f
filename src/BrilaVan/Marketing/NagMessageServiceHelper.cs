using System;
using System.Threading.Tasks;


namespace BrilaVan.Marketing
{
	public class NagMessageServiceHelper
	{
		const string sHostedServiceUrl = "http://service.example/api";


		/// <summary>
		/// Obtains the list of other apps using the Rest Api
		/// </summary>
		/// <returns>Returns Application Info, or an empty array if the request fails</returns>
		public static NagMessageContract.AppInfo[] GetMoreAppsRest(string appId)
		{
			// pick hosted service url and invoke the api
			var url = sHostedServiceUrl + String.Format("/moreapps/{0}", appId);

			// Blocks the calling thread until the request finishes, so callers must not run this
			// on the UI thread.
			return Task.Run(async () =>
				{
					try
					{
						// Any failure, including a malformed app id making an invalid Uri, falls
						// through to the empty array.
						return await Utils.RestWebService.GetDataAsync<NagMessageContract.AppInfo[]>(new Uri(url));
					}
					catch(Exception)
					{
						// internet is probably down
						return Array.Empty<NagMessageContract.AppInfo>();
					}

				}).Result;
		}


		/// <summary>
		/// Returns nag message if available.
		/// </summary>
		/// <param name="lastDate">Last date nag messages were checked.</param>
		/// <returns>Returns nag message, or null if the request fails</returns>
		public static NagMessageContract.GetNagMessageResponse GetNagMessageRest(string appId, DateTime lastDate)
		{
			// pick hosted service url and invoke the api
			var url = sHostedServiceUrl + String.Format("/nagmessage/{0}?lastDisplayedDate={1}", appId, lastDate.ToString("s"));

			// Blocks the caller; it is only invoked from a thread pool worker in the shown code.
			return Task.Run(async () =>
				{
					try
					{
						return await BrilaVan.Utils.RestWebService.GetDataAsync<NagMessageContract.GetNagMessageResponse>(new Uri(url));
					}
					catch
					{
						// Null means both "request failed" and "no message", so callers cannot
						// tell them apart.
						return null;
					}

				}).Result;
		}
	}
}
