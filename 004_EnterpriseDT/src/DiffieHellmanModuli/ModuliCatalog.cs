/*
 * Builds, once per process, a table of Diffie-Hellman groups keyed by bit size, read from a
 * gzip-compressed resource embedded in the assembly, and picks one group for a requested size
 * range. The static constructor finds and parses the resource, and PickModulus then only reads the
 * shared sorted table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.IO.Compression;

using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

using ModulusGroups;

namespace DiffieHellmanModuli {

    internal class ModuliCatalog {

        private static Logger log;

        private static string resourceKey;

        /// <summary>
        /// Maps each bit size to every group of that size, kept in file order.
        /// </summary>
        private static SortedList<int, IList<ModulusEntry>> moduli;

        static ModuliCatalog() {

            log = Logger.GetLogger("Moduli");

            resourceKey = "moduli";

            // Load the moduli file (compressed) into a lookup table:
            moduli = new SortedList<int, IList<ModulusEntry>>();

            string name = FindResourceName();

            StreamReader reader = null;
            string currentLine = null;
            try {
                // The text is decompressed as it is read. A failure here or while reading goes to
                // the outer catch, which logs it and keeps the entries already added.
                reader = new StreamReader(new GZipStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(name), CompressionMode.Decompress));

                while ((currentLine = reader.ReadLine()) != null) {

                    currentLine = currentLine.Trim();
                    // Lines that start with '#' after trimming are comments and are skipped.
                    if (!currentLine.StartsWith("#")) {

                        // Is this a good line?
                        string[] values = currentLine.Split(new char[] { ' ', '\t' });
                        try {

                            // Fields are split on single spaces or tabs. The fifth field is the
                            // size, the sixth the generator and the seventh the prime in hex.
                            int size = int.Parse(values[4]);
                            // Each group is stored under one more than the size in the file, so a
                            // line giving 2047 is filed under 2048.
                            size++;

                            int generator = int.Parse(values[5]);
                            BigInteger prime = new BigInteger(values[6], 16);

                            ModulusEntry keyDhGroup = new ModulusEntry(size, generator, prime);

                            IList<ModulusEntry> entry = null;
                            if (moduli.ContainsKey(size)) {
                                entry = moduli[size];
                            } else {
                                entry = new List<ModulusEntry>();
                                moduli.Add(size, entry);
                            }

                            entry.Add(keyDhGroup);

                        } catch (Exception) {
                            // A bad line is logged and skipped, and loading goes on with the next
                            // one.
                            log.Warn("Failed to parse moduli line: " + currentLine);
                        }
                    }
                }
            } catch (Exception e) {
                log.Error("Failed to read moduli file", e);
            } finally {
                if (reader != null) {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        internal static ModulusEntry PickModulus(int minBits, int maxBits, int preferredBits) {

            IList<int> keys = moduli.Keys;

            int best = int.MinValue;
            // The first pass keeps the size that lies within minBits..maxBits, is at least
            // preferredBits, and is closest to it. With sizes 1024, 2048 and 4096 and arguments
            // 1024, 8192 and 2000, it picks 2048.
            foreach (int key in keys) {
                if (key >= minBits && key <= maxBits && key >= preferredBits) {

                    if (Math.Abs(key - preferredBits) < Math.Abs(best - preferredBits)) {
                        best = key;
                    }
                }
            }

            // If no size qualified, best is still int.MinValue, and the second pass takes the
            // largest size in the table without checking the bounds.
            if (best < 0) {

                // Couldn't find one above, search again:
                foreach (int key in keys) {
                    if (key > best) {
                        best = key;
                    }
                }
            }

            IList<ModulusEntry> list = moduli[best];
            // A random entry of that size is returned, so repeated calls can give different
            // groups.
            int index = new Random().Next(0, list.Count);

            return list[index];
        }

        /// <summary>
        /// Returns the first resource whose lowercased name contains resourceKey, or null.
        /// </summary>
        private static string FindResourceName() {

            string[] resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            foreach (string resourceName in resourceNames) {
                if (resourceName.ToLower().Contains(resourceKey)) {
                    return resourceName;
                }
            }

            return null;
        }
    }
}
