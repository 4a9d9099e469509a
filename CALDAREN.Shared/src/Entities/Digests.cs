/*
 * Digest record with a string guid, creation time, Sysname, and the creating user's key and
 * navigation.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class Digests
    {
        public int DigestId { get; set; }
        public string DigestGuid { get; set; }
        public DateTime DateCreated { get; set; }
        public string Sysname { get; set; }
        public string CreatedbyId { get; set; }

        public virtual AspNetUsers Createdby { get; set; }
    }
}
