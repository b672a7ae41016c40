/*
 * Fetches notebooks, sections, pages, words and page HTML from a JSON web service and turns the
 * replies into model objects for the Mac views. Every loader goes through Call. Call gets the
 * reply text from TokenizedServiceClient, parses it with JsonPropertyBags and hands the bag to a
 * reader lambda. That lambda fills the caller's list and returns the status text. The service
 * address is resolved again on every call, through ServiceBaseUrl, then DefaultSiteUrl. The status
 * message is shared static state: each call overwrites it and queues StatusMessageChanged onto the
 * main thread, whichever thread the loader ran on.
 */
using System;
using System.Linq;
using System.Threading;
using AppKit;
using dorsato.ToolBox;
using Foundation;
using iJob5Tokenizer;
using iJob5TokenizerClient;
using iJsonPropertyBags;

namespace Hello_Mac
{
    /// <summary>
    /// Loads notebooks, sections, pages and words from the notes JSON service at ServiceBaseUrl.
    /// Each call sets LastServiceStatusMessage and raises StatusMessageChanged; a failed call
    /// returns an empty result and says why in that message.
    /// </summary>
    public static class OneNoteServiceAccess
    {
        /// <summary>
        /// Returned when the page call fails or the reply has no string html_content.
        /// </summary>
        const string _emptyHtml = "<html />";

        static string _serviceBaseUrl;
        static string _defaultSiteUrl;
        static string _lastServiceStatusMessage = "";

        public static event StatusMessageChangedHandler StatusMessageChanged;

        public static bool IsDevEnvironment { get; set; }

        /// <summary>
        /// Until set, the stored default site, else the first listed site.
        /// </summary>
        public static string DefaultSiteUrl
        {
            // The chain is read on every access. Until a value is set, a change in the stored
            // default or in the first listed site shows up on the next call.
            get { return _defaultSiteUrl ?? MacUserDefaults.Instance.DefaultSiteUrl ?? DataSiteInfo.SiteList[0].MacObject.SiteUrl; }
            set { _defaultSiteUrl = value; }
        }

        /// <summary>
        /// Until set, the default site.
        /// </summary>
        public static string ServiceBaseUrl
        {
            get { return _serviceBaseUrl ?? DefaultSiteUrl; }
            set { _serviceBaseUrl = value; }
        }

        public static string LastServiceStatusMessage
        {
            get { return _lastServiceStatusMessage; }
        }

        /// <summary>
        /// Puts each notebook under the home node and each section under its notebook or its parent
        /// section. A failure adds an errorItem node under home.
        /// </summary>
        public static void LoadOneNoteItems(NSMutableArray oneNoteItems, OneNoteModel home)
        {
            var books = new iOneNoteBookList();
            var sections = new iOneSectionList();

            // Both lists load from the same reply bag. The call takes CancellationToken.None, so
            // this load cannot be cancelled.
            bool loaded = Call("NoteBooks", CancellationToken.None, bag =>
            {
                books.LoadPropertyBag(bag);
                sections.LoadPropertyBag(bag);
                return $"{books.Count} carnet(s) et {sections.Count} section(s) reçus de {ServiceBaseUrl}";
            });
            // On failure the tree gets a single error node holding the failure text, and no
            // notebooks.
            if (!loaded)
            {
                home.AddSubItem(new OneNoteModel(_lastServiceStatusMessage, OneNoteItemType.errorItem));
                return;
            }

            // Notebooks are attached first so sections can find their notebook model below.
            foreach (var book in books)
            {
                book.MacObject.ParentItem = home;
                home.AddSubItem(book.MacObject);
            }
            foreach (var section in sections)
            {
                var model = section.MacObject;
                // Parent sections win over notebooks with the same id, and an unmatched id falls
                // back to home. For example, ParentDbId "7" with both a section and a notebook of
                // id 7 goes under the section. The search covers the whole list, so a child listed
                // before its parent still finds it.
                var parent = sections.FirstOrDefault(s => s.MacObject.DbId == model.ParentDbId)?.MacObject
                             ?? books.FirstOrDefault(b => b.MacObject.DbId == model.ParentDbId)?.MacObject
                             ?? home;
                model.ParentItem = parent;
                parent.AddSubItem(model);
            }
        }

        public static iOneNotePageList LoadSectionPages(string sectionDbId, NSIndexSet selectedIndexes, CancellationToken token)
        {
            return LoadPages("SectionPages", token, ("sectionId", sectionDbId));
        }

        public static iOneNotePageList LoadWordPages(string word, bool wholeWord, CancellationToken token)
        {
            // The search text is encoded before sending, and the flag goes as bool.ToString, i.e.
            // "True" or "False".
            return LoadPages("WordPages", token, ("word", Tokenizer.EncodeString(word)), ("wholeWord", wholeWord.ToString()));
        }

        public static iOneNotePageList LoadPhrasePages(string phrase, bool exactPhrase, CancellationToken token)
        {
            return LoadPages("PhrasePages", token, ("phrase", Tokenizer.EncodeString(phrase)), ("exactPhrase", exactPhrase.ToString()));
        }

        public static iOneWordList LoadPageWords(string pageDbId, CancellationToken token)
        {
            var words = new iOneWordList();
            // On failure the list stays empty and the status holds the error instead of the count.
            Call("PageWords", token, bag => $"{words.LoadPropertyBag(bag)} mot(s) reçu(s)", ("pageId", pageDbId));
            return words;
        }

        public static string GetPageHtmlString(string pageDbId, CancellationToken token)
        {
            string html = _emptyHtml;
            Call("PageHtml", token, bag =>
            {
                // The lambda writes the captured html. A missing or non-string value falls back to
                // the empty page.
                html = bag.Find("html_content")?.Value as string ?? _emptyHtml;
                return "page reçue";
            }, ("pageId", pageDbId));
            return html;
        }

        static iOneNotePageList LoadPages(string operation, CancellationToken token, params (string Name, string Value)[] parameters)
        {
            var pages = new iOneNotePageList();
            Call(operation, token, bag => $"{pages.LoadPropertyBag(bag)} papier(s) reçu(s)", parameters);
            return pages;
        }

        /// <summary>
        /// Asks the service and reads its reply; the status message is the reader's text, or the
        /// reason of the failure.
        /// </summary>
        static bool Call(string operation, CancellationToken token, Func<PropertyBag, string> read, params (string Name, string Value)[] parameters)
        {
            try
            {
                var (success, reply) = TokenizedServiceClient.Get(ServiceBaseUrl, operation, parameters, token);
                // Parsing comes before the success check so an error reply's "error" field can
                // become the message. A reply that is not JSON throws here and its parser message
                // becomes the status.
                PropertyBag bag = JsonPropertyBags.Parse(reply);
                if (!success)
                {
                    // Throwing sends the error through the same catch, so success and failure each
                    // set the status exactly once.
                    throw new InvalidOperationException(bag.Find("error")?.Value as string ?? reply);
                }
                SetStatusMessage(read(bag));
                return true;
            }
            catch (Exception e)
            {
                // Cancellation also ends here, since OperationCanceledException is an Exception,
                // and returns false with its message.
                SetStatusMessage($"Erreur du service ({operation}) : {e.Message}");
                return false;
            }
        }

        static void SetStatusMessage(string message)
        {
            _lastServiceStatusMessage = message;
            // Copying to a local keeps a handler removed between the null check and the call from
            // leaving a null delegate.
            var handler = StatusMessageChanged;
            if (handler != null)
            {
                // The call is queued, not awaited. The message is passed in so the handler sees
                // this call's text even if a later call has already replaced the stored one.
                NSApplication.SharedApplication.BeginInvokeOnMainThread(() => handler(message));
            }
        }
    }
}
