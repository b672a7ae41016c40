/*
 * Drives the app through AppDriver, one fact for each user job. Each fact starts the app's own
 * Main on a defaults file, reaches controls by reflection through Outlet, acts on them on the main
 * thread, and checks window titles, control values, the defaults file and the error-stream log.
 * OpenSection and AddCustomSite chain the common steps and return only after the tree or the page
 * list has finished loading. The facts run one at a time, as the assembly attribute sets, because
 * state such as OneNoteServiceAccess.ServiceBaseUrl is static and shared by every run.
 */
using AppKit;
using Foundation;
using Hello_Mac;
using WebKit;
using Xunit;

namespace HelloMac.Tests
{
    /// <summary>One test a job, through the app's start as a person runs it.</summary>
    public class JobTests
    {
        [Fact]
        public void FirstRunAsksForTheLicence_LaterRunsGoStraightToTheMainWindow()
        {
            // The defaults path is kept outside the first using block so that the second run
            // reuses the file the first run wrote, together with its firstRun flag.
            string defaults;
            // A null defaults file makes the driver write a new file pointing at the notes
            // service, and the dev argument is what IsDevEnvironment reports as true below.
            using (var app = new AppDriver(null, "dev"))
            {
                defaults = app.DefaultsFile;
                var licence = app.Controller<LicenseViewController>("Licence");
                var ok = app.Outlet<NSButton>(licence, "_buttonOK");
                // While the licence is pending, no visible window is titled HelloMac.
                Assert.Null(app.Window("HelloMac"));
                Assert.True(OneNoteServiceAccess.IsDevEnvironment);

                // OK is clicked before the acceptance box is ticked, and the licence window must
                // still be there afterwards.
                app.On(() => ok.PerformClick(null));
                Assert.NotNull(app.Window("Licence"));
                app.On(() => app.Outlet<NSButton>(licence, "_checkBoxAcceptLicence").PerformClick(null));
                // Ticking the box leaves OK enabled, so the second click goes through and the main
                // window's tree loads.
                Assert.True(app.On(() => ok.Enabled));
                app.On(() => ok.PerformClick(null));

                app.TreeLoaded();
                Assert.Contains("window closed: Licence", app.Log);
                // Acceptance is written to the defaults file as firstRun true, which is what lets
                // the second run skip the licence.
                Assert.Contains("\"firstRun\":true", File.ReadAllText(defaults));
                // Quitting from the app menu must end the app thread within the 20-second join in
                // Ended.
                app.Menu("Quitter HelloMac");
                Assert.True(app.Ended);
            }
            // Reusing the file means no licence window is ever shown, and without the dev argument
            // IsDevEnvironment is false.
            using (var app = new AppDriver(defaults))
            {
                app.TreeLoaded();
                Assert.DoesNotContain("Licence", app.Log);
                Assert.False(OneNoteServiceAccess.IsDevEnvironment);
            }
        }

        [Fact]
        public void QuitInTheLicenceWindowEndsTheAppWithoutAccepting()
        {
            // With no arguments the driver makes a new defaults file, so the licence window comes
            // first.
            using var app = new AppDriver();
            var licence = app.Controller<LicenseViewController>("Licence");
            // Exit ends the app thread without writing firstRun and before the main window is ever
            // shown.
            app.On(() => app.Outlet<NSButton>(licence, "_buttonExit").PerformClick(null));
            Assert.True(app.Ended);
            Assert.DoesNotContain("firstRun", File.ReadAllText(app.DefaultsFile));
            Assert.DoesNotContain("window shown: HelloMac", app.Log);
        }

        [Fact]
        public void NotebooksTree_RefreshesAndSwitchesSite_AndShowsAFailure()
        {
            // The first five rows show the root Notebooks row and the top of the tree as it loads
            // from the notes service.
            using var app = AppDriver.StartAccepted("dev");
            var command = app.Controller<SplitViewCommandController>("HelloMac");
            var content = app.Controller<SplitViewContentController>("HelloMac");
            var outline = app.Outlet<NSOutlineView>(command, "outlineView");
            // Rows reads the outline's visible rows in display order, as OneNoteModel names, on
            // the main thread.
            string[] Rows() => app.On(() => outline.RowObjects.Cast<OneNoteModel>().Select(m => m.Name).ToArray());
            Assert.Equal(new[] { "Notebooks", "Cuisine", "Desserts", "Plats", "Voyages" }, Rows());

            // Selecting Plats adds two rows, Soupes after Plats and Bretagne after Voyages, and
            // Plats at index 3 is not a leaf.
            app.SelectRow(outline, "Plats");
            Assert.Equal(new[] { "Notebooks", "Cuisine", "Desserts", "Plats", "Soupes", "Voyages", "Bretagne" }, Rows());
            Assert.False(app.On(() => ((OneNoteModel)outline.RowObjects[3]).IsLeafItem));

            // Refresh reloads the tree, which returns to the five starting rows.
            app.On(() => app.Outlet<NSButton>(command, "_refreshButton").PerformClick(null));
            app.TreeLoaded();
            Assert.Equal(5, Rows().Length);

            // local reaches the same service through the localhost name. panne uses a loopback
            // port whose listener FreePort has already stopped, so the tree load for that site
            // fails.
            AddCustomSite(app, "local", NotesService.Url.Replace("127.0.0.1", "localhost"));
            AddCustomSite(app, "panne", $"http://127.0.0.1:{NotesService.FreePort()}/iCanardJsonSvc.svc");
            // After panne becomes current, row 1 holds an error item, and the status text starts
            // with the service error message.
            var error = app.On(() => (OneNoteModel)outline.RowObjects[1]);
            Assert.Equal(OneNoteItemType.errorItem, error.ItemType);
            // The second lambda supplies the status text shown in the timeout message.
            app.WaitFor(() => app.Outlet<NSTextView>(content, "_statusMessage").Value.StartsWith("Erreur du service"), () => app.Outlet<NSTextView>(content, "_statusMessage").Value);

            var combo = app.Outlet<NSComboBox>(command, "_comboBoxSitesMain");
            // The sites combo holds NameUrlModel items. The site added as local is listed as
            // custom-local, so its index is found by scanning 0 to Count-1, and selecting it
            // switches the site and reloads the tree.
            app.On(() => combo.SelectItem(Enumerable.Range(0, (int)combo.Count).First(i => ((NameUrlModel)combo.GetItemObject(i)).SiteName == "custom-local")));
            app.TreeLoaded();
            Assert.Equal(new[] { "Notebooks", "Cuisine", "Desserts", "Plats", "Voyages" }, Rows());
            Assert.Equal("custom-local", app.On(() => combo.StringValue));
        }

        /// <summary>
        /// Adds a custom site through the Préférences window. The third subview of the Advanced tab
        /// is the button that validates the form; a valid entry closes the window and makes the new
        /// site current, and TreeLoaded waits for its load to end.
        /// </summary>
        internal static void AddCustomSite(AppDriver app, string name, string url)
        {
            app.Menu("Préférences…");
            var prefs = app.Controller<PreferencesViewController>("Préférences");
            app.On(() => app.Outlet<NSTextFieldCell>(prefs, "_customeSiteName").StringValue = name);
            app.On(() => app.Outlet<NSTextFieldCell>(prefs, "_customUrlText").StringValue = url);
            app.On(() => ((NSButton)app.Outlet<NSTabViewItem>(prefs, "_tabAdvanced").View.Subviews[2]).PerformClick(null));
            app.WaitFor(() => app.Window("Préférences") == null);
            app.TreeLoaded();
        }

        /// <summary>
        /// Starts an accepted app, selects the named section in the outline, and waits until the
        /// page table is enabled and has at least one row. The caller owns the returned driver and
        /// must dispose it.
        /// </summary>
        static (AppDriver, SplitViewContentController) OpenSection(string section, params string[] args)
        {
            var app = AppDriver.StartAccepted(args);
            var command = app.Controller<SplitViewCommandController>("HelloMac");
            var content = app.Controller<SplitViewContentController>("HelloMac");
            app.SelectRow(app.Outlet<NSOutlineView>(command, "outlineView"), section);
            app.WaitFor(() => app.Outlet<NSTableView>(content, "_pageListTable").Enabled && app.Outlet<NSTableView>(content, "_pageListTable").RowCount > 0);
            return (app, content);
        }

        [Fact]
        public void SectionPages_AreListedAndFilteredByNameOrAuthor()
        {
            var (app, content) = OpenSection("Desserts");
            using var _ = app;
            var pages = app.Outlet<NSArrayController>(content, "_pagesArrayController");
            Assert.Equal(new[] { "Crème brûlée", "Tarte aux pommes" }, app.Names(pages));
            // The name column's header tooltip gives the page count, 2 for Desserts.
            Assert.Equal("2 papier(s)", app.On(() => app.Outlet<NSTableColumn>(content, "_pageListColumnName").HeaderToolTip));

            var filter = app.Outlet<NSTextFieldCell>(content, "_searchPagesText");
            // DUPONT is in neither page name, so it matches another field of Tarte aux pommes,
            // while brûl matches Crème brûlée by name. Both tests ignore case, and an empty filter
            // brings both pages back.
            app.Type(filter, "DUPONT");
            Assert.Equal(new[] { "Tarte aux pommes" }, app.Names(pages));
            app.Type(filter, "brûl");
            Assert.Equal(new[] { "Crème brûlée" }, app.Names(pages));
            app.Type(filter, "");
            Assert.Equal(2, app.Names(pages).Length);

            // A section's load that ends after the next section's leaves the next section's pages.
            var outline = app.Outlet<NSOutlineView>(app.Controller<SplitViewCommandController>("HelloMac"), "outlineView");
            // Soupes is selected while the service URL points at a listener that takes the request
            // and never answers. The URL is then reset, so Desserts loads from the notes service,
            // and letGo stops the listener so that the Soupes load fails last.
            var letGo = app.ClickOnHeldSite(() => app.SelectRow(outline, "Soupes"));
            app.SelectRow(outline, "Desserts");
            // Two rows show that Desserts finished loading while the Soupes request is still held.
            app.WaitFor(() => app.Names(pages).Length == 2);
            letGo();
            Assert.Equal(new[] { "Crème brûlée", "Tarte aux pommes" }, app.Names(pages));
        }

        [Fact]
        public void PageDetails_ShowTextCommentHtmlAndWords_FilteredByPrefix()
        {
            var (app, content) = OpenSection("Desserts");
            using var _ = app;
            app.SelectRow(app.Outlet<NSTableView>(content, "_pageListTable"), "Tarte aux pommes");
            var words = app.Outlet<NSArrayController>(content, "_wordsArrayController");
            // The words fill in after the page is selected, so an empty words list means the
            // details are not yet shown.
            app.WaitFor(() => app.Names(words, "Word").Length > 0);

            Assert.StartsWith("Éplucher les pommes", app.On(() => app.Outlet<NSTextView>(content, "_plainTextView").Value));
            Assert.Equal("La meilleure de toutes", app.On(() => app.Outlet<NSTextView>(content, "_textPageComment").Value));
            Assert.Contains("<h1>Tarte aux pommes</h1>", app.On(() => app.Outlet<WKWebView>(content, "_htmlContentView").HtmlString));
            // The words tab label carries the count, 13. The map keys each word to its
            // occurrences: pommes appears 2 times and la 4 times in this page.
            Assert.Equal("mots du papier (13)", app.On(() => app.Outlet<NSTabViewItem>(content, "_tabWords").Label));
            var occurrences = app.On(() => words.ArrangedObjects().Cast<OneWordModel>().ToDictionary(w => w.Word, w => w.Occurrences));
            Assert.Equal(2, occurrences["pommes"]);
            Assert.Equal(4, occurrences["la"]);

            var filter = app.Outlet<NSTextFieldCell>(content, "_searchWordsText");
            // Both outlet names return the same cell object.
            Assert.Same(filter, app.Outlet<NSTextFieldCell>(content, "_searchWordTextCell"));
            // PO keeps only pommes, so the words filter ignores case and matches from the start of
            // a word.
            app.Type(filter, "PO");
            Assert.Equal(new[] { "pommes" }, app.Names(words, "Word"));

            // A page's HTML that comes after the next page's leaves the next page's details.
            var table = app.Outlet<NSTableView>(content, "_pageListTable");
            // The Crème brûlée request is held the same way. Tarte aux pommes then loads, and the
            // hidden loading image marks that its details are shown before the held request fails.
            var letGo = app.ClickOnHeldSite(() => app.SelectRow(table, "Crème brûlée"));
            app.SelectRow(table, "Tarte aux pommes");
            app.WaitFor(() => app.Outlet<NSImageView>(content, "_imageLoadingDetails").Hidden);
            letGo();
            Assert.StartsWith("Éplucher les pommes", app.On(() => app.Outlet<NSTextView>(content, "_plainTextView").Value));
            Assert.Contains("<h1>Tarte aux pommes</h1>", app.On(() => app.Outlet<WKWebView>(content, "_htmlContentView").HtmlString));
        }

        [Fact]
        public void WordPagesWindow_SearchesWordsAndPhrases_AndGoesHome()
        {
            var (app, content) = OpenSection("Desserts");
            using var _ = app;
            app.SelectRow(app.Outlet<NSTableView>(content, "_pageListTable"), "Tarte aux pommes");
            app.WaitFor(() => app.Names(app.Outlet<NSArrayController>(content, "_wordsArrayController"), "Word").Contains("cuire"));
            app.SelectRow(app.Outlet<NSTableView>(content, "_wordsTableView"), "cuire", "Word");
            // With cuire selected in the words table, this button opens the Pages d'un mot window,
            // which searches for that word at once.
            app.On(() => app.Outlet<NSButton>(content, "_buttonOpenWordPages").PerformClick(null));

            var search = app.Controller<WordPagesViewController>("Pages d'un mot");
            var pages = app.Outlet<NSArrayController>(search, "_pagesArrayController");
            // Found waits until the search button is enabled again, which marks the end of a
            // search, and then sorts the names so that list order does not matter.
            string[] Found()
            {
                app.WaitFor(() => app.Outlet<NSButton>(search, "_buttonSearchWord").Enabled);
                return app.Names(pages).OrderBy(n => n).ToArray();
            }
            Assert.Equal(new[] { "Crème brûlée", "Soupe à l'oignon", "Tarte aux pommes" }, Found());

            var word = app.Outlet<NSTextFieldCell>(search, "_textWordToSearch");
            // Without whole word, oignon finds no page. With the whole-word box ticked, the same
            // text finds Soupe à l'oignon.
            app.Type(word, "oignon");
            Assert.Empty(Found());
            app.On(() => app.Outlet<NSButton>(search, "_checkButtonWholeWord").PerformClick(null));
            app.Type(word, "oignon");
            Assert.Equal(new[] { "Soupe à l'oignon" }, Found());

            var phrase = app.Outlet<NSTextFieldCell>(search, "_textPhraseToSearch");
            // The phrase les pommes finds the tart page. pommes cuire finds nothing until exact
            // phrase is ticked.
            app.Type(phrase, "les pommes");
            Assert.Equal(new[] { "Tarte aux pommes" }, Found());
            app.Type(phrase, "pommes cuire");
            Assert.Empty(Found());
            app.On(() => app.Outlet<NSButton>(search, "_checkBoxExactPhrase").PerformClick(null));
            app.Type(phrase, "pommes cuire");
            Assert.Equal(new[] { "Tarte aux pommes" }, Found());

            // Selecting a found page fills this window's own words tab, with the same count of 13
            // as in the main window, and its own text view.
            app.SelectRow(app.Outlet<NSTableView>(search, "_tablePageList"), "Tarte aux pommes");
            app.WaitFor(() => app.On(() => app.Outlet<NSTabViewItem>(search, "_tabWords").Label) == "mots du papier (13)");
            Assert.StartsWith("Éplucher", app.On(() => app.Outlet<NSTextView>(search, "_plainTextView").Value));

            // The main window is closed first, and Home must show it again.
            app.On(() => app.Window("HelloMac").PerformClose(null));
            app.On(() => app.Outlet<NSButton>(search, "_buttonHome").PerformClick(null));
            Assert.NotNull(app.Window("HelloMac"));
        }

        [Fact]
        public void Preferences_StoreTheDefaultSite_AndCheckTheCustomSiteForm()
        {
            using var app = AppDriver.StartAccepted("DEV1");
            app.Menu("Préférences…");
            var prefs = app.Controller<PreferencesViewController>("Préférences");
            Assert.StartsWith("HelloMac version 1.0.0", app.On(() => app.Outlet<NSTextField>(prefs, "_labelVersion_multiline").StringValue));

            // Choosing item 1 in the sites combo writes that site to the defaults file and sets
            // DefaultSiteIndex to 1.
            app.On(() => app.Outlet<NSComboBox>(prefs, "_comboBoxSites").SelectItem(1));
            Assert.Contains("fabrikam-svc.example", File.ReadAllText(app.DefaultsFile));
            Assert.Equal(1, DataSiteInfo.DefaultSiteIndex);

            var advanced = app.Outlet<NSTabViewItem>(prefs, "_tabAdvanced");
            Assert.Contains(advanced, app.On(() => app.Outlet<NSTabView>(prefs, "_tabsPreferences").Items));
            var validate = (NSButton)advanced.View.Subviews[2];
            var name = app.Outlet<NSTextFieldCell>(prefs, "_customeSiteName");
            var url = app.Outlet<NSTextFieldCell>(prefs, "_customUrlText");
            // Validate is clicked three times on a growing form: empty, then a URL that is not an
            // address, then with a name as well. Each click logs one alert, and their order shows
            // the URL is checked first, then the name, then whether the address is valid. The
            // window stays open throughout.
            app.On(() => validate.PerformClick(null));
            app.On(() => url.StringValue = "pas une adresse");
            app.On(() => validate.PerformClick(null));
            app.On(() => name.StringValue = "essai");
            app.On(() => validate.PerformClick(null));
            // Substring(7) strips the seven-character prefix "alert: " from each logged line.
            Assert.Equal(new[] { "Merci de saisir une adresse", "Merci de donner un nom à cette adresse", "Cette adresse n'est pas valide. Merci de vérifier" },
                app.Log.Split('\n').Where(l => l.StartsWith("alert: ")).Select(l => l.Substring(7)));
            Assert.NotNull(app.Window("Préférences"));
        }

        [Fact]
        public void About_ShowsVersionTextsAndReferencedAssemblies()
        {
            using var app = AppDriver.StartAccepted();
            app.Menu("À propos de HelloMac");
            var about = app.Controller<AboutViewController>("À propos de HelloMac");
            // The version label ends with the path, after a blank line.
            Assert.Contains("\n\nPath: ", app.On(() => app.Outlet<NSTextField>(about, "_labelVersion_multiline").StringValue));
            Assert.Equal(LicenseInfo.LicenseText, app.On(() => app.Outlet<NSTextView>(about, "_textAboutLicense").Value));
            Assert.Equal(LicenseInfo.MerciText, app.On(() => app.Outlet<NSTextView>(about, "_textMerci").Value));
            // Reads each referenced assembly name from the About window's array, by index on the
            // main thread. The list must include iJob5Tokenizer and must already be sorted.
            var names = app.On(() => Enumerable.Range(0, (int)about.ReferencesArray.Count).Select(i => about.ReferencesArray.GetItem<NamedItemModel>((nuint)i).Name).ToList());
            Assert.Contains("iJob5Tokenizer", names);
            Assert.Equal(names.OrderBy(n => n), names);
        }

        [Fact]
        public void Reopen_ShowsTheMainWindowAgain_AndClosingItQuits()
        {
            using var app = AppDriver.StartAccepted();
            // The window is hidden with OrderOut, and Reopen must show it again. Closing it then
            // ends the app thread.
            app.On(() => app.Window("HelloMac").OrderOut(null));
            app.On(() => NSApplication.SharedApplication.Reopen());
            Assert.NotNull(app.Window("HelloMac"));
            app.On(() => app.Window("HelloMac").PerformClose(null));
            Assert.True(app.Ended);
        }

        [Fact]
        public void PageListControl_LoadsTheSectionPages_AndAnEmptyIdClearsThem()
        {
            // No app runs here: the control is built on the test thread, so the service URL is set
            // by hand. Setting SectionDbId to s1 loads its two pages before the next line, and an
            // empty id empties the list.
            OneNoteServiceAccess.ServiceBaseUrl = NotesService.Url;
            var control = new ctrlPageList { SectionDbId = "s1" };
            Assert.Equal(2, (int)control.PageListDataSource.Count);
            control.SectionDbId = "";
            Assert.Equal(0, (int)control.PageListDataSource.Count);
        }
    }
}
