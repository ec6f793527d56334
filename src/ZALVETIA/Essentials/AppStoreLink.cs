/*
 * Opens the app's store page or review page through Application.OpenURL, with a URL scheme chosen
 * by the Platform value. Per-platform ids are set in the inspector and read back, trimmed, through
 * GetAppId. The one-argument instance methods skip opening when the id is empty. The parameterless
 * static methods use the singleton Instance and its platform field. For iOS, Mac, GooglePlayStore,
 * Amazon and Samsung the review URL and the store URL are the same.
 */
using UnityEngine;

namespace ZALVETIA.Essentials
{
	/// <summary>
	/// app store link. (supports several app stores, see <see cref="Platform"/>)
	/// attach to any game object. should be only attached once.
	/// </summary>
	public class AppStoreLink : SingletonMonoBehaviour<AppStoreLink>
	{
		/// <summary>
		/// Each member except Disabled has an id field and a case in both URL switches; Disabled
		/// has neither, so nothing is opened for it.
		/// </summary>
		public enum Platform
		{
			iOS,
			Mac,
			WP8,
			Metro,
			GooglePlayStore,
			Amazon,
			Samsung,
			UWP,

			/// <summary>
			/// app store link disabled
			/// </summary>
			Disabled = 99
		}

		/// <summary>
		/// The parameterless static ReviewApp and OpenStore read this value from the singleton
		/// instance.
		/// </summary>
		[SerializeField]
		public Platform platform;

		[Tooltip( "e.g. 123456789" ), SerializeField]
		string iOS_AppId;

		[Tooltip( "e.g. 987654321" ), SerializeField]
		string Mac_AppId;

		[Tooltip( "e.g. 00000000-0000-0000-0000-000000000000" ), SerializeField]
		string WP8_AppId;

		[Tooltip( "product family name: e.g. ExampleStudio.ExampleGame_abcdefghijklm" ), SerializeField]
		string Metro_AppId;

		[Tooltip( "bundle ID: e.g. com.examplestudio.examplegame" ), SerializeField]
		string GooglePlayStore_AppId;

		[Tooltip( "asin: e.g. B000000000 or bundleID: e.g. com.examplestudio.examplegame" ), SerializeField]
		string Amazon_AppId;

		[Tooltip( "bundle ID: e.g. com.examplestudio.examplegame" ), SerializeField]
		string Samsung_AppId;

		[Tooltip( "store id: e.g. 0ABCD12E3FG" ), SerializeField]
		string Uwp_AppId;


		/// <summary>
		/// Trims the configured id, e.g. " 123456789 " becomes "123456789".
		/// </summary>
		public string GetAppId( Platform platform )
		{
			switch ( platform )
			{
				case Platform.iOS:
					return iOS_AppId.Trim();
				case Platform.Mac:
					return Mac_AppId.Trim();
				case Platform.WP8:
					return WP8_AppId.Trim();
				case Platform.Metro:
					return Metro_AppId.Trim();
				case Platform.GooglePlayStore:
					return GooglePlayStore_AppId.Trim();
				case Platform.Amazon:
					return Amazon_AppId.Trim();
				case Platform.Samsung:
					return Samsung_AppId.Trim();
				case Platform.UWP:
					return Uwp_AppId.Trim();
			}
			// Disabled and any value without a case reach here, and the callers' IsNullOrEmpty
			// check then skips opening a URL.
			return null;
		}


		void ReviewApp( Platform platform )
		{
			var appID = GetAppId( platform );
			// A missing or empty id is skipped silently, without the warning the two-argument
			// overload logs.
			if ( !string.IsNullOrEmpty( appID ) )
				ReviewApp( platform, appID );
		}

		public static void ReviewApp()
		{
			// Needs the singleton Instance to exist.
			Instance.ReviewApp( Instance.platform );
		}

		void ReviewApp( Platform platform, string appID )
		{
			switch ( platform )
			{
				case Platform.iOS:
					Application.OpenURL( "itms-apps://itunes.apple.com/app/id"+appID);
					break;

				case Platform.Mac:
					Application.OpenURL( "macappstore://itunes.apple.com/app/id" + appID);
					break;

				case Platform.WP8:
					Application.OpenURL( "zune:reviewapp?appid=app" +appID );
					break;

				case Platform.Metro:
					Application.OpenURL( "ms-windows-store:REVIEW?PFN=" + appID );
					break;

				case Platform.GooglePlayStore:
					Application.OpenURL( "market://details?id=" + appID);
					break;

				case Platform.Amazon:
					// A bundle ID like "com.examplestudio.examplegame" has a dot and uses p=; an
					// ASIN like "B000000000" has none and uses asin=.
					if ( _IsBundleID( appID ) )
					{
						Application.OpenURL( "amzn://apps/android?p=" + appID );
					}
					else
					{
						Application.OpenURL( "amzn://apps/android?asin=" + appID );
					}
					break;

				case Platform.Samsung:
					Application.OpenURL( "samsungapps://ProductDetail/" + appID );
					break;

				case Platform.UWP:
					Application.OpenURL( "ms-windows-store://review/?ProductId=" + appID);
					break;

				default:
					Debug.LogWarning( "Unsupported platform for ReviewApp" );
					break;
			}
		}

		/// <summary>
		/// Only a dot is checked, so any id containing one counts as a bundle ID.
		/// </summary>
		static bool _IsBundleID( string appID )
		{
			return appID.Contains( "." );
		}

		public void OpenStore( Platform platform )
		{
			var appID = GetAppId( platform );
			if ( !string.IsNullOrEmpty( appID ) )
				OpenStore( platform, appID );
		}
		public static void OpenStore()
		{
			Instance.OpenStore( Instance.platform );
		}

		/// <summary>
		/// Static, so any platform's store can be opened with an explicit id; unlike the
		/// one-argument overload it does not check the id for empty.
		/// </summary>
		public static void OpenStore( Platform platform, string appID )
		{
			switch ( platform )
			{
				case Platform.iOS:
					Application.OpenURL( "itms-apps://itunes.apple.com/app/id"+appID );
					break;

				case Platform.Mac:
					Application.OpenURL( "macappstore://itunes.apple.com/app/id" + appID );
					break;

				case Platform.WP8:
					Application.OpenURL( "zune:navigate?appid=" + appID );
					break;

				case Platform.Metro:
					Application.OpenURL( "ms-windows-store:PDP?PFN=" + appID );
					break;

				case Platform.GooglePlayStore:
					Application.OpenURL( "market://details?id=" + appID );
					break;

				case Platform.Amazon:
					if ( _IsBundleID( appID ) )
					{
						Application.OpenURL( "amzn://apps/android?p=" + appID );
					}
					else
					{
						Application.OpenURL( "amzn://apps/android?asin=" + appID );
					}
					break;

				case Platform.Samsung:
					Application.OpenURL( "samsungapps://ProductDetail/" + appID );
					break;

				case Platform.UWP:
					Application.OpenURL( "ms-windows-store://pdp/?productid="+appID );
					break;

				default:
					Debug.LogWarning( "Unsupported platform for OpenStore" );
					break;
			}
		}


	}
}
