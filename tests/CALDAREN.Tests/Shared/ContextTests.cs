/*
 * Tests that the data context works with both of its database setups. The first test builds a
 * context from options over an in-memory SQLite connection, creates the schema, saves an idea with
 * its commentary, event, favourite and analyst, then reads them back through a second context. The
 * other two tests check only configuration: which provider and database the connection-string
 * constructor selects, and whether the parameterless constructor's connection string trusts the
 * server certificate.
 */
using CALDAREN.Shared.Data;
using CALDAREN.Shared.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System.Text.RegularExpressions;
using Xunit;

namespace CALDAREN.Tests.Shared;

public class ContextTests
{
    [Fact]
    public void OptionsConstructor_CreatesSchema_AndSavesAnIdeaWithItsRelations()
    {
        // An in-memory SQLite database exists only while its connection is open, so the connection
        // is opened here and kept open for the whole test; both contexts then share one database.
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        var options = new DbContextOptionsBuilder<CALDAREN_Context>().UseSqlite(connection).Options;

        using (var context = new CALDAREN_Context(options))
        {
            // EnsureCreated is not used here; CreateTables renames the indexes before the schema
            // is built.
            CreateTables(context, connection);
            var analyst = new AspNetUsers { Id = "u1", UserName = "analyst", Email = "a@example.test" };
            var idea = new Idea { IdeaGuid = "g-1", IdeaName = "Target plc", IdeaType = "MA", IdeaAnalyst = analyst, TickerCode = "TGT LN" };
            idea.Commentaries.Add(new Commentaries { CommentaryGuid = "c-1", Title = "Deal agreed", Content = "<p>Terms</p>", Author = analyst });
            idea.IdeaEvents.Add(new IdeaEvents { IdeaEventGuid = "e-1", Title = "Vote", IsCompletionEvent = true });
            // Only the navigation is set here; SaveChanges fills FavouriteUserId from the
            // analyst's key, which the check on "u1" below relies on.
            idea.IdeaFavourites.Add(new IdeaFavourite { FavouriteUser = analyst, IdeaFavouriteDate = new DateTime(2026, 1, 2) });
            context.MigrationHistory.Add(new MigrationHistory { MigrationId = "m1", ContextKey = "ctx", Model = new byte[] { 1 }, ProductVersion = "6.0" });
            context.Ideas.Add(idea);
            context.SaveChanges();
        }

        // A fresh context has an empty change tracker, so the values read below come from the
        // database rather than from the instances saved above.
        using (var context = new CALDAREN_Context(options))
        {
            // Without these Include calls the related collections and the analyst would not be
            // loaded, and Assert.Single would fail on them.
            var idea = context.Ideas
                .Include(i => i.Commentaries).Include(i => i.IdeaEvents).Include(i => i.IdeaFavourites).Include(i => i.IdeaAnalyst)
                .Single(i => i.IdeaGuid == "g-1");
            Assert.Equal("Target plc", idea.IdeaName);
            Assert.Equal("Deal agreed", Assert.Single(idea.Commentaries).Title);
            Assert.True(Assert.Single(idea.IdeaEvents).IsCompletionEvent);
            Assert.Equal("u1", Assert.Single(idea.IdeaFavourites).FavouriteUserId);
            Assert.Equal("analyst", idea.IdeaAnalyst.UserName);
            Assert.Equal("m1", context.MigrationHistory.Single().MigrationId);
        }
    }

    // The model keeps SQL Server's per-table index names (IX_UserId on three tables); SQLite wants
    // them unique per database, so the context's own create script runs with each index name
    // prefixed by its table.
    private static void CreateTables(CALDAREN_Context context, SqliteConnection connection)
    {
        // For example, INDEX "IX_UserId" ON "T" becomes INDEX "T_IX_UserId" ON "T".
        var script = Regex.Replace(context.Database.GenerateCreateScript(),
            "INDEX \"(\\w+)\" ON \"(\\w+)\"", m => $"INDEX \"{m.Groups[2]}_{m.Groups[1]}\" ON \"{m.Groups[2]}\"");
        using var command = connection.CreateCommand();
        command.CommandText = script;
        // A single command runs the whole multi-statement script.
        command.ExecuteNonQuery();
    }

    [Fact]
    public void ConnectionStringConstructor_ConfiguresSqlServer()
    {
        // Building the context does not open a connection, so the test needs no running server.
        using var context = new CALDAREN_Context("Server=localhost;Database=caldaren_test;Integrated Security=true");
        Assert.Equal("Microsoft.EntityFrameworkCore.SqlServer", context.Database.ProviderName);
        Assert.Contains("caldaren_test", context.Database.GetConnectionString());
    }

    [Fact]
    public void Fallback_ChecksTheServerCertificate()
    {
        using var context = new CALDAREN_Context();
        // The builder reports TrustServerCertificate as false both when the key is absent and when
        // it is set to false.
        var connection = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(context.Database.GetConnectionString());
        Assert.False(connection.TrustServerCertificate);
    }
}
