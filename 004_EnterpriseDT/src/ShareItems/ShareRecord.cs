/*
 * Wraps a share's JSON object and lazily creates and caches a ShareLink over its "link" child,
 * adding an empty child when missing, so writes land in the shared JSON.
 */
using EnterpriseDT.Util.Json;

namespace ShareItems
{
    class ShareRecord
    {
        JsonObject json;
        ShareLinks.ShareLink link;

        public ShareRecord(JsonObject json)
        {
            this.json = json;
        }
        public ShareLinks.ShareLink Shares()
        {
            if (link == null)
            {
                if (!json.ContainsKey("link"))
                    json["link"] = new JsonObject();
                link = new ShareLinks.ShareLink(
                    (JsonObject)json["link"]);
            }
            return link;
        }
        public JsonObject Json()
        {
            return json;
        }
    }
}
