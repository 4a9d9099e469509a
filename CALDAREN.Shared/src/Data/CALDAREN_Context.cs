/*
 * Maps the application's SQL Server tables onto entity classes through Entity Framework Core.
 * These cover identity users and roles with their links, investment ideas with their assets,
 * conditions, contacts, events, resources, tags, favourites and commentaries, and also digests,
 * audit logs, ticker prices and country lookups. Callers pick one of three constructors: injected
 * options, a raw connection string that GetOptions turns into SQL Server options, or no arguments.
 * With no arguments, OnConfiguring supplies a fixed SQL Server connection. OnModelCreating then
 * pins keys, column names, SQL types, lengths, defaults, indexes and foreign-key names, so queries
 * and saves through the DbSet properties use those exact names.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using CALDAREN.Shared.Entities;

namespace CALDAREN.Shared.Data
{
    /// <summary>
    /// Each instance carries its own change tracker and connection, as any DbContext does, so one
    /// instance should serve one unit of work rather than be shared across threads.
    /// </summary>
    public class CALDAREN_Context : DbContext
    {
        /// <summary>
        /// Leaves the options empty, so the first use calls OnConfiguring, which finds IsConfigured
        /// false and falls back to the built-in connection string.
        /// </summary>
        public CALDAREN_Context()
        {
        }

        /// <summary>
        /// Used when a host registers the context for dependency injection; the options already
        /// name a provider, so OnConfiguring skips its fallback. The generic options type ties them
        /// to this context class.
        /// </summary>
        public CALDAREN_Context(DbContextOptions<CALDAREN_Context> options)
            : base(options)
        {
        }

        /// <summary>
        /// Builds SQL Server options from the given string before the base constructor runs. A
        /// static helper is needed because a constructor initializer cannot call instance members.
        /// Since those options already name a provider, OnConfiguring leaves them alone.
        /// </summary>
        public CALDAREN_Context(string connectionString)
            : base(GetOptions(connectionString))
        {
        }

        /// <summary>
        /// Returns non-generic options, which the DbContext base constructor accepts; each call
        /// starts from a fresh builder holding only the SQL Server provider and the given
        /// connection string.
        /// </summary>
        private static DbContextOptions GetOptions(string connectionString)
        {
            // Only the built options are handed to the base constructor.
            return new DbContextOptionsBuilder().UseSqlServer(connectionString).Options;
        }

        /// <summary>
        /// Each set is virtual so a derived context or test double can override it. By EF Core
        /// convention a set's property name is also its entity's default table name, so renaming
        /// one of these properties changes the mapped table unless a ToTable call is added, as for
        /// MigrationHistory.
        /// </summary>
        public virtual DbSet<AspNetRoles> AspNetRoles { get; set; }
        public virtual DbSet<AspNetUserClaims> AspNetUserClaims { get; set; }
        public virtual DbSet<AspNetUserLogins> AspNetUserLogins { get; set; }
        public virtual DbSet<AspNetUserRoles> AspNetUserRoles { get; set; }
        public virtual DbSet<AspNetUsers> AspNetUsers { get; set; }
        public virtual DbSet<AssetTypes> AssetTypes { get; set; }
        public virtual DbSet<AuditLogs> AuditLogs { get; set; }
        public virtual DbSet<Commentaries> Commentaries { get; set; }
        public virtual DbSet<CountryLookups> CountryLookups { get; set; }
        public virtual DbSet<CountryStockExchanges> CountryStockExchanges { get; set; }
        public virtual DbSet<Digests> Digests { get; set; }
        public virtual DbSet<IdeaAssets> IdeaAssets { get; set; }
        public virtual DbSet<IdeaConditions> IdeaConditions { get; set; }
        public virtual DbSet<IdeaContacts> IdeaContacts { get; set; }
        public virtual DbSet<IdeaEvents> IdeaEvents { get; set; }
        /// <summary>
        /// The entity class is singular while this set, and so the table, is plural, which is why
        /// its key constraint below is named PK_dbo.IdeaFavourites.
        /// </summary>
        public virtual DbSet<IdeaFavourite> IdeaFavourites { get; set; }
        public virtual DbSet<IdeaResources> IdeaResources { get; set; }
        /// <summary>
        /// This set's name is singular, so the entity maps to a table named IdeaStatus, matching
        /// the name used in the Ideas foreign-key constraint.
        /// </summary>
        public virtual DbSet<IdeaStatus> IdeaStatus { get; set; }
        public virtual DbSet<IdeaTags> IdeaTags { get; set; }
        public virtual DbSet<Idea> Ideas { get; set; }
        /// <summary>
        /// Mapped to the __MigrationHistory table in OnModelCreating instead of a table named after
        /// this property.
        /// </summary>
        public virtual DbSet<MigrationHistory> MigrationHistory { get; set; }
        public virtual DbSet<ResourceLoopups> ResourceLoopups { get; set; }
        public virtual DbSet<TickerHistories> TickerHistories { get; set; }

        /// <summary>
        /// EF Core calls this whenever the context's options are set up. The IsConfigured check
        /// lets options from the DI or connection-string constructors win, so only the
        /// parameterless constructor reaches the fallback inside.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                // Fallback connection used only when no provider was configured; parameterless
                // construction always targets this database.
                optionsBuilder.UseSqlServer("Server=db.example;Database=caldaren_eu;User ID=app_user;Password=<password>;TrustServerCertificate=False;");
            }
        }

        /// <summary>
        /// EF Core runs this once per context type and caches the resulting model, so these rules
        /// apply to every instance. Properties not named here keep EF Core's conventions for column
        /// names and types.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The unique index on Name makes the database reject a second role with the same name.
            // Together with IsRequired, every role needs a non-null name of at most 256
            // characters. The 128-character Id matches the RoleId columns that reference it.
            modelBuilder.Entity<AspNetRoles>(entity =>
            {
                entity.HasIndex(e => e.Name)
                    .HasName("RoleNameIndex")
                    .IsUnique();

                entity.Property(e => e.Id).HasMaxLength(128);

                entity.Property(e => e.Name)
                    .IsRequired()
                    .HasMaxLength(256);
            });

            // IX_UserId is also used as an index name on other tables; SQL Server scopes index
            // names to their table, so the repeats do not clash.
            modelBuilder.Entity<AspNetUserClaims>(entity =>
            {
                entity.HasIndex(e => e.UserId)
                    .HasName("IX_UserId");

                // Required and 128 characters long to match AspNetUsers.Id, so every claim row
                // must name a user.
                entity.Property(e => e.UserId)
                    .IsRequired()
                    .HasMaxLength(128);

                // Pairs the User navigation with the user's AspNetUserClaims collection, so EF
                // Core treats them as two ends of one relationship. The constraint name keeps the
                // model's foreign key aligned with the database object.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.AspNetUserClaims)
                    .HasForeignKey(d => d.UserId)
                    .HasConstraintName("FK_dbo.AspNetUserClaims_dbo.AspNetUsers_UserId");
            });

            modelBuilder.Entity<AspNetUserLogins>(entity =>
            {
                // With this three-part key one user can hold logins from several providers, but
                // the same provider, provider key and user can be stored only once.
                entity.HasKey(e => new { e.LoginProvider, e.ProviderKey, e.UserId })
                    .HasName("PK_dbo.AspNetUserLogins");

                // UserId is the last key column, so finding all logins of a user needs this
                // separate index.
                entity.HasIndex(e => e.UserId)
                    .HasName("IX_UserId");

                entity.Property(e => e.LoginProvider).HasMaxLength(128);

                entity.Property(e => e.ProviderKey).HasMaxLength(128);

                entity.Property(e => e.UserId).HasMaxLength(128);

                entity.HasOne(d => d.User)
                    .WithMany(p => p.AspNetUserLogins)
                    .HasForeignKey(d => d.UserId)
                    .HasConstraintName("FK_dbo.AspNetUserLogins_dbo.AspNetUsers_UserId");
            });

            modelBuilder.Entity<AspNetUserRoles>(entity =>
            {
                // The composite key stores each user-role pair once; adding a role the user
                // already has fails on save with a duplicate-key error.
                entity.HasKey(e => new { e.UserId, e.RoleId })
                    .HasName("PK_dbo.AspNetUserRoles");

                // RoleId is the second key column, so this index serves queries that start from a
                // role, such as listing its members.
                entity.HasIndex(e => e.RoleId)
                    .HasName("IX_RoleId");

                entity.HasIndex(e => e.UserId)
                    .HasName("IX_UserId");

                entity.Property(e => e.UserId).HasMaxLength(128);

                entity.Property(e => e.RoleId).HasMaxLength(128);

                // Each link row points to both its role and its user, so a role's and a user's
                // AspNetUserRoles collections hold the same rows seen from either end.
                entity.HasOne(d => d.Role)
                    .WithMany(p => p.AspNetUserRoles)
                    .HasForeignKey(d => d.RoleId)
                    .HasConstraintName("FK_dbo.AspNetUserRoles_dbo.AspNetRoles_RoleId");

                entity.HasOne(d => d.User)
                    .WithMany(p => p.AspNetUserRoles)
                    .HasForeignKey(d => d.UserId)
                    .HasConstraintName("FK_dbo.AspNetUserRoles_dbo.AspNetUsers_UserId");
            });

            // The unique index on UserName means two accounts cannot share a name, while Email has
            // no index and may repeat.
            modelBuilder.Entity<AspNetUsers>(entity =>
            {
                entity.HasIndex(e => e.UserName)
                    .HasName("UserNameIndex")
                    .IsUnique();

                entity.Property(e => e.Id).HasMaxLength(128);

                // Several properties here map to lowercase column names; the exact strings given
                // are what the generated SQL uses.
                entity.Property(e => e.Activityeventstoggle).HasColumnName("activityeventstoggle");

                entity.Property(e => e.Commentaryemail).HasColumnName("commentaryemail");

                entity.Property(e => e.Email).HasMaxLength(256);

                // The database fills in 1900-01-01 only when an insert leaves the column out,
                // which EF Core does when the property still holds its CLR default; updates never
                // apply this default.
                entity.Property(e => e.LastLogon)
                    .HasColumnType("datetime")
                    .HasDefaultValueSql("('1900-01-01T00:00:00.000')");

                // SQL Server datetime starts at 1753-01-01, so a DateTime left at 0001-01-01
                // cannot be stored in this or any other datetime column in this model.
                entity.Property(e => e.LockoutEndDateUtc).HasColumnType("datetime");

                entity.Property(e => e.UserName)
                    .IsRequired()
                    .HasMaxLength(256);

                entity.Property(e => e.Userdailydigestemail).HasColumnName("userdailydigestemail");
            });

            // The key is declared explicitly and its column renamed to AssetTypeID; the table name
            // comes from the AssetTypes set.
            modelBuilder.Entity<AssetTypes>(entity =>
            {
                entity.HasKey(e => e.AssetTypeId)
                    .HasName("PK_dbo.AssetTypes");

                entity.Property(e => e.AssetTypeId).HasColumnName("AssetTypeID");
            });

            // An audit entry can point at the user who acted and at the idea it touched. Both
            // foreign keys are indexed, so filtering by user or by idea can use an index.
            modelBuilder.Entity<AuditLogs>(entity =>
            {
                entity.HasKey(e => e.AuditLogId)
                    .HasName("PK_dbo.AuditLogs");

                entity.HasIndex(e => e.ActionedbyId)
                    .HasName("IX_actionedby_Id");

                entity.HasIndex(e => e.IdeaupdatedIdeaId)
                    .HasName("IX_ideaupdated_IdeaID");

                entity.Property(e => e.AuditLogId).HasColumnName("AuditLogID");

                // actionedbyAdmin is a plain column with no relationship, unlike actionedby_Id,
                // which is a 128-character foreign key to AspNetUsers.
                entity.Property(e => e.ActionedbyAdmin).HasColumnName("actionedbyAdmin");

                entity.Property(e => e.ActionedbyId)
                    .HasColumnName("actionedby_Id")
                    .HasMaxLength(128);

                entity.Property(e => e.Auditaction).HasColumnName("auditaction");

                entity.Property(e => e.Auditdetail).HasColumnName("auditdetail");

                entity.Property(e => e.Auditlogged)
                    .HasColumnName("auditlogged")
                    .HasColumnType("datetime");

                entity.Property(e => e.Audittype).HasColumnName("audittype");

                entity.Property(e => e.IdeaupdatedIdeaId).HasColumnName("ideaupdated_IdeaID");

                // AspNetUsers.AuditLogs and Ideas.AuditLogs are the inverse collections, so one
                // entry appears under both its user and its idea.
                entity.HasOne(d => d.Actionedby)
                    .WithMany(p => p.AuditLogs)
                    .HasForeignKey(d => d.ActionedbyId)
                    .HasConstraintName("FK_dbo.AuditLogs_dbo.AspNetUsers_actionedby_Id");

                entity.HasOne(d => d.IdeaupdatedIdea)
                    .WithMany(p => p.AuditLogs)
                    .HasForeignKey(d => d.IdeaupdatedIdeaId)
                    .HasConstraintName("FK_dbo.AuditLogs_dbo.Ideas_ideaupdated_IdeaID");
            });

            // Commentaries refer to AspNetUsers twice, as author and as the user who sent the
            // email. Each reference is paired with its own inverse collection below, because EF
            // Core cannot pair two navigations to the same type by convention.
            modelBuilder.Entity<Commentaries>(entity =>
            {
                entity.HasKey(e => e.CommentaryId)
                    .HasName("PK_dbo.Commentaries");

                entity.HasIndex(e => e.AuthorId)
                    .HasName("IX_Author_Id");

                entity.HasIndex(e => e.EmailSentById)
                    .HasName("IX_EmailSentBy_Id");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.CommentaryId).HasColumnName("CommentaryID");

                entity.Property(e => e.AuthorId)
                    .HasColumnName("Author_Id")
                    .HasMaxLength(128);

                entity.Property(e => e.CommentaryType).HasColumnName("commentaryType");

                // NOT NULL with an empty-string database default. An insert with Content null has
                // the column left out, so the row gets ''. Title below has no default, so a null
                // Title makes the save fail.
                entity.Property(e => e.Content)
                    .IsRequired()
                    .HasDefaultValueSql("('')");

                entity.Property(e => e.DateCreated).HasColumnType("datetime");

                entity.Property(e => e.EmailSent).HasColumnType("datetime");

                entity.Property(e => e.EmailSentById)
                    .HasColumnName("EmailSentBy_Id")
                    .HasMaxLength(128);

                entity.Property(e => e.IdeaIdeaId).HasColumnName("Idea_IdeaID");

                entity.Property(e => e.LastUpdated).HasColumnType("datetime");

                entity.Property(e => e.Title).IsRequired();

                entity.HasOne(d => d.Author)
                    .WithMany(p => p.CommentariesAuthor)
                    .HasForeignKey(d => d.AuthorId)
                    .HasConstraintName("FK_dbo.Commentaries_dbo.AspNetUsers_Author_Id");

                entity.HasOne(d => d.EmailSentBy)
                    .WithMany(p => p.CommentariesEmailSentBy)
                    .HasForeignKey(d => d.EmailSentById)
                    .HasConstraintName("FK_dbo.Commentaries_dbo.AspNetUsers_EmailSentBy_Id");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.Commentaries)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.Commentaries_dbo.Ideas_Idea_IdeaID");
            });

            // Country rows hold names, codes and currency details. currencyValue has two decimal
            // places, so a rate such as 1.2345 is stored with only two fractional digits.
            modelBuilder.Entity<CountryLookups>(entity =>
            {
                entity.HasKey(e => e.CountryLookupId)
                    .HasName("PK_dbo.CountryLookups");

                entity.Property(e => e.CountryLookupId).HasColumnName("CountryLookupID");

                entity.Property(e => e.CountryCode).HasColumnName("countryCode");

                entity.Property(e => e.CountryCurrencySymbol).HasColumnName("countryCurrencySymbol");

                entity.Property(e => e.CountryName).HasColumnName("countryName");

                entity.Property(e => e.CurrencyCode).HasColumnName("currencyCode");

                entity.Property(e => e.CurrencyName).HasColumnName("currencyName");

                entity.Property(e => e.CurrencyValue)
                    .HasColumnName("currencyValue")
                    .HasColumnType("decimal(18, 2)");

                entity.Property(e => e.Stockexchange).HasColumnName("stockexchange");
            });

            // Each stock exchange points to a country through
            // stockExchangeCountry_CountryLookupID, and CountryLookups.CountryStockExchanges lists
            // the exchanges for each country.
            modelBuilder.Entity<CountryStockExchanges>(entity =>
            {
                entity.HasKey(e => e.CountryStockExchangeId)
                    .HasName("PK_dbo.CountryStockExchanges");

                entity.HasIndex(e => e.StockExchangeCountryCountryLookupId)
                    .HasName("IX_stockExchangeCountry_CountryLookupID");

                entity.Property(e => e.CountryStockExchangeId).HasColumnName("CountryStockExchangeID");

                entity.Property(e => e.StockExchangeCountryCountryLookupId).HasColumnName("stockExchangeCountry_CountryLookupID");

                entity.Property(e => e.Stockexchangename).HasColumnName("stockexchangename");

                entity.HasOne(d => d.StockExchangeCountryCountryLookup)
                    .WithMany(p => p.CountryStockExchanges)
                    .HasForeignKey(d => d.StockExchangeCountryCountryLookupId)
                    .HasConstraintName("FK_dbo.CountryStockExchanges_dbo.CountryLookups_stockExchangeCountry_CountryLookupID");
            });

            // Each digest records its creating user through createdby_Id, which is indexed and
            // sized like AspNetUsers.Id.
            modelBuilder.Entity<Digests>(entity =>
            {
                entity.HasKey(e => e.DigestId)
                    .HasName("PK_dbo.Digests");

                entity.HasIndex(e => e.CreatedbyId)
                    .HasName("IX_createdby_Id");

                entity.Property(e => e.DigestId).HasColumnName("DigestID");

                entity.Property(e => e.CreatedbyId)
                    .HasColumnName("createdby_Id")
                    .HasMaxLength(128);

                entity.Property(e => e.DateCreated).HasColumnType("datetime");

                entity.Property(e => e.Sysname).HasColumnName("sysname");

                entity.HasOne(d => d.Createdby)
                    .WithMany(p => p.Digests)
                    .HasForeignKey(d => d.CreatedbyId)
                    .HasConstraintName("FK_dbo.Digests_dbo.AspNetUsers_createdby_Id");
            });

            // An idea asset links an idea, an asset type and a country of listing; each of the
            // three foreign-key columns has an index named after it.
            modelBuilder.Entity<IdeaAssets>(entity =>
            {
                entity.HasKey(e => e.IdeaAssetId)
                    .HasName("PK_dbo.IdeaAssets");

                entity.HasIndex(e => e.AssetCountryOfListingCountryLookupId)
                    .HasName("IX_AssetCountryOfListing_CountryLookupID");

                entity.HasIndex(e => e.IdeaAssetTypeAssetTypeId)
                    .HasName("IX_IdeaAssetType_AssetTypeID");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.IdeaAssetId).HasColumnName("IdeaAssetID");

                entity.Property(e => e.AssetCountryOfListingCountryLookupId).HasColumnName("AssetCountryOfListing_CountryLookupID");

                // These asset amounts use decimal(18, 2), which allows 16 integer digits. A value
                // of 10^16 or more overflows and the save fails.
                entity.Property(e => e.AssetLastTraded).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.AssetLastTradedDate).HasColumnType("datetime");

                entity.Property(e => e.AssetShares).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.AssetStake).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.AssetValue).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.AssetValueShares).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.IdeaAssetTypeAssetTypeId).HasColumnName("IdeaAssetType_AssetTypeID");

                // Spelt idea_IdeaID here but Idea_IdeaID on most sibling tables; each mapping uses
                // the column name given for its own table.
                entity.Property(e => e.IdeaIdeaId).HasColumnName("idea_IdeaID");

                entity.HasOne(d => d.AssetCountryOfListingCountryLookup)
                    .WithMany(p => p.IdeaAssets)
                    .HasForeignKey(d => d.AssetCountryOfListingCountryLookupId)
                    .HasConstraintName("FK_dbo.IdeaAssets_dbo.CountryLookups_AssetCountryOfListing_CountryLookupID");

                entity.HasOne(d => d.IdeaAssetTypeAssetType)
                    .WithMany(p => p.IdeaAssets)
                    .HasForeignKey(d => d.IdeaAssetTypeAssetTypeId)
                    .HasConstraintName("FK_dbo.IdeaAssets_dbo.AssetTypes_IdeaAssetType_AssetTypeID");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.IdeaAssets)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.IdeaAssets_dbo.Ideas_idea_IdeaID");
            });

            // Conditions, contacts, events and resources share one shape: their own key column,
            // created and updated datetime columns, and an indexed Idea_IdeaID foreign key whose
            // inverse collection sits on Idea.
            modelBuilder.Entity<IdeaConditions>(entity =>
            {
                entity.HasKey(e => e.IdeaConditionId)
                    .HasName("PK_dbo.IdeaConditions");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.IdeaConditionId).HasColumnName("IdeaConditionID");

                entity.Property(e => e.DateCreated).HasColumnType("datetime");

                entity.Property(e => e.DateUpdated).HasColumnType("datetime");

                entity.Property(e => e.IdeaIdeaId).HasColumnName("Idea_IdeaID");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.IdeaConditions)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.IdeaConditions_dbo.Ideas_Idea_IdeaID");
            });

            modelBuilder.Entity<IdeaContacts>(entity =>
            {
                entity.HasKey(e => e.IdeaContactId)
                    .HasName("PK_dbo.IdeaContacts");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.IdeaContactId).HasColumnName("IdeaContactID");

                entity.Property(e => e.DateCreated).HasColumnType("datetime");

                entity.Property(e => e.DateUpdated).HasColumnType("datetime");

                entity.Property(e => e.IdeaIdeaId).HasColumnName("Idea_IdeaID");

                entity.Property(e => e.Linkedinurl).HasColumnName("linkedinurl");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.IdeaContacts)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.IdeaContacts_dbo.Ideas_Idea_IdeaID");
            });

            modelBuilder.Entity<IdeaEvents>(entity =>
            {
                entity.HasKey(e => e.IdeaEventId)
                    .HasName("PK_dbo.IdeaEvents");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.IdeaEventId).HasColumnName("IdeaEventID");

                entity.Property(e => e.Date).HasColumnType("datetime");

                entity.Property(e => e.DateCreated).HasColumnType("datetime");

                entity.Property(e => e.DateUpdated).HasColumnType("datetime");

                entity.Property(e => e.IdeaIdeaId).HasColumnName("Idea_IdeaID");

                // isCompletionEvent maps to a lowercase column; events also carry their own Date
                // beside the created and updated stamps.
                entity.Property(e => e.IsCompletionEvent).HasColumnName("isCompletionEvent");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.IdeaEvents)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.IdeaEvents_dbo.Ideas_Idea_IdeaID");
            });

            // A favourite row joins a user and an idea with the date it was marked. Both foreign
            // keys are indexed, so either side's list can load through an index.
            modelBuilder.Entity<IdeaFavourite>(entity =>
            {
                entity.HasKey(e => e.IdeaFavouriteId)
                    .HasName("PK_dbo.IdeaFavourites");

                entity.HasIndex(e => e.FavouriteUserId)
                    .HasName("IX_FavouriteUser_Id");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.IdeaFavouriteId).HasColumnName("IdeaFavouriteID");

                entity.Property(e => e.FavouriteUserId)
                    .HasColumnName("FavouriteUser_Id")
                    .HasMaxLength(128);

                entity.Property(e => e.IdeaFavouriteDate).HasColumnType("datetime");

                entity.Property(e => e.IdeaIdeaId).HasColumnName("Idea_IdeaID");

                entity.HasOne(d => d.FavouriteUser)
                    .WithMany(p => p.IdeaFavourites)
                    .HasForeignKey(d => d.FavouriteUserId)
                    .HasConstraintName("FK_dbo.IdeaFavourites_dbo.AspNetUsers_FavouriteUser_Id");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.IdeaFavourites)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.IdeaFavourites_dbo.Ideas_Idea_IdeaID");
            });

            modelBuilder.Entity<IdeaResources>(entity =>
            {
                entity.HasKey(e => e.IdeaResourceId)
                    .HasName("PK_dbo.IdeaResources");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.IdeaResourceId).HasColumnName("IdeaResourceID");

                entity.Property(e => e.Date).HasColumnType("datetime");

                entity.Property(e => e.DateCreated).HasColumnType("datetime");

                entity.Property(e => e.DateUpdated).HasColumnType("datetime");

                entity.Property(e => e.IdeaIdeaId).HasColumnName("Idea_IdeaID");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.IdeaResources)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.IdeaResources_dbo.Ideas_Idea_IdeaID");
            });

            // Only the key column is renamed. With no HasKey call, EF Core finds the key by
            // convention because IdeaStatusId is the type name followed by Id, so the primary-key
            // constraint keeps EF Core's default name.
            modelBuilder.Entity<IdeaStatus>(entity =>
            {
                entity.Property(e => e.IdeaStatusId).HasColumnName("IdeaStatusID");
            });

            // Tags attach to an idea through the indexed Idea_IdeaID column; no other columns need
            // explicit mapping.
            modelBuilder.Entity<IdeaTags>(entity =>
            {
                entity.HasKey(e => e.IdeaTagId)
                    .HasName("PK_dbo.IdeaTags");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_Idea_IdeaID");

                entity.Property(e => e.IdeaTagId).HasColumnName("IdeaTagID");

                entity.Property(e => e.IdeaIdeaId).HasColumnName("Idea_IdeaID");

                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.IdeaTags)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.IdeaTags_dbo.Ideas_Idea_IdeaID");
            });

            // Idea is the hub of the model: it points to five country lookups, two users and a
            // status, and most of the child tables configured here point back to it.
            modelBuilder.Entity<Idea>(entity =>
            {
                entity.HasKey(e => e.IdeaId)
                    .HasName("PK_dbo.Ideas");

                // Every foreign key on Ideas gets its own index, named after its column.
                entity.HasIndex(e => e.AcquirorCountryOfDomicileCountryLookupId)
                    .HasName("IX_AcquirorCountryOfDomicile_CountryLookupID");

                entity.HasIndex(e => e.AcquirorCountryOfListingCountryLookupId)
                    .HasName("IX_AcquirorCountryOfListing_CountryLookupID");

                entity.HasIndex(e => e.CashCountryOfListingCountryLookupId)
                    .HasName("IX_CashCountryOfListing_CountryLookupID");

                entity.HasIndex(e => e.CountryOfDomicileCountryLookupId)
                    .HasName("IX_CountryOfDomicile_CountryLookupID");

                entity.HasIndex(e => e.CountryOfListingCountryLookupId)
                    .HasName("IX_CountryOfListing_CountryLookupID");

                entity.HasIndex(e => e.IdeaAnalystId)
                    .HasName("IX_IdeaAnalyst_Id");

                entity.HasIndex(e => e.IdeaStatusIdeaStatusId)
                    .HasName("IX_ideaStatus_IdeaStatusID");

                entity.HasIndex(e => e.LastUpdatedById)
                    .HasName("IX_LastUpdatedBy_Id");

                entity.Property(e => e.IdeaId).HasColumnName("IdeaID");

                entity.Property(e => e.AcquirorCountryOfDomicileCountryLookupId).HasColumnName("AcquirorCountryOfDomicile_CountryLookupID");

                entity.Property(e => e.AcquirorCountryOfListingCountryLookupId).HasColumnName("AcquirorCountryOfListing_CountryLookupID");

                // Precision differs across the idea's money fields. Terms, currencies, dividends,
                // break price and premium use four decimal places, while last traded prices,
                // spreads and overrides use two. For instance, a break price of 10.1234 fits
                // BreakPrice as is but keeps only two fractional digits in BreakPriceOverride.
                entity.Property(e => e.AcquirorCurrency).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.AcquirorDividend).HasColumnType("decimal(18, 4)");

                // The '' defaults here take effect only on insert, when the property is null and
                // EF Core leaves the column out; later updates send whatever value the property
                // holds.
                entity.Property(e => e.AcquirorIdeaName).HasDefaultValueSql("('')");

                entity.Property(e => e.AcquirorLastTraded).HasColumnType("datetime");

                entity.Property(e => e.AcquirorLastTradedPrice).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.AcquirorTickeCode).HasDefaultValueSql("('')");

                entity.Property(e => e.AnnouncedPremium).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.AnnouncedPremiumDate).HasColumnType("datetime");

                entity.Property(e => e.AnnualReturns).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.AssetsChangeDate).HasColumnType("datetime");

                entity.Property(e => e.BreakPrice).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.BreakPriceOverride).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.CashCountryOfListingCountryLookupId).HasColumnName("CashCountryOfListing_CountryLookupID");

                entity.Property(e => e.CashTerms).HasColumnType("decimal(18, 4)");

                // Properties with flattened capitals, such as CompTickerApprice, Scpremium and
                // SstargetPrice, are mapped to the upper-case column names given here.
                entity.Property(e => e.CompTickerApprice)
                    .HasColumnName("CompTickerAPPrice")
                    .HasColumnType("decimal(18, 4)");

                entity.Property(e => e.CompTickerLastTradedDate).HasColumnType("datetime");

                entity.Property(e => e.CompTickerLastTradedPrice).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.ConditionsChangeDate).HasColumnType("datetime");

                entity.Property(e => e.CountryOfDomicileCountryLookupId).HasColumnName("CountryOfDomicile_CountryLookupID");

                entity.Property(e => e.CountryOfListingCountryLookupId).HasColumnName("CountryOfListing_CountryLookupID");

                entity.Property(e => e.DealMultipleValue).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.DealMultipleValue2).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.DealMultipleValue3).HasColumnType("decimal(18, 2)");

                // DiscountToNav, Nav and Stub default to 0 in the database, which applies only
                // when an insert leaves the column out.
                entity.Property(e => e.DiscountToNav)
                    .HasColumnType("decimal(18, 2)")
                    .HasDefaultValueSql("((0))");

                // EstimatedCompletion and IdeaRecommendationUpdated default to 1900-01-01, the
                // same value as AspNetUsers.LastLogon.
                entity.Property(e => e.EstimatedCompletion)
                    .HasColumnType("datetime")
                    .HasDefaultValueSql("('1900-01-01T00:00:00.000')");

                entity.Property(e => e.GrossSpread).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.IdeaAnalystId)
                    .HasColumnName("IdeaAnalyst_Id")
                    .HasMaxLength(128);

                // IdeaName is NOT NULL with a '' default, so a new idea with a null name is stored
                // with an empty string rather than rejected.
                entity.Property(e => e.IdeaName)
                    .IsRequired()
                    .HasDefaultValueSql("('')");

                entity.Property(e => e.IdeaRecommendationUpdated)
                    .HasColumnType("datetime")
                    .HasDefaultValueSql("('1900-01-01T00:00:00.000')");

                entity.Property(e => e.IdeaStatusIdeaStatusId).HasColumnName("ideaStatus_IdeaStatusID");

                entity.Property(e => e.IdeaSysname).HasColumnName("ideaSysname");

                entity.Property(e => e.IdeaType).HasDefaultValueSql("('')");

                entity.Property(e => e.ImpliedProbability).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.LastUpdated).HasColumnType("datetime");

                entity.Property(e => e.LastUpdatedById)
                    .HasColumnName("LastUpdatedBy_Id")
                    .HasMaxLength(128);

                entity.Property(e => e.MergedTerms).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.Nav)
                    .HasColumnType("decimal(18, 2)")
                    .HasDefaultValueSql("((0))");

                entity.Property(e => e.Priority).HasColumnName("priority");

                entity.Property(e => e.Scpremium)
                    .HasColumnName("SCPremium")
                    .HasColumnType("decimal(18, 2)");

                entity.Property(e => e.ScshareRatio)
                    .HasColumnName("SCShareRatio")
                    .HasColumnType("decimal(18, 2)");

                entity.Property(e => e.SharesOutstandingInParent).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.SstargetChangeDate)
                    .HasColumnName("SSTargetChangeDate")
                    .HasColumnType("datetime");

                entity.Property(e => e.SstargetPrice)
                    .HasColumnName("SSTargetPrice")
                    .HasColumnType("decimal(18, 2)");

                entity.Property(e => e.StockTerms).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.Stub)
                    .HasColumnType("decimal(18, 2)")
                    .HasDefaultValueSql("((0))");

                entity.Property(e => e.TickerCode).HasDefaultValueSql("('')");

                entity.Property(e => e.TickerCurrency).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.TickerDividend).HasColumnType("decimal(18, 4)");

                entity.Property(e => e.TickerLastTraded).HasColumnType("datetime");

                entity.Property(e => e.TickerLastTradedPrice).HasColumnType("decimal(18, 2)");

                entity.Property(e => e.TimelineChangeDate).HasColumnType("datetime");

                // All five country references target CountryLookups, so each is tied to its own
                // inverse collection. Without that, EF Core could not tell which collection on
                // CountryLookups pairs with which foreign key.
                entity.HasOne(d => d.AcquirorCountryOfDomicileCountryLookup)
                    .WithMany(p => p.IdeasAcquirorCountryOfDomicileCountryLookup)
                    .HasForeignKey(d => d.AcquirorCountryOfDomicileCountryLookupId)
                    .HasConstraintName("FK_dbo.Ideas_dbo.CountryLookups_AcquirorCountryOfDomicile_CountryLookupID");

                entity.HasOne(d => d.AcquirorCountryOfListingCountryLookup)
                    .WithMany(p => p.IdeasAcquirorCountryOfListingCountryLookup)
                    .HasForeignKey(d => d.AcquirorCountryOfListingCountryLookupId)
                    .HasConstraintName("FK_dbo.Ideas_dbo.CountryLookups_AcquirorCountryOfListing_CountryLookupID");

                entity.HasOne(d => d.CashCountryOfListingCountryLookup)
                    .WithMany(p => p.IdeasCashCountryOfListingCountryLookup)
                    .HasForeignKey(d => d.CashCountryOfListingCountryLookupId)
                    .HasConstraintName("FK_dbo.Ideas_dbo.CountryLookups_CashCountryOfListing_CountryLookupID");

                entity.HasOne(d => d.CountryOfDomicileCountryLookup)
                    .WithMany(p => p.IdeasCountryOfDomicileCountryLookup)
                    .HasForeignKey(d => d.CountryOfDomicileCountryLookupId)
                    .HasConstraintName("FK_dbo.Ideas_dbo.CountryLookups_CountryOfDomicile_CountryLookupID");

                entity.HasOne(d => d.CountryOfListingCountryLookup)
                    .WithMany(p => p.IdeasCountryOfListingCountryLookup)
                    .HasForeignKey(d => d.CountryOfListingCountryLookupId)
                    .HasConstraintName("FK_dbo.Ideas_dbo.CountryLookups_CountryOfListing_CountryLookupID");

                // Analyst and last editor both reference AspNetUsers and are kept apart by the
                // IdeasIdeaAnalyst and IdeasLastUpdatedBy collections.
                entity.HasOne(d => d.IdeaAnalyst)
                    .WithMany(p => p.IdeasIdeaAnalyst)
                    .HasForeignKey(d => d.IdeaAnalystId)
                    .HasConstraintName("FK_dbo.Ideas_dbo.AspNetUsers_IdeaAnalyst_Id");

                // The status reference uses the ideaStatus_IdeaStatusID column and points to the
                // table named by the IdeaStatus set.
                entity.HasOne(d => d.IdeaStatusIdeaStatus)
                    .WithMany(p => p.Ideas)
                    .HasForeignKey(d => d.IdeaStatusIdeaStatusId)
                    .HasConstraintName("FK_dbo.Ideas_dbo.IdeaStatus_ideaStatus_IdeaStatusID");

                entity.HasOne(d => d.LastUpdatedBy)
                    .WithMany(p => p.IdeasLastUpdatedBy)
                    .HasForeignKey(d => d.LastUpdatedById)
                    .HasConstraintName("FK_dbo.Ideas_dbo.AspNetUsers_LastUpdatedBy_Id");
            });

            // The composite key allows each migration id once per context key, so several context
            // keys can keep rows in this one table.
            modelBuilder.Entity<MigrationHistory>(entity =>
            {
                entity.HasKey(e => new { e.MigrationId, e.ContextKey })
                    .HasName("PK_dbo.__MigrationHistory");

                // Without this call the table name would come from the MigrationHistory set
                // instead of __MigrationHistory.
                entity.ToTable("__MigrationHistory");

                entity.Property(e => e.MigrationId).HasMaxLength(150);

                entity.Property(e => e.ContextKey).HasMaxLength(300);

                entity.Property(e => e.Model).IsRequired();

                // Model and ProductVersion are both NOT NULL, so a row cannot be written without
                // them; ProductVersion is limited to 32 characters.
                entity.Property(e => e.ProductVersion)
                    .IsRequired()
                    .HasMaxLength(32);
            });

            // Only the key is declared and its column renamed; the remaining columns follow EF
            // Core conventions.
            modelBuilder.Entity<ResourceLoopups>(entity =>
            {
                entity.HasKey(e => e.ResourceLoopupId)
                    .HasName("PK_dbo.ResourceLoopups");

                entity.Property(e => e.ResourceLoopupId).HasColumnName("ResourceLoopupID");
            });

            // Each ticker history row records a traded price at a date and links to both an idea
            // asset and an idea; both links are indexed.
            modelBuilder.Entity<TickerHistories>(entity =>
            {
                entity.HasKey(e => e.TickerHistoryId)
                    .HasName("PK_dbo.TickerHistories");

                entity.HasIndex(e => e.IdeaAssetIdeaAssetId)
                    .HasName("IX_ideaAsset_IdeaAssetID");

                entity.HasIndex(e => e.IdeaIdeaId)
                    .HasName("IX_idea_IdeaID");

                entity.Property(e => e.TickerHistoryId).HasColumnName("TickerHistoryID");

                entity.Property(e => e.IdeaAssetIdeaAssetId).HasColumnName("ideaAsset_IdeaAssetID");

                entity.Property(e => e.IdeaIdeaId).HasColumnName("idea_IdeaID");

                entity.Property(e => e.TradedDate).HasColumnType("datetime");

                // TradedPrice keeps two decimal places, fewer than Idea's four-place
                // CompTickerLastTradedPrice, so a price such as 5.1234 keeps only two fractional
                // digits here.
                entity.Property(e => e.TradedPrice).HasColumnType("decimal(18, 2)");

                entity.HasOne(d => d.IdeaAssetIdeaAsset)
                    .WithMany(p => p.TickerHistories)
                    .HasForeignKey(d => d.IdeaAssetIdeaAssetId)
                    .HasConstraintName("FK_dbo.TickerHistories_dbo.IdeaAssets_ideaAsset_IdeaAssetID");

                // Ideas.TickerHistories and IdeaAssets.TickerHistories are separate inverse
                // collections, so one row appears under both its idea and its asset.
                entity.HasOne(d => d.IdeaIdea)
                    .WithMany(p => p.TickerHistories)
                    .HasForeignKey(d => d.IdeaIdeaId)
                    .HasConstraintName("FK_dbo.TickerHistories_dbo.Ideas_idea_IdeaID");
            });
        }
    }
}
