namespace Lookups
{
    internal interface ILookupService
    {
        /// <summary>
        /// The file name comes with the raw bytes.
        /// </summary>
        Keys.Base.PublicKeyInfo ParseKey(byte[] bytes, string fileName);
    }
}
