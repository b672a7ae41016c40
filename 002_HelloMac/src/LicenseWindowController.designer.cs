using Foundation;

namespace Hello_Mac
{
	partial class LicenseWindowController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
