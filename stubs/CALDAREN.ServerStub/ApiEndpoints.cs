// Stands in for the product's server: the api/ routes the client calls, answered from memory.
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Net;
using System.Text;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Shared.Requests;

// Reference types below count as "not null", so minimal APIs answer 400 for a missing body or
// query value instead of passing null (annotations only: no nullable warnings).
#nullable enable annotations

namespace CALDAREN.ServerStub;

public static class ApiEndpoints
{
    private static StubUser Me(HttpContext ctx, StubStore data) => data.FindUser(ctx.User.FindFirst("sub")?.Value);
    private static IResult Forbidden() => Results.StatusCode(StatusCodes.Status403Forbidden);
    private static bool OfTypes(IdeaType type, List<IdeaType> filters) => filters == null || filters.Count == 0 || filters.Contains(type);

    /// <summary>DataAnnotations errors keyed by property name, or null when the object is valid.</summary>
    private static Dictionary<string, List<string>> Validate(object model)
    {
        var results = new List<ValidationResult>();
        if (model == null) return new() { [""] = new() { "A request body is required." } };
        if (Validator.TryValidateObject(model, new ValidationContext(model), results, validateAllProperties: true)) return null;
        return results.SelectMany(r => (r.MemberNames.Any() ? r.MemberNames : new[] { "" }).Select(m => (m, r.ErrorMessage)))
            .GroupBy(x => x.m).ToDictionary(g => g.Key, g => g.Select(x => x.ErrorMessage).ToList());
    }

    public static void MapApi(this WebApplication app)
    {
        var api = app.MapGroup("/api");

        // Tables
        api.MapGet("/MergerArbitrage/Get", (CaldarenSite site, bool? archived, HttpContext ctx, StubStore data) =>
            !Me(ctx, data).CanSee(site) ? Forbidden()
            : Results.Ok(data.MergerArbitrage.Where(m => m.Site == site && m.Archived == (archived ?? false)).Cast<MergerArbitrage>().ToList()));
        api.MapGet("/HoldingCompanies/Get", (CaldarenSite site, HttpContext ctx, StubStore data) =>
            !Me(ctx, data).CanSee(site) ? Forbidden() : Results.Ok(data.HoldingCompanies.Where(h => h.Site == site).Cast<HoldingCompany>().ToList()));
        api.MapGet("/SS/Get", (CaldarenSite site, bool? archived, HttpContext ctx, StubStore data) =>
            !Me(ctx, data).CanSee(site) ? Forbidden()
            : Results.Ok(data.Ss.Where(s => s.Site == site && s.Archived == (archived ?? false)).Cast<SS>().ToList()));
        api.MapGet("/SC/Get", (CaldarenSite site, HttpContext ctx, StubStore data) =>
            !Me(ctx, data).CanSee(site) ? Forbidden() : Results.Ok(data.Sc.Where(s => s.Site == site).ToList()));

        // Preferences
        api.MapGet("/preferences/getUserPreferences", (HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            lock (data.Gate)
                return Results.Ok(new UserPreferences { DisplayDateFormat = me.DisplayDateFormat, Email = me.Email, FullName = me.FullName, PhoneNumber = me.PhoneNumber });
        });
        api.MapPut("/preferences/UpdateUserDetails", (UpdateUserDetails body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            var errors = Validate(body);
            lock (data.Gate)
            {
                if (errors == null && data.Users.Any(u => u != me && string.Equals(u.Email, body.Email, StringComparison.OrdinalIgnoreCase)))
                    errors = new() { ["Email"] = new() { "This email address is already in use." } };
                if (errors != null) return Results.BadRequest(errors);
                me.Email = body.Email; me.FullName = body.FullName; me.PhoneNumber = body.PhoneNumber;
            }
            return Results.Ok();
        });
        api.MapPut("/preferences/UpdatePassword", (UpdateUserPassword body, HttpContext ctx, StubStore data) =>
        {
            var errors = Validate(body);
            if (errors != null) return Results.BadRequest(errors);
            var me = Me(ctx, data);
            lock (data.Gate) me.Password = body.Password;
            return Results.Ok();
        });
        api.MapPut("/preferences/updateDateFormat", (string displayDateFormat, HttpContext ctx, StubStore data) =>
        {
            if (string.IsNullOrWhiteSpace(displayDateFormat))
                return Results.BadRequest(new Dictionary<string, List<string>> { ["DisplayDateFormat"] = new() { "A date format is required." } });
            var me = Me(ctx, data);
            lock (data.Gate) me.DisplayDateFormat = displayDateFormat;
            return Results.Ok();
        });

        // Ideas
        api.MapGet("/idea/Get", (CaldarenSite site, string id, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(site)) return Forbidden();
            var idea = data.FindIdea(site, id);
            if (idea == null) return Results.NotFound();
            lock (data.Gate) return Results.Ok(StubStore.View(idea, me, 10));
        });
        api.MapGet("/idea/Nav", (CaldarenSite site, string id, HttpContext ctx, StubStore data) =>
        {
            if (!Me(ctx, data).CanSee(site)) return Forbidden();
            var nav = data.FindIdea(site, id)?.Nav;
            return nav == null ? Results.NotFound() : Results.Ok(nav);
        });
        MapIdeaList(api, "/Idea/Conditions", i => i.Conditions.OrderByDescending(c => c.DateCreated), (c, _) => c);
        MapIdeaList(api, "/Idea/Contacts", i => i.Contacts.OrderByDescending(c => c.DateCreated), (c, _) => c);
        MapIdeaList(api, "/Idea/Events", i => i.Events.OrderByDescending(e => e.Date), (e, _) => e);
        MapIdeaList(api, "/Idea/Research", i => i.Research.OrderByDescending(r => r.Date), StubStore.View);
        MapIdeaList(api, "/Idea/CompanyFilings", i => i.Filings.OrderByDescending(r => r.Date), StubStore.View);
        MapIdeaList(api, "/Idea/Notes", i => i.Notes.OrderByDescending(r => r.Date), StubStore.View);
        api.MapPost("/Idea/Favourites", (PagedRequest body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(body.site)) return Forbidden();
            lock (data.Gate)
            {
                var ideas = Enumerable.Reverse(me.Favourites).Select(data.FindIdea).Where(i => i != null && i.Site == body.site).ToList();
                return Results.Ok(StubStore.Page(ideas, body.page, body.pageSize, i => StubStore.View(i, me, 1)));
            }
        });

        // Dashboard
        api.MapPost("/Dashboard/Research", (PagedRequest body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(body.site)) return Forbidden();
            var items = data.Ideas.Where(i => i.Site == body.site).SelectMany(i => i.Research).OrderByDescending(r => r.Date).ThenByDescending(r => r.IdeaResourceID);
            return Results.Ok(StubStore.Page(items, body.page, body.pageSize, r => StubStore.View(r, me)));
        });
        api.MapPost("/Dashboard/Events", (PagedRequest body, HttpContext ctx, StubStore data) =>
        {
            if (!Me(ctx, data).CanSee(body.site)) return Forbidden();
            var items = data.Ideas.Where(i => i.Site == body.site).SelectMany(i => i.Events).OrderByDescending(e => e.Date).ThenBy(e => e.IdeaEventGuid);
            return Results.Ok(StubStore.Page(items, body.page, body.pageSize));
        });

        // Commentaries
        api.MapPost("/Commentary/Paged", (CommentariesRequest body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(body.site)) return Forbidden();
            return Results.Ok(StubStore.Page(data.CommentariesOf(body.site).Where(c => OfTypes(c.IdeaType, body.filters)), body.page, body.pageSize, c => StubStore.View(c, me)));
        });
        api.MapPost("/Commentary/MostRead", (CommentariesRequest body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(body.site)) return Forbidden();
            var ideas = data.Ideas.Where(i => i.Site == body.site && OfTypes(i.IdeaType, body.filters)).OrderByDescending(i => i.ReadCount);
            lock (data.Gate) return Results.Ok(StubStore.Page(ideas, body.page, body.pageSize, i => StubStore.View(i, me, 1)));
        });
        api.MapPost("/Commentary/Idea", (CommentariesRequest body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(body.site)) return Forbidden();
            var idea = data.FindIdea(body.site, body.ideaGuid);
            return idea == null ? Results.NotFound() : Results.Ok(StubStore.Page(idea.Commentaries, body.page, body.pageSize, c => StubStore.View(c, me)));
        });
        api.MapPost("/Commentary/Global", (PagedItem body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            return Results.Ok(StubStore.Page(data.AllCommentaries(), body.Page, body.PageSize, c => new GlobalCommentary
            {
                TickerCode = c.TickerCode, TickerFullName = c.TickerFullName, Site = c.Site, DateCreated = c.DateCreated, Title = c.Title,
                IdeaGuid = c.IdeaGuid, CommentaryGuid = c.CommentaryGuid, IdeaType = c.IdeaType, Img = c.Img,
                IsPremium = c.IsPremium, IsLocked = c.IsPremium && !me.IsPremium(c.Site)
            }));
        });

        // Favourites
        api.MapPost("/Favourites/Commentaries", (CommentariesRequest body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            List<StubIdea> ideas;
            lock (data.Gate) ideas = me.Favourites.Select(data.FindIdea).Where(i => i != null && me.CanSee(i.Site) && OfTypes(i.IdeaType, body.filters)).ToList();
            var items = ideas.SelectMany(i => i.Commentaries).OrderByDescending(c => c.DateCreated).ThenByDescending(c => c.Id);
            return Results.Ok(StubStore.Page(items, body.page, body.pageSize, c => StubStore.View(c, me)));
        });
        api.MapPost("/Favourites/FavouriteIdea", (CaldarenSite site, string id, bool isFavourite, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(site)) return Forbidden();
            var idea = data.FindIdea(site, id);
            if (idea == null) return Results.NotFound();
            lock (data.Gate)
            {
                me.Favourites.Remove(idea.IdeaGuid);
                if (isFavourite) me.Favourites.Add(idea.IdeaGuid);
            }
            return Results.Ok();
        });

        // Search
        api.MapPost("/search/fuzzysearch", (FuzzySearchRequest body, HttpContext ctx, StubStore data) =>
        {
            var errors = Validate(body);
            if (errors != null) return Results.ValidationProblem(errors.ToDictionary(e => e.Key, e => e.Value.ToArray()));
            var me = Me(ctx, data);
            var term = body.SearchTerm.Trim();
            bool Has(string s) => s != null && s.Contains(term, StringComparison.OrdinalIgnoreCase);
            var items = data.AllCommentaries().Where(c => me.CanSee(c.Site) &&
                (Has(c.Title) || Has(c.Content) || Has(c.TickerCode) || Has(c.TickerFullName) || Has(data.FindIdea(c.IdeaGuid)?.IdeaName)));
            return Results.Ok(StubStore.Page(items, body.Page, body.PageSize, c => StubStore.View(c, me)));
        });
        api.MapGet("/search/GetIdeas", (CaldarenSite site, HttpContext ctx, StubStore data) =>
            !Me(ctx, data).CanSee(site) ? Forbidden()
            : Results.Ok(data.Ideas.Where(i => i.Site == site).Select(i => new IdeaSearchResult
            {
                Id = i.IdeaGuid, TickerCode = i.TickerCode, TickerFullName = i.TickerFullName, Flag = i.IdeaFlag,
                IdeaType = i.IdeaType, Site = i.Site, Status = i.Status
            }).ToList()));

        // Security
        api.MapGet("/Security/SiteAccess", (HttpContext ctx, StubStore data) =>
            Results.Ok(Me(ctx, data).Access.Select(a => new UserSiteAccess { UserID = a.UserID, Site = a.Site, UserType = a.UserType }).ToList()));
        api.MapPost("/Security/SetActiveUserDevice", (ActiveUserDevice body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            lock (data.Gate) me.ActiveDevice = new ActiveUserDevice { Id = body.Id, Date = body.Date };
            return Results.Ok();
        });
        api.MapPost("/Security/RemoveActiveUserDevice", (ActiveUserDevice body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            lock (data.Gate) if (me.ActiveDevice?.Id == body.Id) me.ActiveDevice = null;
            return Results.Ok();
        });
        api.MapPost("/Security/IsActiveDeviceAvailable", (ActiveUserDevice body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            lock (data.Gate) return Results.Ok(me.ActiveDevice == null || me.ActiveDevice.Id == body.Id);
        });
        api.MapPost("/Security/GeneratePdfs", (CaldarenSiteGeneratePdfRequest body, HttpContext ctx, StubStore data, IConfiguration config) =>
            Results.Ok(GeneratePdf(body, Me(ctx, data), data, config["EncryptionKey"], OidcEndpoints.Origin(ctx.Request))));

        // Alerts
        api.MapGet("/Alerts/UnreadCount", (HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            lock (data.Gate) return Results.Ok(me.Alerts.Count(a => a.DateRead == null));
        });
        api.MapGet("/Alerts/Paged", (int? page, int? pageSize, bool? isRead, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            lock (data.Gate)
            {
                var items = me.Alerts.Where(a => (a.DateRead != null) == (isRead ?? false)).OrderByDescending(a => a.Date).ThenBy(a => a.Id).ToList();
                return Results.Ok(StubStore.Page(items, page ?? 1, pageSize ?? 10, a => Alert(a, me, data)));
            }
        });
        api.MapPost("/Alerts/MarkAllAsRead", (HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            var now = DateTime.UtcNow;
            lock (data.Gate) foreach (var a in me.Alerts.Where(a => a.DateRead == null)) a.DateRead = now;
            return Results.Ok();
        });

        // The commentary documents made by GeneratePdfs; the link itself is the secret.
        app.MapGet("/pdfs/{id}", (string id, StubStore data) =>
            data.Pdfs.TryGetValue(id, out var doc) && doc.Expires > DateTime.UtcNow ? Results.Content(doc.Html, "text/html; charset=utf-8") : Results.NotFound());
    }

    /// <summary>POST {site, id, page, pageSize}: one list of one idea, paged.</summary>
    private static void MapIdeaList<T, TOut>(RouteGroupBuilder api, string route, Func<StubIdea, IEnumerable<T>> list, Func<T, StubUser, TOut> view) =>
        api.MapPost(route, (PagedRequest body, HttpContext ctx, StubStore data) =>
        {
            var me = Me(ctx, data);
            if (!me.CanSee(body.site)) return Forbidden();
            var idea = data.FindIdea(body.site, body.id);
            return idea == null ? Results.NotFound() : Results.Ok(StubStore.Page(list(idea), body.page, body.pageSize, x => view(x, me)));
        });

    private static AlertDto Alert(StubAlert a, StubUser me, StubStore data)
    {
        var dto = new AlertDto { Id = a.Id, Date = a.Date, DateRead = a.DateRead, Type = a.Type };
        if (a.Type == AlertType.Commentary && a.CommentaryId is int cid && data.FindCommentary(cid) is { } c)
        {
            dto.Commentary = StubStore.View(c, me); dto.IdeaGuid = c.IdeaGuid; dto.Site = c.Site;
        }
        else if (a.Type == AlertType.Research && a.ResourceGuid is Guid rid && data.FindResource(rid) is { } r)
        {
            dto.Resource = StubStore.View(r, me); dto.IdeaGuid = r.IdeaGuid; dto.Site = r.Site;
        }
        return dto;
    }

    /// <summary>
    /// Checks the request the way the commentary site would and, if it holds, keeps a plain
    /// document of the chosen commentaries (in the order asked) at /pdfs/&lt;id&gt;. Premium ones the
    /// user may not read keep their title with the premium notice, as the idea page shows them.
    /// </summary>
    private static CaldarenSiteGeneratePdfResponse GeneratePdf(CaldarenSiteGeneratePdfRequest req, StubUser me, StubStore data, string key, string origin)
    {
        static CaldarenSiteGeneratePdfResponse Fail(string message) => new() { success = false, message = message };
        if (req == null) return Fail("A request body is required.");
        var access = Guid.TryParse(req.userID, out var userId) ? me.Access.FirstOrDefault(a => a.UserID == userId) : null;
        if (access == null) return Fail("The user id does not belong to the signed-in user.");
        var idea = data.FindIdea(access.Site, req.ideaguid);
        if (idea == null) return Fail("The idea was not found.");
        var plain = ExpiryCode.Decrypt(req.code, key);
        if (plain == null || !DateTime.TryParseExact(plain, "u", CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var expires))
            return Fail("The code is not valid.");
        if (expires <= DateTime.UtcNow) return Fail("The code has expired.");
        var ids = (req.commentaryItems ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (ids.Length == 0) return Fail("No commentaries were chosen.");
        var chosen = new List<Commentary>();
        foreach (var s in ids)
        {
            var c = int.TryParse(s, out var id) ? idea.Commentaries.FirstOrDefault(x => x.Id == id) : null;
            if (c == null) return Fail($"Commentary {s} does not belong to this idea.");
            chosen.Add(c);
        }
        static string H(string s) => WebUtility.HtmlEncode(s ?? "");
        var html = new StringBuilder($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{H(idea.IdeaName)} - commentaries</title></head><body>")
            .Append($"<h1>{H(idea.IdeaName)} ({H(idea.TickerCode)})</h1>");
        foreach (var c in chosen)
            html.Append($"<article><h2>{H(c.Title)}</h2><p><small>{c.DateCreated:dd MMM yyyy} - {H(c.Author?.Name)}</small></p>{(c.IsPremium && access.UserType != UserType.PREMIUM ? "<p>This is premium content. Upgrade your access to read this commentary.</p>" : c.ContentLong ?? c.Content)}</article>");
        html.Append("</body></html>");
        var docId = Guid.NewGuid().ToString("N");
        data.Pdfs[docId] = (html.ToString(), expires);
        return new CaldarenSiteGeneratePdfResponse { success = true, url = $"{origin}/pdfs/{docId}" };
    }
}
