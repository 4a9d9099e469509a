/*
 * Central deal record holding target and acquiror tickers, prices and trade dates, deal terms,
 * spread and return figures, up to ten comparison tickers, and NAV and break price values. It
 * links through nullable keys to a status, five country lookups and two users, and owns ten child
 * collections. Every figure is a plain settable property; nothing here computes one from another,
 * so changing a price leaves dependent figures untouched.
 */
using System;
using System.Collections.Generic;

namespace CALDAREN.Shared.Entities
{
    public partial class Idea
    {
        /// <summary>
        /// Each child collection is created empty so children can be added to a new idea without a
        /// null check; a later setter may still replace it.
        /// </summary>
        public Idea()
        {
            this.AuditLogs = new HashSet<AuditLogs>();
            this.Commentaries = new HashSet<Commentaries>();
            this.IdeaAssets = new HashSet<IdeaAssets>();
            this.IdeaConditions = new HashSet<IdeaConditions>();
            this.IdeaContacts = new HashSet<IdeaContacts>();
            this.IdeaEvents = new HashSet<IdeaEvents>();
            this.IdeaFavourites = new HashSet<IdeaFavourite>();
            this.IdeaResources = new HashSet<IdeaResources>();
            this.IdeaTags = new HashSet<IdeaTags>();
            this.TickerHistories = new HashSet<TickerHistories>();
        }

        public int IdeaId { get; set; }
        public string IdeaGuid { get; set; }
        /// <summary>
        /// LastUpdatedById and IdeaAnalystId are separate user keys; they go with the LastUpdatedBy
        /// and IdeaAnalyst navigations and with the two Idea collections on AspNetUsers.
        /// </summary>
        public string LastUpdatedById { get; set; }
        public string IdeaType { get; set; }
        public string IdeaName { get; set; }
        public string CompanyLogo { get; set; }
        public string IdeaVisual { get; set; }
        public string IdeaAnalystId { get; set; }
        /// <summary>
        /// Both fields are non-nullable, so a target that was never priced reads 0 and
        /// DateTime.MinValue rather than null.
        /// </summary>
        public decimal TickerLastTradedPrice { get; set; }
        public DateTime TickerLastTraded { get; set; }
        public string IdeaRecommendation { get; set; }
        public DateTime LastUpdated { get; set; }
        public string AcquirorTickeCode { get; set; }
        public decimal AcquirorLastTradedPrice { get; set; }
        public DateTime AcquirorLastTraded { get; set; }
        public string AcquirorIdeaName { get; set; }
        /// <summary>
        /// GrossSpread and AnnualReturns are stored values, not computed here, so they stay as
        /// written until something sets them again.
        /// </summary>
        public decimal GrossSpread { get; set; }
        /// <summary>
        /// Nullable, unlike most dates here, so an idea with no expected completion stores null
        /// instead of a default date.
        /// </summary>
        public DateTime? EstimatedCompletion { get; set; }
        public decimal AnnualReturns { get; set; }
        public string DealType { get; set; }
        public string DealMultiple { get; set; }
        public decimal AnnouncedPremium { get; set; }
        public decimal SharesOutstandingInParent { get; set; }
        /// <summary>
        /// Nullable status key, so an idea may have no status; it goes with IdeaStatusIdeaStatus
        /// and with IdeaStatus.Ideas.
        /// </summary>
        public int? IdeaStatusIdeaStatusId { get; set; }
        /// <summary>
        /// Four of the five country keys start here, and CashCountryOfListingCountryLookupId
        /// further down is the fifth. Each matches one navigation below and one inverse collection
        /// on CountryLookups, and any of them may be null.
        /// </summary>
        public int? AcquirorCountryOfDomicileCountryLookupId { get; set; }
        public int? AcquirorCountryOfListingCountryLookupId { get; set; }
        public int? CountryOfDomicileCountryLookupId { get; set; }
        public int? CountryOfListingCountryLookupId { get; set; }
        public string TickerCode { get; set; }
        public string GoogleTickerCode { get; set; }
        public string AcquirorGoogleTickeCode { get; set; }
        public decimal TickerCurrency { get; set; }
        public decimal AcquirorCurrency { get; set; }
        public decimal StockTerms { get; set; }
        public decimal MergedTerms { get; set; }
        public decimal CashTerms { get; set; }
        public string IdeaSysname { get; set; }
        public DateTime? IdeaRecommendationUpdated { get; set; }
        public string AcquirorStockExchange { get; set; }
        public decimal DealMultipleValue { get; set; }
        public decimal TickerDividend { get; set; }
        public decimal AcquirorDividend { get; set; }
        public DateTime AnnouncedPremiumDate { get; set; }
        public string AnnouncedComment { get; set; }
        public decimal DealMultipleValue2 { get; set; }
        public string DealMultiple2 { get; set; }
        public decimal DealMultipleValue3 { get; set; }
        public string DealMultiple3 { get; set; }
        /// <summary>
        /// First of ten comparison-ticker slots. The unsuffixed group is slot one and the groups
        /// ending ct2 to ct10 are slots two to ten, each with seven fields. Slot one's price is
        /// spelled CompTickerApprice while later slots use APPrice, so names built by pattern must
        /// treat slot one apart.
        /// </summary>
        public string CompTicker { get; set; }
        public string CompTickerExchange { get; set; }
        public string CompTickerName { get; set; }
        /// <summary>
        /// The weighting is nullable in every slot, while the slot's prices read 0 and its date
        /// DateTime.MinValue when unset.
        /// </summary>
        public int? CompTickerWeighting { get; set; }
        public decimal CompTickerApprice { get; set; }
        public decimal CompTickerLastTradedPrice { get; set; }
        public DateTime CompTickerLastTradedDate { get; set; }
        public string CompTickerct2 { get; set; }
        public string CompTickerExchangect2 { get; set; }
        public string CompTickerNamect2 { get; set; }
        public int? CompTickerWeightingct2 { get; set; }
        public decimal CompTickerAPPricect2 { get; set; }
        public decimal CompTickerLastTradedPricect2 { get; set; }
        public DateTime CompTickerLastTradedDatect2 { get; set; }
        public string CompTickerct3 { get; set; }
        public string CompTickerExchangect3 { get; set; }
        public string CompTickerNamect3 { get; set; }
        public int? CompTickerWeightingct3 { get; set; }
        public decimal CompTickerAPPricect3 { get; set; }
        public decimal CompTickerLastTradedPricect3 { get; set; }
        public DateTime CompTickerLastTradedDatect3 { get; set; }
        public string CompTickerct4 { get; set; }
        public string CompTickerExchangect4 { get; set; }
        public string CompTickerNamect4 { get; set; }
        public int? CompTickerWeightingct4 { get; set; }
        public decimal CompTickerAPPricect4 { get; set; }
        public decimal CompTickerLastTradedPricect4 { get; set; }
        public DateTime CompTickerLastTradedDatect4 { get; set; }
        public string CompTickerct5 { get; set; }
        public string CompTickerExchangect5 { get; set; }
        public string CompTickerNamect5 { get; set; }
        public int? CompTickerWeightingct5 { get; set; }
        public decimal CompTickerAPPricect5 { get; set; }
        public decimal CompTickerLastTradedPricect5 { get; set; }
        public DateTime CompTickerLastTradedDatect5 { get; set; }
        public string CompTickerct6 { get; set; }
        public string CompTickerExchangect6 { get; set; }
        public string CompTickerNamect6 { get; set; }
        public int? CompTickerWeightingct6 { get; set; }
        public decimal CompTickerAPPricect6 { get; set; }
        public decimal CompTickerLastTradedPricect6 { get; set; }
        public DateTime CompTickerLastTradedDatect6 { get; set; }
        public string CompTickerct7 { get; set; }
        public string CompTickerExchangect7 { get; set; }
        public string CompTickerNamect7 { get; set; }
        public int? CompTickerWeightingct7 { get; set; }
        public decimal CompTickerAPPricect7 { get; set; }
        public decimal CompTickerLastTradedPricect7 { get; set; }
        public DateTime CompTickerLastTradedDatect7 { get; set; }
        public string CompTickerct8 { get; set; }
        public string CompTickerExchangect8 { get; set; }
        public string CompTickerNamect8 { get; set; }
        public int? CompTickerWeightingct8 { get; set; }
        public decimal CompTickerAPPricect8 { get; set; }
        public decimal CompTickerLastTradedPricect8 { get; set; }
        public DateTime CompTickerLastTradedDatect8 { get; set; }
        public string CompTickerct9 { get; set; }
        public string CompTickerExchangect9 { get; set; }
        public string CompTickerNamect9 { get; set; }
        public int? CompTickerWeightingct9 { get; set; }
        public decimal CompTickerAPPricect9 { get; set; }
        public decimal CompTickerLastTradedPricect9 { get; set; }
        public DateTime CompTickerLastTradedDatect9 { get; set; }
        public string CompTickerct10 { get; set; }
        public string CompTickerExchangect10 { get; set; }
        public string CompTickerNamect10 { get; set; }
        public int? CompTickerWeightingct10 { get; set; }
        public decimal CompTickerAPPricect10 { get; set; }
        public decimal CompTickerLastTradedPricect10 { get; set; }
        public DateTime CompTickerLastTradedDatect10 { get; set; }
        /// <summary>
        /// BreakPrice is always present, while BreakPriceOverride further down is nullable; this
        /// class does not choose between them.
        /// </summary>
        public decimal BreakPrice { get; set; }
        public decimal ImpliedProbability { get; set; }
        public string IdeaOverview { get; set; }
        /// <summary>
        /// Nav, DiscountToNav and Stub are nullable decimals, so null marks a value not given and
        /// stays distinct from a stored 0.
        /// </summary>
        public decimal? Nav { get; set; }
        public decimal? DiscountToNav { get; set; }
        public decimal? Stub { get; set; }
        public decimal SstargetPrice { get; set; }
        public decimal ScshareRatio { get; set; }
        public decimal Scpremium { get; set; }
        public int? CashCountryOfListingCountryLookupId { get; set; }
        public decimal? BreakPriceOverride { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Four separate non-nullable change dates, so a section never changed still holds
        /// DateTime.MinValue unless set.
        /// </summary>
        public DateTime SstargetChangeDate { get; set; }
        public DateTime AssetsChangeDate { get; set; }
        public DateTime TimelineChangeDate { get; set; }
        public DateTime ConditionsChangeDate { get; set; }

        public virtual CountryLookups AcquirorCountryOfDomicileCountryLookup { get; set; }
        public virtual CountryLookups AcquirorCountryOfListingCountryLookup { get; set; }
        public virtual CountryLookups CashCountryOfListingCountryLookup { get; set; }
        public virtual CountryLookups CountryOfDomicileCountryLookup { get; set; }
        public virtual CountryLookups CountryOfListingCountryLookup { get; set; }
        /// <summary>
        /// Two navigations to AspNetUsers for different roles, mirroring IdeasIdeaAnalyst and
        /// IdeasLastUpdatedBy on the user; one user can reach the same idea through both.
        /// </summary>
        public virtual AspNetUsers IdeaAnalyst { get; set; }
        public virtual IdeaStatus IdeaStatusIdeaStatus { get; set; }
        public virtual AspNetUsers LastUpdatedBy { get; set; }
        /// <summary>
        /// Commentaries, IdeaAssets, IdeaConditions, IdeaContacts, IdeaEvents, IdeaFavourite and
        /// IdeaResources point back through IdeaIdea and a nullable IdeaIdeaId, and AuditLogs
        /// through IdeaupdatedIdea, so each can exist without an idea.
        /// </summary>
        public virtual ICollection<AuditLogs> AuditLogs { get; set; }
        public virtual ICollection<Commentaries> Commentaries { get; set; }
        public virtual ICollection<IdeaAssets> IdeaAssets { get; set; }
        public virtual ICollection<IdeaConditions> IdeaConditions { get; set; }
        public virtual ICollection<IdeaContacts> IdeaContacts { get; set; }
        public virtual ICollection<IdeaEvents> IdeaEvents { get; set; }
        public virtual ICollection<IdeaFavourite> IdeaFavourites { get; set; }
        public virtual ICollection<IdeaResources> IdeaResources { get; set; }
        public virtual ICollection<IdeaTags> IdeaTags { get; set; }
        public virtual ICollection<TickerHistories> TickerHistories { get; set; }
    }
}
