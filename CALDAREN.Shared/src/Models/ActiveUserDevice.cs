/*
 * Carries a Guid identifier and a timestamp, with no behaviour.
 */
using System;

namespace CALDAREN.Shared.Models
{
    using CALDAREN.Shared.Enums;
    public class ActiveUserDevice
    {
        public Guid Id {  get; set; }
        public DateTime Date { get; set; }
    }
}
