/*
 * Keeps a persistent index of shared files as a versioned JSON file, so each share can be looked
 * up by numeric id or by file path. The constructor loads or creates the file and builds two
 * dictionaries over wrappers of the same JSON objects. AddItem and the remove methods change the
 * array and both maps together, but nothing is written to disk until Save runs. New entries get a
 * random id and an encrypted, Base64-encoded share path built from a caller-supplied hash and that
 * id.
 */
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using EnterpriseDT.Net.FtpServer.Extensions.Share;
using EnterpriseDT.Net.FtpServer.Core;
using Encryption;
using VirtualFiles;

namespace ShareIndexing
{
    class ShareIndex
    {
        static Logger logger;

        /// <summary>
        /// These are the JSON array that Save writes and two dictionaries over the same wrappers,
        /// one keyed by ShareID and one by FilePath, so every change must touch all three.
        /// </summary>
        JsonArray items;
        string fileName;
        Dictionary<int, ItemWrapper> itemsById;
        Dictionary<string, ItemWrapper> itemsByPath;
        JsonFormat jsonFormat;

        static ShareIndex()
        {
            logger = Logger.GetLogger("ShareIndex");
        }
        public ShareIndex(ISession session, string fileName)
        {
            itemsById = new Dictionary<int, ItemWrapper>();
            itemsByPath = new Dictionary<string, ItemWrapper>();
            jsonFormat = new JsonFormat(2, false, true, false, true);

            this.fileName = fileName;

            // A missing file starts an empty index and is written at once, so the file exists
            // after construction.
            if (!File.Exists(fileName))
            {
                items = new JsonArray();
                Save(session);
            }
            else
            {
                string s = File.ReadAllText(fileName);
                object obj = JsonSerializer.DeserializeObject(s);
                // A bare array is the older unversioned layout; it is upgraded and rewritten in
                // the versioned form.
                if (obj is JsonArray)
                {
                    items = (JsonArray)obj;
                    UpgradeItems();
                    Save(session);
                }
                else if (obj is JsonObject)
                {
                    JsonObject root = (JsonObject)obj;
                    if (!root.ContainsKey("version"))
                        throw new ShareApiException(104, "Error while reading share-index: missing version number");
                    // Only version "1.1.0" loads; any other value fails with code 104.
                    if (root["version"].ToString() != "1.1.0")
                        throw new ShareApiException(104, "Error while reading share-index: version not supported");

                    items = (JsonArray)root["items"];
                }
            }
            foreach (JsonObject item in items)
            {
                ItemWrapper wrap = new ItemWrapper(item);
                // Dictionary.Add throws on a repeated ShareID or FilePath, so a file with
                // duplicate entries fails to load.
                itemsById.Add(wrap.ShareID, wrap);
                itemsByPath.Add(wrap.FilePath, wrap);
            }
        }

        /// <summary>
        /// Gives every item a new "shares" object holding an enabled link, replacing any "shares"
        /// value already there.
        /// </summary>
        private void UpgradeItems()
        {
            foreach (JsonObject obj in items)
            {
                JsonObject shares = new JsonObject();
                obj["shares"] = shares;

                JsonObject link = new JsonObject();
                link["enabled"] = true;
                shares["link"] = link;
            }
        }

        public IEnumerable<ItemWrapper> GetItems()
        {
            // This is the live value collection of the path map, so adding or removing items while
            // enumerating it throws.
            return itemsByPath.Values;
        }
        public ItemWrapper FindByPath(string filePath)
        {
            ItemWrapper item;
            if (itemsByPath.TryGetValue(filePath, out item))
                return item;
            return null;
        }
        public ItemWrapper FindById(int shareID)
        {
            ItemWrapper item;
            if (itemsById.TryGetValue(shareID, out item))
                return item;
            return null;
        }

        public ItemWrapper AddItem(string shareRoot, uint hash, string filePath, DateTime now)
        {
            ItemWrapper wrap = new ItemWrapper();

            wrap.CreatedDateUTC = wrap.ModifiedDateUTC = now;
            wrap.ExpectedFileSize = -1;
            wrap.ExpiryDateUTC = DateTime.MinValue;

            byte[] idBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(idBytes);
            // The mask clears the sign bit, keeping ids in 0..int.MaxValue; for example, random
            // bytes FF FF FF FF read as -1 and mask to 2147483647.
            wrap.ShareID = BitConverter.ToInt32(idBytes, 0) & int.MaxValue;

            wrap.FilePath = filePath;
            // New shares start with their link disabled.
            wrap.Shares.Shares().Enabled = false;

            // Bytes 0-3 hold the hash and bytes 4-7 hold the id, both in the machine's byte order.
            byte[] compound = new byte[8];
            Array.Copy(BitConverter.GetBytes(hash), 0, compound, 0, 4);
            Array.Copy(BitConverter.GetBytes(wrap.ShareID), 0, compound, 4, 4);

            byte[] encrypted = StringEncryptor.TripleDesEncrypt(compound);
            // '/' becomes '-' and '=' padding is dropped so the token can sit in a single path
            // segment; '+' is kept.
            string encoded = Convert.ToBase64String(encrypted).Replace("/", "-").Replace("=", "");
            wrap.SharePath = VirtualFile.Combine(shareRoot, encoded);

            // This replaces any earlier entry for the same path; it does nothing when there is
            // none.
            RemoveItem(FindByPath(wrap.FilePath));
            items.Add(wrap.JsonObject);
            // An earlier entry for the same path is removed first; the indexer overwrites any entry
            // with the same id in the maps, while the JSON list keeps the old object as well.
            itemsById[wrap.ShareID] = itemsByPath[wrap.FilePath] = wrap;

            return wrap;
        }
        public bool RemoveByPath(string filePath)
        {
            ItemWrapper wrap = FindByPath(filePath);
            return RemoveItem(wrap);
        }
        public bool RemoveById(string shareID)
        {
            // int.Parse throws on text that is not numeric or is out of range, so such input does
            // not return false.
            ItemWrapper wrap = FindById(int.Parse(shareID));
            return RemoveItem(wrap);
        }
        private bool RemoveItem(ItemWrapper wrap)
        {
            if (wrap == null)
                return false;

            items.Remove(wrap.JsonObject);
            itemsById.Remove(wrap.ShareID);
            itemsByPath.Remove(wrap.FilePath);
            return true;
        }

        /// <summary>
        /// The shared items array is saved inside a version wrapper, so edits made through wrappers
        /// are saved too; the session argument is not used.
        /// </summary>
        public void Save(ISession session)
        {
            JsonObject jobj = new JsonObject();
            jobj["version"] = "1.1.0";
            jobj["items"] = items;

            File.WriteAllText(fileName, JsonSerializer.SerializeObject(jobj, jsonFormat));
        }
        public ItemWrapper[] FindByPattern(string filter)
        {
            // The wildcards become an anchored, case-sensitive regex; for example, "a*.txt"
            // escapes to "a\*\.txt" and then becomes "^a.*\.txt$".
            filter = "^" + Regex.Escape(filter).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            Regex regex = new Regex(filter);
            List<ItemWrapper> list = new List<ItemWrapper>();
            foreach (string key in itemsByPath.Keys)
                if (regex.IsMatch(key))
                    list.Add(itemsByPath[key]);
            return list.ToArray();
        }
    }
}
