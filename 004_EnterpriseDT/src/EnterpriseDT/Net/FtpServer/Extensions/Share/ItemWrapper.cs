/*
 * Exposes one share-index entry held in a JsonObject as typed properties. Getters read keys from
 * that same object and convert them, and setters write back into it, so JsonObject always reflects
 * every change. Dates are stored as "yyyy-MM-dd HH:mm:ss" text and parsed on read. An unparsable
 * id or date is logged and raised as ShareApiException code 104. Shares creates the nested
 * "shares" object on first use and caches a ShareRecord over it.
 */
using System;
using EnterpriseDT.Util.Json;
using EnterpriseDT.Util.Debug;
using ShareItems;

namespace EnterpriseDT.Net.FtpServer.Extensions.Share
{

    public class ItemWrapper
    {
        private Logger logger = Logger.GetLogger("ShareInfo");

        private JsonObject jsonObject;

        private ShareRecord shares;

        public ItemWrapper(JsonObject jsonObject)
        {
            this.jsonObject = jsonObject;
        }

        /// <summary>
        /// A new item, on an empty JSON object.
        /// </summary>
        public ItemWrapper() : this(new JsonObject())
        {
        }

        public string FilePath
        {
            get { return (string)jsonObject["filePath"];  }
            set { jsonObject["filePath"] = value; }
        }

        public string SharePath
        {
            get { return (string)jsonObject["sharePath"]; }
            set { jsonObject["sharePath"] = value; }
        }

        public int ShareID
        {
            get
            {
                int id;
                // Text that is not an integer, such as "12a", is logged and raised as code 104
                // instead of quietly giving 0.
                if (!Int32.TryParse((string)jsonObject["id"], out id))
                {
                    logger.Error(
                        "Corrupt share-index - ID must be an integer: {0}",
                        (Exception)null, this.FilePath);
                    throw new ShareApiException(
                        104,
                        "Error while reading share-index");
                }
                return id;
            }
            set
            {
                // The id is stored as text: 42 becomes "42", which is the form the getter parses.
                jsonObject["id"] = value.ToString();
            }
        }

        public long ExpectedFileSize
        {
            get
            {
                // A missing key gives -1, meaning no expected size; the cast below needs the
                // stored value to be a long.
                if (!jsonObject.ContainsKey("expectedFileSize"))
                {
                    return -1;
                }
                return (long)jsonObject["expectedFileSize"];
            }
            set
            {
                jsonObject["expectedFileSize"] = value;
            }
        }

        public DateTime ExpiryDateUTC
        {
            get
            {
                return GetUTCDateField("expiryDateUTC");
            }
            set
            {
                SetDateField("expiryDateUTC", value);
            }
        }

        public bool IsExpired
        {
            get
            {
                // An expiry exactly equal to the current UTC time does not yet count as expired.
                return ExpiryDateUTC < DateTime.UtcNow;
            }
        }

        public DateTime ModifiedDateUTC
        {
            get
            {
                return GetUTCDateField("modifiedDateUTC");
            }
            set
            {
                SetDateField("modifiedDateUTC", value);
            }
        }

        public DateTime CreatedDateUTC
        {
            get
            {
                return GetUTCDateField("createdDateUTC");
            }
            set
            {
                SetDateField("createdDateUTC", value);
            }
        }

        internal ShareRecord Shares
        {
            get {
                // The first read adds an empty "shares" object to the JSON when it is absent, so
                // even a read changes the document; later reads reuse the cached ShareRecord.
                if (shares == null)
                {
                    if (!jsonObject.ContainsKey("shares"))
                    {
                        jsonObject["shares"] = new JsonObject();
                    }
                    shares = new ShareRecord((JsonObject)jsonObject["shares"]);
                }
                return shares;
            }
        }

        public JsonObject JsonObject
        {
            get
            {
                return jsonObject;
            }
        }

        private DateTime GetUTCDateField(string fieldName)
        {
            string dateStr = (string)jsonObject[fieldName];
            try
            {
                // The stored text carries no time zone, so the parsed DateTime has Kind
                // Unspecified and is treated as UTC only by convention.
                return DateTime.Parse(dateStr);
            }
            catch (Exception)
            {
                logger.Error("Corrupt share-index - Could not parse " + 
                             fieldName + ": " + dateStr);
                throw new ShareApiException(
                    104,
                    "Error while reading share-index");
            }
        }

        public void SetDateField(string fieldName, DateTime date)
        {
            // Fractional seconds and the time zone are dropped, so a time with 500 ms is stored to
            // the whole second.
            jsonObject[fieldName] = date.ToString("yyyy-MM-dd HH:mm:ss");
        }

    }
}
