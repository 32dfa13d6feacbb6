-- The configuration schema: one table per table of the typed ConfigDataSet
-- (EnterpriseDT.Net.FtpServer.Config), with its columns. Make a config.db with:
--   sqlite3 config.db < config/schema.sql

CREATE TABLE [Group] (
  [GroupID] GUID PRIMARY KEY,
  [Name] TEXT,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [System] BOOLEAN
);

CREATE TABLE [Membership] (
  [GroupID] GUID,
  [UserID] GUID
);

CREATE TABLE [Language] (
  [LanguageID] TEXT PRIMARY KEY
);

CREATE TABLE [LanguageMessage] (
  [LanguageID] TEXT,
  [MessageID] TEXT
);

CREATE TABLE [Message] (
  [MessageID] TEXT PRIMARY KEY
);

CREATE TABLE [PlugIn] (
  [PlugInTypeID] TEXT,
  [PlugInID] GUID PRIMARY KEY
);

CREATE TABLE [User] (
  [UserID] GUID PRIMARY KEY,
  [AuthorizationTypeID] TEXT,
  [AuthenticationTypeID] TEXT,
  [LanguageID] TEXT
);

CREATE TABLE [PlugInType] (
  [PlugInTypeID] TEXT PRIMARY KEY
);

CREATE TABLE [NodeType] (
  [PlugInID] GUID,
  [NodeTypeID] TEXT PRIMARY KEY
);

CREATE TABLE [AuthenticationType] (
  [AuthenticationTypeID] TEXT PRIMARY KEY
);

CREATE TABLE [AuthorizationType] (
  [AuthorizationTypeID] TEXT PRIMARY KEY,
  [Name] TEXT,
  [CreatedTime] DATETIME,
  [IsDefault] BOOLEAN,
  [ModifiedTime] DATETIME
);

CREATE TABLE [Server] (
  [ServerID] GUID PRIMARY KEY,
  [Name] TEXT,
  [MachineName] TEXT,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [ActivationKey] TEXT,
  [LogLevel] TEXT
);

CREATE TABLE [ServerSite] (
  [ServerID] GUID,
  [SiteID] GUID,
  [CreatedTime] DATETIME,
  [FTPInterfaces] TEXT,
  [SFTPInterfaces] TEXT,
  [ModifiedTime] DATETIME
);

CREATE TABLE [SiteUser] (
  [SiteID] GUID,
  [UserID] GUID,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [NodeID] GUID
);

CREATE TABLE [Site] (
  [SiteID] GUID PRIMARY KEY,
  [Name] TEXT,
  [Enabled] BOOLEAN,
  [PortFTP] INTEGER,
  [PortFTPSImplicit] INTEGER,
  [WelcomeMessage] TEXT,
  [MaxConnections] INTEGER,
  [MaxLoginAttempts] INTEGER,
  [TimeoutStalled] INTEGER,
  [TimeoutIdle] INTEGER,
  [TimeoutLogin] INTEGER,
  [TimeoutPassiveWait] INTEGER,
  [FTPSVerifyClient] BOOLEAN,
  [AnonymousMaxConnections] INTEGER,
  [DefaultCulture] TEXT,
  [FTPEnabled] BOOLEAN,
  [FTPSEnabled] BOOLEAN,
  [SFTPEnabled] BOOLEAN,
  [PortSFTP] INTEGER,
  [SSLCertificate] BLOB,
  [SSLCertificatePassword] TEXT,
  [AnonymousUserID] GUID,
  [FTPSImplicitEnabled] BOOLEAN,
  [AnonymousEnabled] BOOLEAN,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME,
  [DefaultHomeDirID] GUID,
  [PASVPortMin] INTEGER,
  [PASVPortMax] INTEGER,
  [PASVIP] TEXT,
  [System] BOOLEAN,
  [ListingFormatID] TEXT,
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
  [SCPEnabled] BOOLEAN,
  [DefaultWindowsUserID] GUID,
  [DefaultWindowsUserEnabled] BOOLEAN,
  [DefaultWindowsUserGroups] TEXT,
  [HomeDirIsRoot] BOOLEAN,
  [AutoBanTriggerCount] INTEGER,
  [AutoBanTriggerPeriod] INTEGER,
  [AutoBanDuration] INTEGER
);

CREATE TABLE [ListingFormat] (
  [ListingFormatID] TEXT PRIMARY KEY
);

CREATE TABLE [Node] (
  [NodeID] GUID PRIMARY KEY,
  [OwnerID] GUID,
  [NodeTypeID] TEXT,
  [GroupID] GUID
);

CREATE TABLE [Global] (
  [GlobalID] INTEGER PRIMARY KEY,
  [StorePasswords] BOOLEAN,
  [ApplyPasswordPolicy] BOOLEAN,
  [AllowChangePassword] BOOLEAN
);

CREATE TABLE [IPFilter] (
  [IPFilterID] GUID PRIMARY KEY,
  [Name] TEXT,
  [IsDenyBeforeAllow] BOOLEAN,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME
);

CREATE TABLE [IPFilterRule] (
  [IPFilterRuleID] GUID PRIMARY KEY,
  [IPFilterID] GUID,
  [Mask] TEXT,
  [IsDeny] BOOLEAN,
  [CreatedTime] DATETIME,
  [ModifiedTime] DATETIME
);

CREATE TABLE [GroupPlugInPermission] (
  [GroupID] GUID,
  [PlugInID] GUID
);

CREATE TABLE [UserPlugInPermission] (
  [PlugInID] GUID,
  [UserID] GUID
);
