using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;
using ElFinder.Hash;

namespace ElFinder.Thumbnail
{
    /// <summary>
    /// Folder data with the parent id inherited from HashInfo plus a thumbnail name, so both
    /// serialize together under their short JSON field names.
    /// </summary>
    internal class ThumbnailInfo : HashInfo
    {
        /// <summary>
        /// [readonly:string] folder thumbnail image file name (for folders with .tmb file)
        /// </summary>
        [JsonField("tmb")]
        public string Thumbnail { get; set; }
    }
}
