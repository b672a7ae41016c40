/*
 * Checks the rules under the windows without starting the app: JSON property bags loaded into
 * wrapper lists, parent links set by lists, the static site list, service error replies, and
 * tokens with string encoding. Each fact calls the library types directly, and the service fact
 * reaches the notes service through NotesService.Url.
 */
using Foundation;
using Hello_Mac;
using iJob5Tokenizer;
using iJsonPropertyBags;
using Xunit;

namespace HelloMac.Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void LoadPropertyBag_ReadsFieldsUnderTheirAliases_AndReplacesTheListDroppingNulls()
        {
            // The keys are the service's aliases such as page_id and display_order, and the null
            // all_authors leaves Author null.
            var bag = JsonPropertyBags.Parse("{\"iOneNotePage\":[{\"page_id\":\"p9\",\"page_name\":\"Neuf\",\"display_order\":3,\"all_authors\":null}]}");
            var pages = new iOneNotePageList();
            // Adding null keeps the list at one item.
            pages.Add(new iOneNotePage());
            pages.Add(null);
            Assert.Single(pages);

            // Loading replaces the earlier item and returns the count read, 1.
            Assert.Equal(1, pages.LoadPropertyBag(bag));
            var page = pages[0].MacObject;
            Assert.Equal(("p9", "Neuf", 3, OneNoteItemType.pageItem), (page.DbId, page.Name, page.DisplayOrder, page.ItemType));
            Assert.Null(page.Author);
            // A word wrapper built from null has no MacObject.
            Assert.Null(new iOneWord(null).MacObject);
        }

        [Fact]
        public void ListsMadeForAParent_PointTheItemsAddedLaterAtIt()
        {
            var section = new iOneNoteSection();
            // A list built with a parent sets ParentItem on each item added afterwards, both for
            // pages under a section and for sections under a book.
            var pages = new iOneNotePageList(section);
            pages.Add(new iOneNotePage());
            Assert.Same(section.MacObject, pages[0].MacObject.ParentItem);

            var book = new iOneNoteBook();
            var sections = new iOneSectionList(book);
            sections.Add(section);
            Assert.Same(book.MacObject, section.MacObject.ParentItem);
        }

        [Fact]
        public void AMissingList_IsNull_OrThrowsWhenAsked_AndTheLoadedListStays()
        {
            var bag = JsonPropertyBags.Parse("{\"autre\":[]}");
            // A missing list gives null when the flag is false, and a present but empty list gives
            // an empty result.
            Assert.Null(bag.PropertyBagNamedList("iOneWord", false));
            Assert.Empty(bag.PropertyBagNamedList("autre", true));

            var words = new iOneWordList();
            words.Add(new iOneWord(new OneWordModel { Word = "mot" }));
            // A bag with no iOneWord list throws KeyNotFoundException, and the word already loaded
            // stays in the list.
            Assert.Throws<KeyNotFoundException>(() => words.LoadPropertyBag(bag));
            Assert.Single(words);
        }

        [Fact]
        public void SiteSelection_IsSharedByEveryWrapper_AndAnAddedSiteIsFoundOnceItIsCurrent()
        {
            var indexes = new NSMutableIndexSet();
            indexes.Add(1);
            // The selection is set and read back through the same static array, and index 1 is its
            // second site.
            DataSiteInfo.SiteNameUrlModelArray.SelectedIndexes = indexes;
            Assert.Equal("Fabrikam notes", DataSiteInfo.SiteNameUrlModelArray.SelectedItem.MacObject.SiteName);

            var site = new NameUrlModel("essai", "http://127.0.0.1:9/iCanardJsonSvc.svc");
            DataSiteInfo.SiteNameUrlModelArray.AddUrl(site);
            // After AddUrl, pointing ServiceBaseUrl at the new URL makes the selected index the
            // last one and the current name essai.
            OneNoteServiceAccess.ServiceBaseUrl = site.SiteUrl;
            Assert.Equal(DataSiteInfo.SiteList.Count - 1, DataSiteInfo.SelectedSiteIndex);
            Assert.Equal("essai", DataSiteInfo.CurrentSiteName);
        }

        [Fact]
        public void AServiceErrorReply_GivesAnEmptyResult_AndIsReported()
        {
            OneNoteServiceAccess.ServiceBaseUrl = NotesService.Url;
            // The service does not know the section inconnue. The result is empty, the status
            // message names the section, and the HTML call returns an empty html element.
            Assert.Empty(OneNoteServiceAccess.LoadSectionPages("inconnue", null, CancellationToken.None));
            Assert.Contains("section inconnue : inconnue", OneNoteServiceAccess.LastServiceStatusMessage);
            Assert.Equal("<html />", OneNoteServiceAccess.GetPageHtmlString("inconnue", CancellationToken.None));
        }

        [Fact]
        public void Tokens_AreValidOnlyAsMade_AndSearchTextRoundTrips()
        {
            string token = Tokenizer.MakeTokenSingleString();
            Assert.True(Tokenizer.IsValidToken(token));
            // A fresh token is base|value. Adding one to the value, or dropping the value, makes
            // it invalid.
            string[] parts = token.Split('|');
            Assert.False(Tokenizer.IsValidToken(parts[0] + "|" + (int.Parse(parts[1]) + 1)));
            Assert.False(Tokenizer.IsValidToken(parts[0]));
            // Made two minutes ago or one minute ahead, in this hour or across it: refused.
            foreach (var made in new[] { DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(1) })
            {
                // The base is minutes, seconds and tenths of a second, as mmssf formats them.
                string tokenBase = made.ToString("mmssf");
                // The shift is the minute's last digit, except 9, which becomes 9 % 7 = 2. For
                // example, minute 19 gives 2 and minute 13 gives 3, and the value is the base
                // shifted right by that.
                int shift = made.Minute % 10 > 8 ? made.Minute % 10 % 7 : made.Minute % 10;
                Assert.False(Tokenizer.IsValidToken(tokenBase, (int.Parse(tokenBase) >> shift).ToString()), tokenBase);
            }
            // Encoding and then decoding gives back accented text and the empty string unchanged.
            Assert.Equal("crème brûlée", Tokenizer.DecodeString(Tokenizer.EncodeString("crème brûlée")));
            Assert.Equal("", Tokenizer.DecodeString(Tokenizer.EncodeString("")));
        }
    }
}
