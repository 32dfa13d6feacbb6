/*
 * Holds filename filtering settings, a list of filter strings and a flag saying whether files
 * matching them are blocked, and converts them to and from a small XML document. ToXml writes a
 * FilenameFiltering root with MatchingFilesBlocked and Filters/Filter elements. TryLoadFromXml
 * reads those same paths back into an existing instance.
 */
using System;
using System.Collections.Generic;
using EnterpriseDT.Util;
using System.Xml;
using EnterpriseDT.Util.Debug;

#region Using Directives

using System.Runtime.CompilerServices;

#endregion

namespace FileFiltering
{
    internal class FilenameFilterData
    {
        /// <summary>
        /// Starts with no filters and with matching files blocked. These values stay when loading
        /// fails or when an element is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FilenameFilterData()
        {
            filters = new List<String>();
            //defaults
            matchingFilesBlocked = true;
        }

        /// <summary>
        /// Returns false and logs the message if anything throws, such as malformed XML.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryLoadFromXml(String xml)
        {
            bool ret;

            try
            {
                XmlDocument doc = new XmlDocument();
                // Stops the parser from fetching external resources named in the XML.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                XmlNodeList matchingBlock = doc.SelectNodes("FilenameFiltering/MatchingFilesBlocked");
                if (matchingBlock.Count > 0)
                {
                    String value = matchingBlock.Item(0).InnerText;
                    Boolean block;
                    // TryParse accepts True or False in any case. Any other text leaves block
                    // false, so the flag becomes false instead of keeping its default.
                    bool.TryParse(value, out block);
                    matchingFilesBlocked = block;
                }

                XmlNodeList filterNodes = doc.SelectNodes("FilenameFiltering/Filters/Filter");
                // Filters are appended to the existing ones, not swapped in, so loading twice into
                // one instance repeats them.
                foreach (XmlNode node in filterNodes)
                    filters.Add(node.InnerText);

                ret = true;
            }
            catch (Exception e)
            {
                log.Debug("Failed to read FileFilter data (using defaults): " + e.Message);
                ret = false;
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal String ToXml()
        {
            //construct a string to store the data
            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement(string.Empty, "FilenameFiltering", string.Empty);
            doc.AppendChild(root);

            XmlElement matchedBlock = doc.CreateElement(string.Empty, "MatchingFilesBlocked", string.Empty);
            // bool.ToString gives True or False, which TryParse reads back when loading.
            matchedBlock.AppendChild(doc.CreateTextNode(matchingFilesBlocked.ToString()));
            root.AppendChild(matchedBlock);

            // Filters is written even when the list is empty, so the document always has the same
            // shape.
            XmlElement filtersElement = doc.CreateElement(string.Empty, "Filters", string.Empty);
            root.AppendChild(filtersElement);

            foreach (String filter in filters)
            {
                XmlElement filterElement = doc.CreateElement(string.Empty, "Filter", string.Empty);
                filterElement.AppendChild(doc.CreateTextNode(filter));
                filtersElement.AppendChild(filterElement);
            }

            return doc.OuterXml;
        }

        internal bool MatchingFilesBlocked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return matchingFilesBlocked; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { matchingFilesBlocked = value; }
        }
        /// <summary>
        /// Returns the live list, so callers add or remove filters through it directly.
        /// </summary>
        internal List<String> Filters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return filters; }
        }

        private static Logger log = Logger.GetLogger("FilenameFilterData");
        private List<String> filters;
        private bool matchingFilesBlocked;
    }
}
