/*
 * Base for entries serialized to JSON, carrying name, hash, MIME type, Unix timestamp, size and
 * byte-valued read, write and locked flags under their JSON field names. An internal alias, when
 * one is set, takes the place of Name in ToString.
 */
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO
{
    using System;

    public abstract class DTOBase
    {
        /// <summary>
        /// Unix epoch, built without a DateTimeKind; it is a public static field and not readonly,
        /// so every subclass shares it and any assignment changes it for all.
        /// </summary>
        public static DateTime _unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0);

        private string alias;

        [JsonField("name")]
        public string Name { get; set; }

        [JsonField("hash")]
        public string Hash { get; set; }

        [JsonField("mime")]
        public string Mime { get; set; }

        [JsonField("ts")]
        public long UnixTimeStamp { get; set; }

        [JsonField("size")]
        public long Size { get; set; }

        [JsonField("read")]
        public byte Read { get; set; }

        [JsonField("write")]
        public byte Write { get; set; }

        [JsonField("locked")]
        public byte Locked { get; set; }

        internal string GetAlias()
        {
            return alias;
        }

        internal void SetAlias(string value)
        {
            alias = value;
        }

        /// <summary>
        /// Returns the alias when set, otherwise Name, so setting the alias back to null restores
        /// Name.
        /// </summary>
        public override string ToString()
        {
            if (GetAlias() == null)
            {
                return Name;
            }
            return GetAlias();
        }
    }
}
