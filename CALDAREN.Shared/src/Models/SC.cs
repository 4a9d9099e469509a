/*
 * Pairs two companies for an idea, exposing each company's flag, code and last price as
 * read-through properties, along with the site and a decimal premium.
 */
using System;

namespace CALDAREN.Shared.Models
{
    using CALDAREN.Shared.Enums;
    public class SC
    {
        public Guid IdeaGuid { get; set; }
        public Company CompanyA { get; set; }
        public Company CompanyB { get; set; }
        /// <summary>
        /// These getters read CompanyA and CompanyB directly and throw NullReferenceException if
        /// either is unset; the flag getters can return null because Company.Flag is nullable.
        /// </summary>
        public string CompanyAFlag { get => CompanyA.Flag; }
        public string CompanyBFlag { get => CompanyB.Flag; }
        public string CompanyACode { get => CompanyA.TickerCode; }
        public string CompanyBCode { get => CompanyB.TickerCode; }
        public string CompanyALastPrice { get => CompanyA.LastPrice; }
        public string CompanyBLastPrice { get => CompanyB.LastPrice; }
        public CaldarenSite Site { get; set; }
        public decimal Premium { get; set; }
    }
    public class Company
    {
        public string? Flag { get; set; }
        public string TickerCode { get; set; }
        public string Name { get; set; }
        public string LastPrice { get; set; }
    }
}
