/*
 * Holds a fixed list of named service URLs, built in the static constructor, and maps between list
 * positions and the service access URLs. The selected index is found by matching the current base
 * URL, and setting an index writes that entry's URL back. Setting the default index also stores
 * the default URL in user defaults.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using AppKit;
using dorsato.root;
using dorsato.ToolBox;
using openCanardService.Mac;
using OpenNotes.Common.Mac;
using OpenNotes.Model;

namespace Hello_Mac
{
	#region DataSiteInfo

	public static class DataSiteInfo
	{
		public static NameUrlModelArray SiteNameUrlModelArray {
			get {
				return new NameUrlModelArray () { ItemList = _siteList };
			}
		}

		private static iNameUrlList _siteList;

		internal static iNameUrlList SiteList {
			get{ return _siteList; }
		}

		internal static string CurrentSiteName {
			get {
				// Matches by exact string equality, so a URL that differs only by a trailing slash
				// finds no entry and the name is null.
				iNameUrl siteNameUrl = _siteList.FirstOrDefault (i => i.MacObject.SiteUrl == OneNoteServiceAccess.ServiceBaseUrl);
				return siteNameUrl?.MacObject?.SiteName;
			}
		}

		public static nint SelectedSiteIndex {
			get{ 
				iNameUrl siteNameUrl = _siteList.FirstOrDefault (i => i.MacObject.SiteUrl == OneNoteServiceAccess.ServiceBaseUrl);
				return _siteList.IndexOf (siteNameUrl);
			}
			internal set {
				// Out-of-range values are ignored silently; with the two entries here, only 0 and
				// 1 change anything.
				if (value < 0 || value > _siteList.Count - 1) {
					return;
				}

				iNameUrl iSiteNameUrl = _siteList [(int)value];
				if (iSiteNameUrl != null) {
					OneNoteServiceAccess.ServiceBaseUrl = iSiteNameUrl.MacObject.SiteUrl;
				}
			}
		}

		public static nint DefaultSiteIndex {
			get{ 
				iNameUrl siteNameUrl = _siteList.FirstOrDefault (i => i.MacObject.SiteUrl == OneNoteServiceAccess.DefaultSiteUrl);
				// Falls back to the first entry when the stored default matches none of the sites.
				return siteNameUrl == null ? 0 : _siteList.IndexOf (siteNameUrl);
			}
			internal set {
				if (value < 0 || value > _siteList.Count - 1) {
					return;
				}

				iNameUrl iSiteNameUrl = _siteList [(int)value];
				if (iSiteNameUrl != null) {
					OneNoteServiceAccess.DefaultSiteUrl = iSiteNameUrl.MacObject.SiteUrl;
					MacUserDefaults.Instance.DefaultSiteUrl = OneNoteServiceAccess.DefaultSiteUrl;
				}
			}
		}

		static DataSiteInfo ()
		{
			// hardcoded site selections
			_siteList = new iNameUrlList ();
			// !! urls with trailing '/' are not good
			_siteList.Add(new iNameUrl() { MacObject = new NameUrlModel("Canard/Contoso notes", "http://canard-svc.example/iCanardJsonSvc.svc")});
			_siteList.Add(new iNameUrl() { MacObject = new NameUrlModel("Fabrikam notes", "http://fabrikam-svc.example/iCanardJsonSvc.svc")});
		}
	}

	#endregion

} // end of namespace
