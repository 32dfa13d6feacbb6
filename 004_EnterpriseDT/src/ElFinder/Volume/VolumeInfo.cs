using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;

namespace ElFinder.Volume
{
    /// <summary>
    /// HasDirectories is a byte, so the dirs field emits a number instead of a boolean.
    /// </summary>
    internal class VolumeInfo : DTOBase
    {
        /// <summary>
        /// Serialized as "volumeId" rather than snake_case, so the client reads this exact name.
        /// </summary>
        [JsonField("volumeId")]
        public string VolumeId { get; set; }


        /// <summary>
        /// [readonly:number] count of not hidden folders inside current folder or 1/0 for files
        /// </summary>
        [JsonField("dirs")]
        public byte HasDirectories { get; set; }

    }
}
