// Replacement of the notes web service (…/iCanardJsonSvc.svc) that the app reads. It serves the
// operations that OneNoteServiceAccess calls from a JSON data file of notebooks, sections (nested as
// groups) and pages, named on the command line:
//   dotnet run --project stubs/NotesService -- --urls http://127.0.0.1:5080 stubs/NotesService/notes.json
// Each request's token is checked with Tokenizer.IsValidToken; search text is decoded with
// Tokenizer.DecodeString. A bad token or an unknown id gets an error reply.
using System.Text.Json;
using System.Text.RegularExpressions;
using iJob5Tokenizer;

var dataFile = args.Last(a => File.Exists(a));
var notebooks = JsonSerializer.Deserialize<List<Notebook>>(File.ReadAllText(dataFile), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

IEnumerable<(Section Section, Section Parent, Notebook Book, int Level)> Sections(Notebook book, Section parent, IEnumerable<Section> sections, int level) =>
    sections.SelectMany(s => new[] { (s, parent, book, level) }.Concat(Sections(book, s, s.Sections, level + 1)));
var allSections = notebooks.SelectMany(b => Sections(b, null, b.Sections, 1)).ToList();
var allPages = allSections.SelectMany(s => s.Section.Pages.Select(p => (Page: p, s.Section))).ToList();

static List<string> Words(string text) => Regex.Matches(text ?? "", @"[\p{L}\p{N}]+").Select(m => m.Value.ToLowerInvariant()).ToList();
var pageWords = allPages.ToDictionary(p => p.Page.Id, p => Words(p.Page.Text));
var totals = pageWords.Values.SelectMany(w => w).GroupBy(w => w).ToDictionary(g => g.Key, g => g.Count());

object PageReply(IEnumerable<(Page Page, Section Section)> pages) => new
{
    iOneNotePage = pages.Select(p => new
    {
        page_id = p.Page.Id, page_name = p.Page.Name, all_authors = p.Page.Authors, page_comment = p.Page.Comment,
        plain_text_content = p.Page.Text, display_order = p.Page.Order, section_name = p.Section.Name,
    })
};
IResult Error(int status, string message) => Results.Json(new { error = message }, statusCode: status);

var app = WebApplication.CreateBuilder(args).Build();
app.MapGet("/iCanardJsonSvc.svc/{operation}", (string operation, HttpRequest request) =>
{
    string Query(string name) => request.Query[name].ToString();
    if (!Tokenizer.IsValidToken(Query("token")))
        return Error(401, "jeton refusé");
    var page = allPages.FirstOrDefault(p => p.Page.Id == Query("pageId"));
    switch (operation)
    {
        case "NoteBooks":
            return Results.Json(new
            {
                iOneNoteBook = notebooks.Select(b => new { id = b.Id, name = b.Name, notebook_comment = b.Comment }),
                iOneNoteSection = allSections.Select(s => new Dictionary<string, object>
                {
                    ["id"] = s.Section.Id, ["name"] = s.Section.Name, ["section_comment"] = s.Section.Comment, ["nest_level"] = s.Level,
                    [s.Parent == null ? "notebook_id" : "parent_section_id"] = s.Parent?.Id ?? s.Book.Id,
                }),
            });
        case "SectionPages":
            var section = allSections.FirstOrDefault(s => s.Section.Id == Query("sectionId")).Section;
            return section == null ? Error(404, "section inconnue : " + Query("sectionId"))
                : Results.Json(PageReply(section.Pages.Select(p => (p, section))));
        case "PageWords":
            return page.Page == null ? Error(404, "page inconnue : " + Query("pageId"))
                : Results.Json(new { iOneWord = pageWords[page.Page.Id].Distinct().Select(w => new { word = w, occurrences = totals[w] }) });
        case "PageHtml":
            return page.Page == null ? Error(404, "page inconnue : " + Query("pageId")) : Results.Json(new { html_content = page.Page.Html });
        case "WordPages":
            var word = Tokenizer.DecodeString(Query("word")).ToLowerInvariant();
            bool whole = bool.Parse(Query("wholeWord"));
            return Results.Json(PageReply(allPages.Where(p => pageWords[p.Page.Id].Any(w => whole ? w == word : w.Contains(word)))));
        case "PhrasePages":
            var phrase = Words(Tokenizer.DecodeString(Query("phrase")));
            bool exact = bool.Parse(Query("exactPhrase"));
            return Results.Json(PageReply(allPages.Where(p => exact
                ? (" " + string.Join(" ", pageWords[p.Page.Id]) + " ").Contains(" " + string.Join(" ", phrase) + " ")
                : phrase.All(pageWords[p.Page.Id].Contains))));
        default:
            return Error(404, "opération inconnue : " + operation);
    }
});
app.Run();

record Page(string Id, string Name, string Authors, string Comment, string Text, string Html, int Order);
record Section(string Id, string Name, string Comment, List<Section> Sections, List<Page> Pages)
{
    public List<Section> Sections { get; init; } = Sections ?? new List<Section>();
    public List<Page> Pages { get; init; } = Pages ?? new List<Page>();
}
record Notebook(string Id, string Name, string Comment, List<Section> Sections);
