/*
 * One dated value in a series; the value may be null.
 */
using System;

namespace CALDAREN.Shared.Models
{
    public class TickerData
    {
        public DateTime Date { get; set; }
        public decimal? Value { get; set; }
    }
}
