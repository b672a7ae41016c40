/*
 * Enumerates the item kinds: home, notebook, section, page and error.
 */
namespace Hello_Mac
{
	#region enumerations
	public enum OneNoteItemType {
		homeItem,
		notebookItem,
		sectionItem,
		pageItem,
		errorItem
	}

	#endregion
}
