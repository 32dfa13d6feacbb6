-- The configuration schema: one table per table of the typed ConfigDataSet
-- (EnterpriseDT.Net.FtpServer.Config), with its columns, keys and defaults; the server's
-- configuration store (ClusterHost) reads and writes these tables. Make a config.db with:
--   sqlite3 config.db < config/schema.sql

CREATE TABLE [Group] (
  [GroupID] GUID NOT NULL,
  [Name] TEXT,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [System] BOOLEAN NOT NULL DEFAULT 0,
  [Description] TEXT,
  [LastChangeID] GUID,
  PRIMARY KEY ([GroupID])
);

CREATE TABLE [Membership] (
  [UserID] GUID NOT NULL,
  [GroupID] GUID NOT NULL,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [LastChangeID] GUID,
  PRIMARY KEY ([UserID], [GroupID])
);

CREATE TABLE [Language] (
  [LanguageID] TEXT NOT NULL,
  [Name] TEXT,
  [LastChangeID] GUID,
  PRIMARY KEY ([LanguageID])
);

CREATE TABLE [LanguageMessage] (
  [MessageID] TEXT NOT NULL,
  [LanguageID] TEXT NOT NULL,
  [Text] TEXT,
  [LastChangeID] GUID,
  PRIMARY KEY ([MessageID], [LanguageID])
);

CREATE TABLE [Message] (
  [MessageID] TEXT NOT NULL,
  [Description] TEXT,
  [LastChangeID] GUID,
  PRIMARY KEY ([MessageID])
);

CREATE TABLE [PlugInType] (
  [PlugInTypeID] TEXT NOT NULL,
  [Name] TEXT,
  [LastChangeID] GUID,
  PRIMARY KEY ([PlugInTypeID])
);

CREATE TABLE [PlugIn] (
  [PlugInID] GUID NOT NULL,
  [PlugInTypeID] TEXT,
  [Name] TEXT,
  [ClassName] TEXT,
  [Configuration] TEXT,
  [EditorClassName] TEXT,
  [System] BOOLEAN NOT NULL DEFAULT 0,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [LastChangeID] GUID,
  PRIMARY KEY ([PlugInID])
);

CREATE TABLE [User] (
  [UserID] GUID NOT NULL,
  [UserName] TEXT,
  [FullName] TEXT,
  [Email] TEXT,
  [Description] TEXT,
  [AuthenticationTypeID] TEXT,
  [AuthorizationTypeID] TEXT,
  [LanguageID] TEXT,
  [Enabled] BOOLEAN NOT NULL DEFAULT 1,
  [System] BOOLEAN NOT NULL DEFAULT 0,
  [ExpiryDate] DATETIME,
  [PasswordHash] TEXT,
  [PasswordEncrypted] BLOB,
  [FTPEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [FTPSEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [HTTPEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [HTTPSEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [SFTPEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [SCPEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [SSHTerminalEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [SSHTerminalShell] TEXT,
  [SSHForwardingEnabled] BOOLEAN NOT NULL DEFAULT 0,
  [JSSEnabled] BOOLEAN NOT NULL DEFAULT 0,
  [SharingEnabled] BOOLEAN NOT NULL DEFAULT 0,
  [SSHPublicKeyDSA] TEXT,
  [SSHPublicKeyRSA] TEXT,
  [SSHAuthTypes] INTEGER,
  [QuotaStorage] INTEGER,
  [QuotaSpeedUpload] INTEGER,
  [QuotaSpeedDownload] INTEGER,
  [Permissions] TEXT,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [LastChangeID] GUID,
  PRIMARY KEY ([UserID])
);

CREATE TABLE [NodeType] (
  [NodeTypeID] GUID NOT NULL,
  [PlugInID] GUID,
  [Name] TEXT,
  [Description] TEXT,
  [CanHaveChildren] BOOLEAN NOT NULL DEFAULT 1,
  [Visible] BOOLEAN NOT NULL DEFAULT 1,
  [LastChangeID] GUID,
  PRIMARY KEY ([NodeTypeID])
);

CREATE TABLE [AuthenticationType] (
  [AuthenticationTypeID] TEXT NOT NULL,
  [Name] TEXT,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [IsDefault] BOOLEAN,
  [LastChangeID] GUID,
  PRIMARY KEY ([AuthenticationTypeID])
);

CREATE TABLE [AuthorizationType] (
  [AuthorizationTypeID] TEXT NOT NULL,
  [Name] TEXT NOT NULL,
  [CreatedTime] DATETIME NOT NULL,
  [ModifiedTime] DATETIME NOT NULL,
  [IsDefault] BOOLEAN,
  [LastChangeID] GUID,
  PRIMARY KEY ([AuthorizationTypeID])
);

CREATE TABLE [ChangeSet] (
  [ChangeSetID] GUID NOT NULL,
  [CreatedTime] DATETIME,
  [ServerID] GUID,
  [Description] TEXT,
  PRIMARY KEY ([ChangeSetID])
);

-- The keys (values joined by "|") of the rows that a change-set deleted.
CREATE TABLE [ChangeSetDeletion] (
  [ChangeSetID] GUID NOT NULL,
  [TableName] TEXT NOT NULL,
  [RowKey] TEXT NOT NULL,
  PRIMARY KEY ([ChangeSetID], [TableName], [RowKey])
);

CREATE TABLE [Server] (
  [ServerID] GUID NOT NULL,
  [Name] TEXT,
  [MachineName] TEXT,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [ActivationKey] TEXT,
  [LogLevel] TEXT,
  [IPAddresses] TEXT,
  [LatestMachineID] TEXT,
  [ConnectionInfo] TEXT,
  [SyncEnabled] BOOLEAN NOT NULL DEFAULT 0,
  [SyncPeriod] INTEGER NOT NULL DEFAULT 60000,
  [IsPrimary] BOOLEAN NOT NULL DEFAULT 1,
  [SyncChangeSetID] GUID,
  [LastChangeID] GUID,
  PRIMARY KEY ([ServerID])
);

CREATE TABLE [ServerSite] (
  [ServerID] GUID NOT NULL,
  [SiteID] GUID NOT NULL,
  [CreatedTime] DATETIME NOT NULL,
  [ModifiedTime] DATETIME NOT NULL,
  [FTPInterfaces] TEXT,
  [SFTPInterfaces] TEXT,
  [HTTPInterfaces] TEXT,
  [Enabled] BOOLEAN NOT NULL DEFAULT 1,
  [LastChangeID] GUID,
  PRIMARY KEY ([ServerID], [SiteID])
);

CREATE TABLE [SiteUser] (
  [SiteID] GUID NOT NULL,
  [UserID] GUID NOT NULL,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [NodeID] GUID,
  [Enabled] BOOLEAN NOT NULL DEFAULT 1,
  [LastChangeID] GUID,
  PRIMARY KEY ([SiteID], [UserID])
);

CREATE TABLE [ListingFormat] (
  [ListingFormatID] TEXT NOT NULL,
  [Name] TEXT,
  [IsDefault] BOOLEAN NOT NULL DEFAULT 0,
  [LastChangeID] GUID,
  PRIMARY KEY ([ListingFormatID])
);

CREATE TABLE [Node] (
  [NodeID] GUID NOT NULL,
  [ParentNodeID] GUID,
  [Name] TEXT,
  [NodeTypeID] GUID,
  [OwnerID] GUID,
  [GroupID] GUID,
  [Permissions] TEXT,
  [Configuration] TEXT,
  [Hidden] BOOLEAN NOT NULL DEFAULT 0,
  [System] BOOLEAN NOT NULL DEFAULT 0,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [LastChangeID] GUID,
  PRIMARY KEY ([NodeID])
);

CREATE TABLE [Version] (
  [Major] INTEGER NOT NULL,
  [Middle] INTEGER NOT NULL,
  [Minor] INTEGER NOT NULL,
  [Edition] INTEGER NOT NULL DEFAULT 0,
  [LastChangeID] GUID,
  PRIMARY KEY ([Major], [Middle], [Minor])
);

CREATE TABLE [GroupPlugInPermission] (
  [GroupID] GUID NOT NULL,
  [PlugInID] GUID NOT NULL,
  [LastChangeID] GUID,
  PRIMARY KEY ([GroupID], [PlugInID])
);

CREATE TABLE [UserPlugInPermission] (
  [UserID] GUID NOT NULL,
  [PlugInID] GUID NOT NULL,
  [LastChangeID] GUID,
  PRIMARY KEY ([UserID], [PlugInID])
);

CREATE TABLE [Site] (
  [SiteID] GUID NOT NULL,
  [Name] TEXT NOT NULL,
  [Enabled] BOOLEAN NOT NULL,
  [PortFTP] INTEGER NOT NULL,
  [PortFTPSImplicit] INTEGER NOT NULL,
  [WelcomeMessage] TEXT,
  [MaxConnections] INTEGER,
  [MaxLoginAttempts] INTEGER,
  [TimeoutStalled] INTEGER,
  [TimeoutIdle] INTEGER,
  [TimeoutLogin] INTEGER,
  [TimeoutPassiveWait] INTEGER,
  [FTPSVerifyClient] BOOLEAN NOT NULL,
  [AnonymousMaxConnections] INTEGER,
  [DefaultCulture] TEXT,
  [FTPEnabled] BOOLEAN NOT NULL,
  [FTPSEnabled] BOOLEAN NOT NULL,
  [SFTPEnabled] BOOLEAN NOT NULL,
  [PortSFTP] INTEGER NOT NULL,
  [SSLCertificate] BLOB,
  [SSLCertificatePassword] TEXT,
  [AnonymousUserID] GUID,
  [FTPSImplicitEnabled] BOOLEAN NOT NULL,
  [AnonymousEnabled] BOOLEAN,
  [CreatedTime] DATETIME NOT NULL,
  [ModifiedTime] DATETIME NOT NULL,
  [DefaultHomeDirID] GUID,
  [PASVPortMin] INTEGER,
  [PASVPortMax] INTEGER,
  [PASVIP] TEXT,
  [System] BOOLEAN NOT NULL,
  [ListingFormatID] TEXT NOT NULL,
  [Encoding] TEXT,
  [SSHKeyPairRSA] BLOB,
  [SSHKeyPairDSA] BLOB,
  [SSHCipher] INTEGER,
  [SSHCompression] INTEGER,
  [SSHMAC] INTEGER,
  [SSHKeyAlgorithm] INTEGER,
  [SSLCipherSuites] INTEGER,
  [SSHAuthTypes] INTEGER,
  [SSHKeyExchange] INTEGER,
  [IPFilterID] GUID,
  [SCPEnabled] BOOLEAN NOT NULL,
  [DefaultWindowsUserID] GUID,
  [DefaultWindowsUserEnabled] BOOLEAN NOT NULL,
  [DefaultWindowsUserGroups] TEXT,
  [HomeDirIsRoot] BOOLEAN NOT NULL,
  [AutoBanTriggerCount] INTEGER NOT NULL,
  [AutoBanTriggerPeriod] INTEGER NOT NULL,
  [AutoBanDuration] INTEGER NOT NULL,
  [MaxConnectionsPerUser] INTEGER,
  [PortHTTP] INTEGER,
  [PortHTTPS] INTEGER,
  [HTTPEnabled] BOOLEAN NOT NULL DEFAULT 0,
  [HTTPSEnabled] BOOLEAN NOT NULL DEFAULT 0,
  [HideProductVersion] BOOLEAN NOT NULL DEFAULT 0,
  [AllowRemoteAdmin] BOOLEAN NOT NULL DEFAULT 0,
  [ActiveModeDisabled] BOOLEAN NOT NULL DEFAULT 0,
  [RedirectPassiveIPSecureOnly] BOOLEAN NOT NULL DEFAULT 0,
  [ArchiveNavEnabled] BOOLEAN NOT NULL DEFAULT 0,
  [ArchiveNavSuffix] TEXT,
  [SSHTerminalEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [SSHForwardingEnabled] BOOLEAN NOT NULL DEFAULT 1,
  [LastChangeID] GUID,
  PRIMARY KEY ([SiteID])
);

CREATE TABLE [Global] (
  [GlobalID] INTEGER NOT NULL,
  [StorePasswords] BOOLEAN NOT NULL,
  [ApplyPasswordPolicy] BOOLEAN NOT NULL,
  [AllowChangePassword] BOOLEAN NOT NULL,
  [LastChangeID] GUID,
  PRIMARY KEY ([GlobalID])
);

CREATE TABLE [IPFilter] (
  [IPFilterID] GUID NOT NULL,
  [Name] TEXT NOT NULL,
  [IsDenyBeforeAllow] BOOLEAN NOT NULL,
  [CreatedTime] DATETIME NOT NULL,
  [ModifiedTime] DATETIME,
  [LastChangeID] GUID,
  PRIMARY KEY ([IPFilterID])
);

CREATE TABLE [IPFilterRule] (
  [IPFilterRuleID] GUID NOT NULL,
  [IPFilterID] GUID NOT NULL,
  [Mask] TEXT NOT NULL,
  [IsDeny] BOOLEAN NOT NULL,
  [CreatedTime] DATETIME NOT NULL,
  [ModifiedTime] DATETIME,
  [LastChangeID] GUID,
  PRIMARY KEY ([IPFilterRuleID])
);


-- HTTP: the site's HTTP settings, the web apps (each implemented by a plug-in, optionally
-- serving the files of a folder node), the paths each site serves them on (the lowest
-- Precedence is tried first), the site's MIME types and the headers added to each response.
ALTER TABLE [PlugIn] ADD COLUMN [ConfigurationPath] TEXT;
ALTER TABLE [Site] ADD COLUMN [TimeoutHTTP] INTEGER;
ALTER TABLE [Site] ADD COLUMN [AnonymousHTTPEnabled] BOOLEAN NOT NULL DEFAULT 0;
ALTER TABLE [Site] ADD COLUMN [HTTPBasicAuth] BOOLEAN NOT NULL DEFAULT 1;
ALTER TABLE [Site] ADD COLUMN [JSSEnabled] BOOLEAN NOT NULL DEFAULT 0;
ALTER TABLE [Site] ADD COLUMN [HTMLListingTemplate] TEXT;
ALTER TABLE [Site] ADD COLUMN [HTMLErrorTemplate] TEXT;
ALTER TABLE [Site] ADD COLUMN [ResolveHostName] BOOLEAN NOT NULL DEFAULT 0;

CREATE TABLE [WebApp] (
  [WebAppID] GUID NOT NULL,
  [Name] TEXT NOT NULL,
  [PlugInID] GUID NOT NULL,
  [NodeID] GUID,
  [LastChangeID] GUID,
  PRIMARY KEY ([WebAppID])
);

CREATE TABLE [SiteWebApp] (
  [SiteID] GUID NOT NULL,
  [WebAppID] GUID NOT NULL,
  [Path] TEXT NOT NULL,
  [Enabled] BOOLEAN NOT NULL,
  [Precedence] INTEGER NOT NULL,
  [LastChangeID] GUID,
  PRIMARY KEY ([SiteID], [WebAppID])
);

CREATE TABLE [MimeType] (
  [SiteID] GUID NOT NULL,
  [Extension] TEXT NOT NULL,
  [MimeType] TEXT NOT NULL,
  [LastChangeID] GUID,
  PRIMARY KEY ([SiteID], [Extension])
);

CREATE TABLE [HttpHeader] (
  [SiteID] GUID NOT NULL,
  [FieldName] TEXT NOT NULL,
  [FieldValue] TEXT NOT NULL,
  [LastChangeID] GUID,
  PRIMARY KEY ([SiteID], [FieldName])
);

CREATE TABLE [Authenticator] (
  [SiteID] GUID NOT NULL,
  [PlugInID] GUID NOT NULL,
  [UserID] GUID NOT NULL,
  [Configuration] TEXT,
  [Enabled] BOOLEAN NOT NULL,
  [Precedence] INTEGER NOT NULL,
  PRIMARY KEY ([SiteID], [PlugInID])
);
