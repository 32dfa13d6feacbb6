/*
 * Reads a FileZilla Server XML configuration into an object model of settings, users, groups and
 * configured directories. The constructor only sets defaults and the file path, and
 * ParseConfigFile must be called before the properties hold anything from the file.
 * ParseConfigFile loads the document and hands its Settings, Groups and Users children to the
 * parse methods, which fill the setting fields and the user and group lists. FilezillaUser and
 * FilezillaGroup each read their own element's Option and Permissions children. Finally
 * ParseConfigFile merges every user and group permission path into one path-keyed dictionary of
 * FilezillaDirectory entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace EnterpriseDT.Net.FtpServer.Utility
{
    /// <summary>
    /// Provides facilities for parsing and managing the local configuration
    /// for a Filezilla FTP Server instance
    /// </summary>
    public class FilezillaServerConfig
    {
        public const string CONFIG_FILENAME = "FileZilla Server.xml";

        private string m_configFile;
        private int m_connectionTimeout;
        private int m_loginTimeout;
        private int m_minPassivePort;
        private int m_maxPassivePort;
        private bool m_useCustomPassivePorts;
        private string m_passiveExternalServerIP;
        private string m_welcomeMessage;
        private bool m_enableExplicitFtpsMode;
        private bool m_enableImplicitFtpsMode;
        private bool m_enableFtpMode;
        private int m_implicitPort;
        private List<FilezillaUser> m_users;
        private List<FilezillaGroup> m_groups;
        /// <summary>
        /// Keyed by the trimmed Dir text of each Permission element, so one entry per distinct path
        /// no matter how many users or groups list it.
        /// </summary>
        private Dictionary<string, FilezillaDirectory> m_configuredDirectories;

        public int Timeout { get { return m_connectionTimeout; } }
        public int LoginTimeout { get { return m_loginTimeout; } }
        public int MinPassivePort { get { return m_minPassivePort; } }
        public int MaxPassivePort { get { return m_maxPassivePort; } }
        public bool UseCustomPassivePorts { get { return m_useCustomPassivePorts; } }
        public string ExternalPassiveIP { get { return m_passiveExternalServerIP; } }
        public string WelcomeMessage { get { return m_welcomeMessage; } }
        public bool EnableFTPSExplicit { get { return m_enableExplicitFtpsMode; } }
        public bool EnableFTPSImplicit { get { return m_enableImplicitFtpsMode; } }
        public bool EnableFTP { get { return m_enableFtpMode; } }
        public int ImplicitPort { get { return m_implicitPort; } }
        public List<FilezillaUser> Users { get { return m_users; } }
        public List<FilezillaGroup> Groups { get { return m_groups; } }
        public Dictionary<string, FilezillaDirectory> Directories { get { return m_configuredDirectories; } }

        /// <summary>
        /// Creates a new instance of this class that can be used to load and manage
        /// configuration settings for a Filezilla FTP Server instance
        /// </summary>
        /// <param name="configFile">The path to the configuration file</param>
        public FilezillaServerConfig(string configFile)
        {
            // All three modes start enabled and the implicit port starts at 990. The settings
            // parser can only switch modes off, so a file without those items leaves them on.
            m_enableExplicitFtpsMode = true;
            this.m_enableImplicitFtpsMode = true;
            this.m_enableFtpMode = true;
            this.m_implicitPort = 990;

            this.m_configFile = configFile;
            this.m_users   = new List<FilezillaUser>();
            this.m_groups  = new List<FilezillaGroup>();
            this.m_configuredDirectories = new Dictionary<string, FilezillaDirectory>();
        }

        /// <summary>
        /// Parses and loads the configuration
        /// </summary>
        public void ParseConfigFile()
        {
            XmlDocument oDoc = new XmlDocument();
            oDoc.Load(this.m_configFile);
            // XmlDocument.Load throws on a missing file or malformed XML. Any document whose first
            // element is not a FileZillaServer element is rejected before anything is read from it.
            if (oDoc.DocumentElement.LocalName != "FileZillaServer") {
                throw new Exception("Not a Filezilla configuration file");
            }
            // Only direct children of the root are dispatched, and unknown elements are skipped. A
            // file with no Settings element keeps the constructor defaults.
            foreach (XmlNode node in oDoc.DocumentElement.ChildNodes) {
                if (node.LocalName == "Settings") {
                    ParseSettings(node);
                }
                else if (node.LocalName == "Groups") {
                    ParseGroups(node);
                }
                else if (node.LocalName == "Users") {
                    ParseUsers(node);
                }
            }
            // Users are merged first. A path equal to the user's HomeDir gets that user as owner
            // and is marked as a home directory, while every other path gets owner "admin". The
            // indexer assignment overwrites, so when two users list the same path the later user's
            // entry wins. A user with no IsHome permission has a null HomeDir, so none of that
            // user's paths match it.
            foreach (FilezillaUser user in this.m_users) {
                foreach (string path in user.Directories) {
                    FilezillaDirectory dir = null;
                    if (path == user.HomeDir) {
                        dir = new FilezillaDirectory(path, user.Name, "users", true);
                    }
                    else {
                        dir = new FilezillaDirectory(path, "admin", "users", false);
                    }
                    this.m_configuredDirectories[path] = dir;
                }
            }
            // Groups are merged after users so they layer onto existing entries. For a path
            // already present, only Group is replaced and IsOnlyHomeDir is cleared, while Owner
            // and IsHomeDir are kept. Example: alice's home "C:\ftp\alice" also listed by group
            // "staff" ends with owner alice, group staff, IsHomeDir true and IsOnlyHomeDir false.
            // Running this loop before the user loop would let user entries replace group ones.
            foreach (FilezillaGroup group in this.m_groups) {
                foreach (string path in group.Directories) {
                    if (this.m_configuredDirectories.ContainsKey(path)) {
                        FilezillaDirectory dir = this.m_configuredDirectories[path];
                        dir.Group = group.Name;
                        dir.IsOnlyHomeDir = false;
                    }
                    else {
                        FilezillaDirectory dir = new FilezillaDirectory(path, "admin", group.Name, false);
                        this.m_configuredDirectories[path] = dir;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the server settings node
        /// </summary>
        internal void ParseSettings(XmlNode node)
        {
            // The XPath is absolute, so it selects every Settings/Item in the whole document, not
            // only items below the node passed in. An Item without a lowercase name attribute
            // makes Attributes["name"] null and throws.
            XmlNodeList optionNodeList = node.SelectNodes("//Settings/Item");
            foreach (XmlNode optionNode in optionNodeList) {
                if (optionNode.Attributes["name"].InnerText == "Timeout") {
                    int val = 0;
                    // When the text does not parse, the field keeps its earlier value, which is 0
                    // for the fields the constructor does not set.
                    if (Int32.TryParse(optionNode.InnerText, out val)) {
                        this.m_connectionTimeout = val;
                    }
                }
                else if (optionNode.Attributes["name"].InnerText == "Login Timeout") {
                    int val = 0;
                    if (Int32.TryParse(optionNode.InnerText, out val)) {
                        this.m_loginTimeout = val;
                    }
                }
                else if (optionNode.Attributes["name"].InnerText == "Custom PASV IP") {
                     // Stored exactly as written, with no trimming or address check.
                     this.m_passiveExternalServerIP = optionNode.InnerText;
                }
                else if (optionNode.Attributes["name"].InnerText == "Custom PASV min port") {
                    int val = 0;
                    if (Int32.TryParse(optionNode.InnerText, out val)) {
                        this.m_minPassivePort = val;
                    }
                }
                else if (optionNode.Attributes["name"].InnerText == "Custom PASV max port") {
                    int val = 0;
                    if (Int32.TryParse(optionNode.InnerText, out val)) {
                        this.m_maxPassivePort = val;
                    }
                }
                else if (optionNode.Attributes["name"].InnerText == "Initial Welcome Message") {
                    this.m_welcomeMessage = optionNode.InnerText;
                }
                else if (optionNode.Attributes["name"].InnerText == "Use custom PASV ports") {
                    // Only "1" sets the flag, and any other text leaves it false. The flag is
                    // never set back to false here.
                    if (optionNode.InnerText.Trim() == "1") {
                        this.m_useCustomPassivePorts = true;
                    }
                }
                else if (optionNode.Attributes["name"].InnerText == "Allow explicit SSL") {
                    // Only "0" turns explicit FTPS off, and any other value leaves the default
                    // true.
                    if (optionNode.InnerText.Trim() == "0") {
                        this.m_enableExplicitFtpsMode = false;
                    }
                }
                else if (optionNode.Attributes["name"].InnerText == "Implicit SSL ports") {
                    // The whole text must be a single integer. A value such as "990,992" fails
                    // TryParse and the port stays at 990.
                    int val = 0;
                    if (Int32.TryParse(optionNode.InnerText, out val)) {
                        this.m_implicitPort = val;
                    }
                }
                else if (optionNode.Attributes["name"].InnerText == "Force explicit SSL") {
                    // A value of "1" clears EnableFTP. No setting ever changes
                    // m_enableImplicitFtpsMode, so EnableFTPSImplicit stays true after parsing.
                    if (optionNode.InnerText.Trim() == "1") {
                        this.m_enableFtpMode = false;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the groups node
        /// </summary>
        internal void ParseGroups(XmlNode node)
        {
            // Each Group child becomes a FilezillaGroup, which does its own reading. A Group
            // element without a Name attribute throws on the indexer.
            foreach (XmlNode optionNode in node.ChildNodes) {
                if (optionNode.LocalName == "Group") {
                    String groupName = optionNode.Attributes["Name"].InnerText;
                    this.m_groups.Add(new FilezillaGroup(optionNode));
                }
            }
        }

        /// <summary>
        /// Parses the users node
        /// </summary>
        internal void ParseUsers(XmlNode node)
        {
            // Each User child becomes a FilezillaUser in document order. That order decides which
            // user wins when ParseConfigFile meets a duplicate path.
            foreach (XmlNode optionNode in node.ChildNodes) {
                if (optionNode.LocalName == "User") {
                    String userName = optionNode.Attributes["Name"].InnerText;
                    this.m_users.Add(new FilezillaUser(optionNode));
                }
            }
        }
    }

    /// <summary>
    /// Represents a directory path configured in a Filezilla FTP Server
    /// </summary>
    public class FilezillaDirectory
    {
        private string m_path;
        private string m_name;
        private string m_owner;
        private string m_group;
        private bool m_isHomeDir;
        private bool m_isHomeDirOnly;

        public string Path { get { return m_path; } }
        public string Name { get { return m_name; } }
        public string Owner { get { return m_owner; } set { m_owner = value; } }
        public string Group { get { return m_group; } set { m_group = value; } }
        public bool IsHomeDir { get { return m_isHomeDir; } }
        public bool IsOnlyHomeDir { get { return m_isHomeDirOnly; } set { m_isHomeDirOnly = value; } }

        public FilezillaDirectory(string path, string owner, string group, bool isHomeDir)
        {
            this.m_path       = path;
            this.m_owner      = owner;
            this.m_group      = group;
            this.m_isHomeDir  = isHomeDir;
            // IsOnlyHomeDir starts equal to IsHomeDir and is cleared only when a group also lists
            // the path.
            this.m_isHomeDirOnly = isHomeDir;
            this.m_name       = SanitiseFileName(path);
        }

        /// <summary>
        /// Trims the path, replaces each character the platform forbids in file names with '_', and
        /// collapses "__" to "_". It then drops one trailing '_'. Replace works on non-overlapping
        /// matches left to right, so "___" only shrinks to "__". On Windows, "C:\ftp\data\" becomes
        /// "C__ftp_data_", then "C_ftp_data_", then "C_ftp_data".
        /// </summary>
        private string SanitiseFileName(string path)
        {
            StringBuilder sb = new StringBuilder(path.Trim());
            foreach (char c in System.IO.Path.GetInvalidFileNameChars()) {
                sb.Replace(c, '_');
            }
            sb.Replace("__", "_");
            // Paths from this file's parsers are non-empty after trimming, because blank Dir
            // values are skipped. So the last character always exists.
            if (sb[sb.Length-1] == '_') {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Represents a group in a Filezilla FTP Server configuration
    /// </summary>
    public class FilezillaGroup
    {
        private string m_name;
        private string m_description;
        private bool m_enabled;
        private string m_homeDir;
        private List<string> m_directories;
        
        public string Name { get { return m_name; } }
        public string Description { get { return m_description; } }
        public bool Enabled { get { return m_enabled; } }
        public string HomeDir { get { return m_homeDir; } }
        public List<string> Directories { get { return m_directories; } }

        /// <summary>
        /// Enabled defaults to true and only an Enabled option of "0" clears it. Every non-blank
        /// trimmed Permission Dir is added in order, with duplicates kept.
        /// </summary>
        public FilezillaGroup(XmlNode group)
        {
            this.m_enabled = true;
            this.m_directories = new List<string>();

            this.m_name = group.Attributes["Name"].InnerText;

            foreach (XmlNode groupChildNode in group.ChildNodes) {
                if (groupChildNode.LocalName == "Option") {
                    if (groupChildNode.Attributes["Name"].InnerText == "Comments") {
                        this.m_description = groupChildNode.InnerText;
                    }
                    else if (groupChildNode.Attributes["Name"].InnerText == "Enabled") {
                        if (groupChildNode.InnerText.Trim() == "0") {
                            this.m_enabled = false;
                        }
                    }
                }
                else if (groupChildNode.LocalName == "Permissions") {
                    foreach (XmlNode dirPermissionNode in groupChildNode.ChildNodes) {
                        if (dirPermissionNode.LocalName == "Permission") {
                            // A Permission element without a Dir attribute throws here.
                            string directory = dirPermissionNode.Attributes["Dir"].InnerText.Trim();
                            if (directory != null && directory.Length > 0) {
                                m_directories.Add(directory);
                                foreach (XmlNode optionNode in dirPermissionNode.ChildNodes) {
                                    if (optionNode.LocalName == "Option") {
                                        if (optionNode.Attributes["Name"].InnerText == "IsHome") {
                                            // Only "1" marks the home directory. If several
                                            // permissions carry it, the last one read becomes
                                            // HomeDir.
                                            if (optionNode.InnerText.Trim() == "1") {
                                                m_homeDir = directory;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Represents a user in a Filezilla FTP Server configuration
    /// </summary>
    public class FilezillaUser
    {
        private string m_name;
        private string m_password;
        private string m_description;
        private string m_group;
        private bool m_enabled;
        private string m_homeDir;
        private List<string> m_directories;

        public string Name { get { return m_name; } }
        public string Password { get { return m_password; } }
        public string Description { get { return m_description; } }
        public string Group { get { return m_group; } }
        public bool Enabled { get { return m_enabled; } }
        public string HomeDir { get { return m_homeDir; } }
        public List<string> Directories { get { return m_directories; } }

        /// <summary>
        /// Reads the user element the same way as FilezillaGroup, plus the Pass and Group options.
        /// Name comes from the Name attribute and throws if it is missing. ParseConfigFile compares
        /// HomeDir against each entry of Directories by exact, case-sensitive string match. Both
        /// come from the same trimmed Dir text.
        /// </summary>
        public FilezillaUser(XmlNode user)
        {
            this.m_enabled = true;
            this.m_directories = new List<string>();

            this.m_name  = user.Attributes["Name"].InnerText;

            foreach (XmlNode userChildNode in user.ChildNodes) {
                if (userChildNode.LocalName == "Option") {
                    if (userChildNode.Attributes["Name"].InnerText == "Pass") {
                        // Kept as the raw option text with no trimming or decoding.
                        this.m_password = userChildNode.InnerText;
                    }
                    else if (userChildNode.Attributes["Name"].InnerText == "Group") {
                        // Only the group's name text is stored. ParseConfigFile takes directory
                        // groups from the Groups section, not from this value.
                        this.m_group = userChildNode.InnerText;
                    }
                    else if (userChildNode.Attributes["Name"].InnerText == "Comments") {
                        this.m_description = userChildNode.InnerText;
                    }
                    else if (userChildNode.Attributes["Name"].InnerText == "Enabled") {
                        if (userChildNode.InnerText.Trim() == "0") {
                            this.m_enabled = false;
                        }
                    }
                }
                else if (userChildNode.LocalName == "Permissions") {
                    foreach (XmlNode dirPermissionNode in userChildNode.ChildNodes) {
                        if (dirPermissionNode.LocalName == "Permission") {
                            // A Permission element without a Dir attribute throws here, and a
                            // blank Dir is skipped.
                            string directory = dirPermissionNode.Attributes["Dir"].InnerText.Trim();
                            if (directory != null && directory.Length > 0) {
                                m_directories.Add(directory);
                                foreach (XmlNode optionNode in dirPermissionNode.ChildNodes) {
                                    if (optionNode.LocalName == "Option") {
                                        if (optionNode.Attributes["Name"].InnerText == "IsHome") {
                                            if (optionNode.InnerText.Trim() == "1") {
                                                // The last Permission with IsHome "1" wins. Without
                                                // one, HomeDir stays null and every path this user
                                                // lists is owned by "admin" in the merged
                                                // directories.
                                                m_homeDir = directory;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }
    }
}
