using openCanardService.Mac;
using openCanardService.Core;

namespace Hello_Mac
{
	#region delegates syllabus

	public delegate void SelectedSectionChangedHandler(OneNoteModel selectedSection);
	public delegate void SelectedPageChangedHandler(object sender, OneNoteModel selectedPage);
	/// <summary>
	/// Declared here in Hello_Mac and again in dorsato.root under the same name, so files that
	/// import both namespaces must qualify it.
	/// </summary>
	public delegate void SelectedItemChangedHandler(object sender, object selectedItem);
	public delegate void BaseUrlChangedHandler(string currentUrl);
	public delegate void StatusMessageChangedHandler(string message); 
	public delegate void ReloadingNotebooksHandler();

	#endregion
}

namespace dorsato.root
{
	public delegate void SelectedItemChangedHandler(object sender, object selectedItem);
}
