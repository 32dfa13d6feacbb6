/*
 * Plain value type bundling an open flag, stream writer, index and text.
 */
namespace App.Security
{
    internal struct LookupResult
    {
        public bool isOpen;
        public Streams.IStreamWriter location;
        public int index;
        public string text;
    }
}
