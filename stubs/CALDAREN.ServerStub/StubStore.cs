// Stands in for the product's server: the sample data from data.json, held in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.ServerStub;

public class StubUser
{
    /// <summary>Account id, sent as the "sub" claim.</summary>
    public string Id { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public string FullName { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public string DisplayDateFormat { get; set; }
    public List<UserSiteAccess> Access { get; set; } = new();
    public List<Guid> Favourites { get; set; } = new();
    public List<StubAlert> Alerts { get; set; } = new();
    public ActiveUserDevice ActiveDevice { get; set; }

    public UserSiteAccess AccessTo(CaldarenSite site) => Access.FirstOrDefault(a => a.Site == site);
    public bool CanSee(CaldarenSite site) => AccessTo(site) != null;
    public bool IsPremium(CaldarenSite site) => AccessTo(site)?.UserType == UserType.PREMIUM;
}

public class StubAlert
{
    public Guid Id { get; set; }
    public AlertType Type { get; set; }
    public int? CommentaryId { get; set; }
    public Guid? ResourceGuid { get; set; }
    public DateTime Date { get; set; }
    public DateTime? DateRead { get; set; }
}

/// <summary>An idea with everything hanging off it. Commentaries holds all of them, newest first.</summary>
public class StubIdea : Idea
{
    public string TickerFullName { get; set; }
    public int ReadCount { get; set; }
    public List<IdeaEvent> Events { get; set; } = new();
    public List<IdeaResource> Research { get; set; } = new();
    public List<IdeaResource> Filings { get; set; } = new();
    public List<IdeaResource> Notes { get; set; } = new();
    public List<IdeaCondition> Conditions { get; set; } = new();
    public List<IdeaContact> Contacts { get; set; } = new();
    public NavTable Nav { get; set; }
}

public class MaRow : MergerArbitrage { public CaldarenSite Site { get; set; } public bool Archived { get; set; } }
public class HcRow : HoldingCompany { public CaldarenSite Site { get; set; } }
public class SsRow : SS { public bool Archived { get; set; } }

public class StubStore
{
    public List<Author> Authors { get; set; } = new();
    public List<StubUser> Users { get; set; } = new();
    public List<StubIdea> Ideas { get; set; } = new();
    public List<MaRow> MergerArbitrage { get; set; } = new();
    public List<HcRow> HoldingCompanies { get; set; } = new();
    public List<SsRow> Ss { get; set; } = new();
    public List<SC> Sc { get; set; } = new();

    /// <summary>Taken around every change and every read of changing state.</summary>
    public readonly object Gate = new();
    /// <summary>Documents made by GeneratePdfs, by id, until their code expires.</summary>
    public readonly ConcurrentDictionary<string, (string Html, DateTime Expires)> Pdfs = new();
    private Dictionary<Guid, StubIdea> _ideas = new();
    private Dictionary<int, Commentary> _commentaries = new();
    private Dictionary<Guid, IdeaResource> _resources = new();

    /// <summary>Web defaults; dates without a zone ("2026-10-08") are read as UTC.</summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { Converters = { new UtcDates() } };

    private class UtcDates : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) =>
            DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) => writer.WriteStringValue(value);
    }

    public static StubStore Load(string path)
    {
        var store = JsonSerializer.Deserialize<StubStore>(File.ReadAllText(path), Json);
        store.Prepare();
        return store;
    }

    public static string FileRoot(CaldarenSite site) => site switch
    {
        CaldarenSite.Asia => "https://asia.research-portal.example",
        CaldarenSite.Eu => "https://eu.research-portal.example",
        _ => "https://us.research-portal.example"
    };

    /// <summary>Fills the fields the file leaves out: links back to the idea, ids, default dates.</summary>
    private void Prepare()
    {
        int resourceId = 0, conditionId = 0, contactId = 0;
        foreach (var idea in Ideas)
        {
            var ticker = new Ticker { TickerCode = idea.TickerCode, TickerFullName = idea.TickerFullName };
            idea.Overview ??= new IdeaOverview();
            var comments = (idea.Commentaries ?? Enumerable.Empty<Commentary>()).OrderByDescending(c => c.DateCreated).ThenByDescending(c => c.Id).ToList();
            foreach (var c in comments)
            {
                c.IdeaGuid = idea.IdeaGuid; c.Site = idea.Site; c.IdeaType = idea.IdeaType;
                c.TickerCode = idea.TickerCode; c.TickerFullName = idea.TickerFullName;
                c.Type ??= "Commentary"; c.Img ??= idea.Image; c.ContentLong ??= c.Content;
                c.Author = Authors.FirstOrDefault(a => a.Id == c.Author?.Id) ?? c.Author;
                _commentaries[c.Id] = c;
            }
            idea.Commentaries = comments;
            for (int i = 0; i < idea.Events.Count; i++)
            {
                var e = idea.Events[i];
                e.IdeaEventGuid ??= MakeGuid($"event/{idea.IdeaGuid}/{i}").ToString();
                e.IdeaGuid = idea.IdeaGuid; e.Site = idea.Site; e.IdeaType = idea.IdeaType; e.Ticker = ticker;
                if (e.DateCreated == default) e.DateCreated = e.Date;
                if (e.DateUpdated == default) e.DateUpdated = e.DateCreated;
            }
            foreach (var (list, type) in new[] { (idea.Research, "Research"), (idea.Filings, "Company Filing"), (idea.Notes, "Note") })
                foreach (var r in list)
                {
                    r.IdeaResourceID = ++resourceId;
                    r.IdeaGuid = idea.IdeaGuid; r.Site = idea.Site; r.Ticker = ticker; r.Type ??= type;
                    if (r.DateCreated == default) r.DateCreated = r.Date;
                    if (r.DateUpdated == default) r.DateUpdated = r.Date;
                    // A resource without a link is a file on the regional portal.
                    if (r.Link == null) r.FileUrl ??= $"{FileRoot(idea.Site)}/resources/fileviewer/{r.IdeaResourceGuid}";
                    _resources[r.IdeaResourceGuid] = r;
                }
            foreach (var c in idea.Conditions)
            {
                c.IdeaConditionID = ++conditionId;
                if (c.IdeaConditionGuid == Guid.Empty) c.IdeaConditionGuid = MakeGuid($"condition/{conditionId}");
                c.IdeaGuid = idea.IdeaGuid; c.Site = idea.Site;
                if (c.DateUpdated == default) c.DateUpdated = c.DateCreated;
            }
            foreach (var c in idea.Contacts)
            {
                c.IdeaContactID = ++contactId;
                if (c.IdeaContactGuid == Guid.Empty) c.IdeaContactGuid = MakeGuid($"contact/{contactId}");
                c.IdeaGuid = idea.IdeaGuid; c.Site = idea.Site; c.Company ??= idea.IdeaName;
                if (c.DateUpdated == default) c.DateUpdated = c.DateCreated;
            }
            if (idea.Nav != null)
            {
                idea.Nav.IdeaGuid = idea.IdeaGuid; idea.Nav.IdeaName = idea.IdeaName; idea.Nav.TickerCode = idea.TickerCode;
                idea.Nav.TickerLastTradedPrice = idea.TickerLastTradedPrice; idea.Nav.Flag = idea.IdeaFlag;
            }
            _ideas[idea.IdeaGuid] = idea;
        }
    }

    private static Guid MakeGuid(string seed) => new(MD5.HashData(Encoding.UTF8.GetBytes(seed)));

    public StubIdea FindIdea(Guid id) => _ideas.GetValueOrDefault(id);
    public StubIdea FindIdea(CaldarenSite site, string id) =>
        Guid.TryParse(id, out var g) && _ideas.TryGetValue(g, out var idea) && idea.Site == site ? idea : null;
    public Commentary FindCommentary(int id) => _commentaries.GetValueOrDefault(id);
    public IdeaResource FindResource(Guid id) => _resources.GetValueOrDefault(id);
    public StubUser FindUser(string id) => Users.FirstOrDefault(u => u.Id == id);

    /// <summary>Sign-in accepts the user name or the email, case-insensitively, and the exact password.</summary>
    public StubUser CheckPassword(string login, string password)
    {
        lock (Gate)
            return Users.FirstOrDefault(u => (string.Equals(u.UserName, login, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.Email, login, StringComparison.OrdinalIgnoreCase)) && u.Password == password && password != null);
    }

    public IEnumerable<Commentary> CommentariesOf(CaldarenSite site) =>
        Ideas.Where(i => i.Site == site).SelectMany(i => i.Commentaries).OrderByDescending(c => c.DateCreated).ThenByDescending(c => c.Id);
    public IEnumerable<Commentary> AllCommentaries() =>
        Ideas.SelectMany(i => i.Commentaries).OrderByDescending(c => c.DateCreated).ThenByDescending(c => c.Id);

    /// <summary>Premium content is locked, and its text and links withheld, unless the user is PREMIUM on its site.</summary>
    public static Commentary View(Commentary c, StubUser user)
    {
        var copy = Clone(c);
        copy.IsLocked = c.IsPremium && !user.IsPremium(c.Site);
        if (copy.IsLocked) { copy.Content = null; copy.ContentLong = null; }
        return copy;
    }

    public static IdeaResource View(IdeaResource r, StubUser user)
    {
        var copy = Clone(r);
        copy.IsLocked = r.IsPremium && !user.IsPremium(r.Site);
        if (copy.IsLocked) { copy.Link = null; copy.FileUrl = null; }
        return copy;
    }

    /// <summary>The idea as the API returns it: this user's favourite flag and the newest commentaries.</summary>
    public static Idea View(StubIdea i, StubUser user, int commentaries) => new()
    {
        IdeaName = i.IdeaName, IdeaType = i.IdeaType, IdeaSysname = i.IdeaSysname, IdeaFlag = i.IdeaFlag,
        TickerCode = i.TickerCode, TickerLastTradedPrice = i.TickerLastTradedPrice, IdeaGuid = i.IdeaGuid,
        Favourite = user.Favourites.Contains(i.IdeaGuid), Image = i.Image, Overview = i.Overview, Site = i.Site,
        IsCALDARENGeneral = i.IsCALDARENGeneral, Status = i.Status,
        Commentaries = i.Commentaries.Take(commentaries).Select(c => View(c, user)).ToList()
    };

    public static T Clone<T>(T item) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(item, Json), Json);

    /// <summary>Pages from 1. A page past the end has no results.</summary>
    public static PagedResult<T> Page<T>(IEnumerable<T> items, int page, int pageSize) => Page(items, page, pageSize, x => x);

    /// <summary>Pages, then maps only the items on the page.</summary>
    public static PagedResult<TOut> Page<TIn, TOut>(IEnumerable<TIn> items, int page, int pageSize, Func<TIn, TOut> map)
    {
        page = Math.Max(page, 1);
        pageSize = pageSize < 1 ? 10 : Math.Min(pageSize, 1000);
        var list = items.ToList();
        var skip = (int)Math.Min(int.MaxValue, (long)(page - 1) * pageSize);
        return new PagedResult<TOut>
        {
            Results = list.Skip(skip).Take(pageSize).Select(map).ToList(),
            CurrentPage = page,
            PageSize = pageSize,
            TotalCount = list.Count,
            TotalPages = (list.Count + pageSize - 1) / pageSize
        };
    }
}
