using System.Linq;
using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;

namespace ElFinder.Hash
{
    /// <summary>
    /// object for files,
    /// any objects extended from this object MUST NOT use camelCase!
    /// see http://elrte.org/redmine/issues/27
    /// 
    /// we work around this via a JsonField annotation, it forces into into snake_case for the 
    /// json output
    /// </summary>
    internal class HashInfo : DTOBase
    {
        /// <summary>
        /// id of parent folder [readonly:string]
        /// </summary>
        [JsonField("phash")]
        public string PHash { get; set; }
    }
}
