/*
 * Exposes the "enabled" flag of a link's JSON object; a missing key reads as false, and setting it
 * writes straight into the shared object.
 */
using EnterpriseDT.Util.Json;

namespace ShareLinks
{
    class ShareLink
    {
        JsonObject json;

        public ShareLink(JsonObject json)
        {
            this.json = json;
        }

        public bool Enabled
        {
            get
            {
                if (!json.ContainsKey("enabled"))
                    return false;
                // A stored value that is not a boolean makes this cast throw.
                return (bool)json["enabled"];
            }
            set { json["enabled"] = value; }
        }
        public JsonObject Json()
        {
            return json;
        }

    }
}
