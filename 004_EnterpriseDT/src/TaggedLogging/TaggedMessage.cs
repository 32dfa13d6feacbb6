/*
 * Pairs a message string with an ILogTag, handing both back exactly as the constructor received
 * them.
 */
using EnterpriseDT.Util.Debug;

namespace TaggedLogging
{
    class TaggedMessage
    {
        string message;
        ILogTag logTag;

        public TaggedMessage(string message, ILogTag logTag)
        {
            this.message = message;
            this.logTag = logTag;

        }

        public string Message
        {
            get
            {
                
                return message;
            
            }
        }

        public ILogTag GetLogTag()
        {

            return logTag;

        }

        /// <summary>
        /// Yields the message alone, so string formatting of an instance omits the tag.
        /// </summary>
        public override string ToString()
        {
        
            return message;
        
        }
    }
}
