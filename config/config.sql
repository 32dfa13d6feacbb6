-- A starting configuration, run after schema.sql: one server, the admin site and a site with
-- FTP, SFTP and HTTP on ports above 1024, an administrator and a test user, a folder mapped to
-- the local directory ftproot (relative to the server's working directory) with the test user's
-- home folder ftproot/test, and the reply texts that MessageID values translate to.
--   sqlite3 config.db < config/schema.sql && sqlite3 config.db < config/config.sql
-- The setup wizard also runs it, splitting it at semicolons: a semicolon inside a text is
-- written char(59).

INSERT INTO [Version] ([Major], [Middle], [Minor], [Edition]) VALUES (1, 0, 0, 0);
INSERT INTO [Global] ([GlobalID], [StorePasswords], [ApplyPasswordPolicy], [AllowChangePassword]) VALUES (1, 0, 0, 1);
INSERT INTO [Server] ([ServerID], [Name], [CreatedTime], [ModifiedTime], [LogLevel])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000001', 'Server', '2026-01-01 00:00:00', '2026-01-01 00:00:00', 'Information');

INSERT INTO [ListingFormat] ([ListingFormatID], [Name], [IsDefault]) VALUES ('UNIX', 'Unix', 1);
INSERT INTO [ListingFormat] ([ListingFormatID], [Name], [IsDefault]) VALUES ('WINDOWS', 'Windows', 0);
INSERT INTO [ListingFormat] ([ListingFormatID], [Name], [IsDefault]) VALUES ('FILENAME', 'FilenameOnly', 0);
INSERT INTO [AuthenticationType] ([AuthenticationTypeID], [Name], [IsDefault], [CreatedTime], [ModifiedTime]) VALUES ('SERVER', 'Non-Windows', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [AuthenticationType] ([AuthenticationTypeID], [Name], [IsDefault], [CreatedTime], [ModifiedTime]) VALUES ('WINDOWS', 'Windows', 0, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [AuthorizationType] ([AuthorizationTypeID], [Name], [IsDefault], [CreatedTime], [ModifiedTime]) VALUES ('SERVER', 'Non-Windows', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [AuthorizationType] ([AuthorizationTypeID], [Name], [IsDefault], [CreatedTime], [ModifiedTime]) VALUES ('WINDOWS', 'Windows', 0, '2026-01-01 00:00:00', '2026-01-01 00:00:00');

-- Sites: the admin site (SFTP, for the manager) and the file-transfer site.
-- Each site has its SSH host keys (RSA and DSA), made by the code's key generation (RsaKeyGenerator,
-- DsaKeyGenerator) and kept as PEM encrypted with SecretProvider's passphrase.
-- A key's END line starts its text anew, so that no line begins with "--", which the setup
-- wizard drops as a comment.
INSERT INTO [Site] ([SiteID], [Name], [Enabled], [System], [PortFTP], [PortFTPSImplicit], [PortSFTP], [PortHTTP], [PortHTTPS],
  [FTPEnabled], [FTPSEnabled], [FTPSImplicitEnabled], [FTPSVerifyClient], [SFTPEnabled], [SCPEnabled], [HTTPEnabled], [HTTPSEnabled],
  [WelcomeMessage], [MaxLoginAttempts], [TimeoutLogin], [TimeoutIdle], [TimeoutStalled], [TimeoutPassiveWait], [PASVPortMin], [PASVPortMax],
  [DefaultCulture], [ListingFormatID], [DefaultHomeDirID], [DefaultWindowsUserEnabled], [HomeDirIsRoot],
  [AutoBanTriggerCount], [AutoBanTriggerPeriod], [AutoBanDuration], [CreatedTime], [ModifiedTime], [SSHKeyPairRSA], [SSHKeyPairDSA])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000010', 'Admin', 1, 1, 0, 0, 14983, 0, 0,
  0, 0, 0, 0, 1, 0, 0, 0,
  'Administration', 3, 60000, 600000, 60000, 60000, 0, 0,
  'en', 'UNIX', 'a3b2c1d0-0000-4000-8000-000000000101', 0, 0,
  10, 60000, 600000, '2026-01-01 00:00:00', '2026-01-01 00:00:00',
  CAST('-----BEGIN RSA PRIVATE KEY-----
Proc-Type: 4,ENCRYPTED
DEK-Info: DES-EDE3-CBC,8657A83991ABDF05

nbJhJeA7PZRrzcFFv84hV9AdJX4a/oApUttdgyd7K0d+UV9xnacJSK4xWeGfl63w
FbJgBs+XcxmCEjJdblWGwI0DyHm9wS7n0B9b3vbYF0flNb7DylKI3id3kj2yPERQ
aTgOH4y5t2fNTf5FB7sHh4rMT2JDMw0/VhjqRdgePwjQCiONq1pR/TWMX52dUVYU
xA9TW9UJBgh039OllryldM8W9/xHMB0aR0a7GziMzTYCwESy1lEsQfxd3hLrhTEv
qtuZ9gkhjWKYtgNgYOO+yhHjvPUYCgRJW+XtuP/I8k9Q3/Nm3bZFxhfzGb5jYtdy
ZJ1sdbv7M7xE8hVfHfcsBQQY/hjACJmAtr5tMNkQ3yErWq33rn4cOq2cJvfFtCVw
P4zGbkzQBK5m2FhFXs3yIiy87+QLGzTdefybhVGfAepGFwFVPPrdDx/1hbmbXd6a
Dbfyn6jiOL+JpXS21nxgF+vSwVZVvj/SVDyP7lSut165lGpdm//mOZFIUe853XLd
Z/vb472lysqqoV0E9+tfGIwSGaZRK4tK7+Vj/URISUT3dRBAup6oqMIwB2nhHhgU
tz84C7UpgvznbC3yb3/mRmfCZ7wcJ2eyQl6ZYwhKNTh+zRA0q+CT5PUbQlHounJy
FsV4POsi6hk6NCEMfMp4T7HFWpWJVVQ8yXp4NhmlF6i/b1YPBJZKgVLyWM2coDNe
ZA1eFJgxD44AiANCUhB3zHnZt+UWEnWCEV/2OiI5JLUCvzKVLWcYjHOaIVFDbp1e
RZ+XoyadDZyZqCl3UIoczS+yadkfeD0RuG7jM62ewkJgxZqUFoxOVv/mEnBUsP5M
XQ4oJJ/9ifJ/ypfVyvxAjq0Ma6Sgqn3rVAiTtlP7K4kqZ46suCNMbC0TiDdscXoo
vLeUpjBA29qWfnhRF9E4hXsQaW3zUmstxOnbRB6U9bmrvwhqcEdGOlcdogSVnqd/
pwy+MYMgIQdg8H1nrohb0OCCA5vGB7F+3uiXGZksQrOkol+K3dob6NUpK1PpFoKE
cJUcvJKbGg4LlX8+144el7LTmj2OJfemTW+lW7pKPmUILqBelsg0wE/LbTKTgbdQ
7unEecBbKICjxwv5Ri4KSRrUUq+0MEBHXv9+kVYFJa3E35c5ny+8znCfdEsxyfbC
SDQloqsFgahVzNXcn39tpeeS/DYPyWvzLxLEcexslE3UNuagQ/6dUy7F7yp50RxT
bqjQRKYHtIv194wsM2/W/YP5olNZW89kCH6ZV6tGnkQCtIkCtiFnV+PGaiux+8wG
TaSm35q/zXGbXVCf/fBDGhVH6oDcot6vWL/VYGXEsz4feqpU/XMjj6TdEq66y2L8
zqmCc/UbJ925ZfmDNeb1kTNJvTPUYXYCx3xyHtZu0WRRVJ7cQn/b8ckjddcK/dA7
b6B+zWgpSke6r28lEyThprEJOXHJNkxh/AFADtaH1GAymRknW/yUmCr2MEy+qUec
puc10xBFXPEUo/Mw1AYtbx+lzejtcYdQ9LBo5iYt+mURm3B5CVTwzJQSHOWQyg+8
/q0fGByops2ncszvzyOIniumNQgV71aAMmRGS+maA0EgFTIALM4Irg==
' || '-----END RSA PRIVATE KEY-----' AS BLOB),
  CAST('-----BEGIN DSA PRIVATE KEY-----
Proc-Type: 4,ENCRYPTED
DEK-Info: DES-EDE3-CBC,70EF37734752FB8D

vPvAp3mzOmwdaUYl196YYgrsyrlmXqL8QTl76KqgLmEQerbPtdegBs5MxZMKMPXP
nVWY5+8NKmuUtV3iyP5kly2Sre18yYmCmMNw7sUlfdIymvF7Yo1ncLjVoNhJcee4
j9+8+oFODlDMosUg+WAy7yFCMWkh5yIJC9jaiQ+iu7O6JLJz/UhTZJVFf0E6Q5Jt
PziwXpPd4JNSzlBrP1G5xQtSfVvCIFJSRfxINfB6axO2UXApHTTuPW+KgkKd3NgP
RHT1SKHYU2M0QN9Yy1HGxOrHyhktFZH1ovd/X2p1/YrsI9lsZBl4Mw0dlztxcb4L
nQkEVTioqHJfTnCv/bKBv1xbJKRYXQ6if6wZX2Z6oG9nR9jKonrpvo587EnGoLsR
B9cJO+W+A0sJ+xR9A+cE8RTogZhn8MJuzR/75wdn6+PZHiR1hbEMNqu/27zCJLJv
cCTODPiFeRX6gyvuN+cgzEfwvu4jTiJJn0s4QD/6LloDo/0bVWHb82CDDRHrD+/g
EXuwebCvzXsgRPyjb6xS/5t3YBbZyBgpDhp3sc5sktd7cSM1MEjW1vDsL6QJ5jGQ
CR2pv7ooWfTX2u1ok+ARbQ==
' || '-----END DSA PRIVATE KEY-----' AS BLOB));
INSERT INTO [Site] ([SiteID], [Name], [Enabled], [System], [PortFTP], [PortFTPSImplicit], [PortSFTP], [PortHTTP], [PortHTTPS],
  [FTPEnabled], [FTPSEnabled], [FTPSImplicitEnabled], [FTPSVerifyClient], [SFTPEnabled], [SCPEnabled], [HTTPEnabled], [HTTPSEnabled],
  [WelcomeMessage], [MaxLoginAttempts], [TimeoutLogin], [TimeoutIdle], [TimeoutStalled], [TimeoutPassiveWait], [PASVPortMin], [PASVPortMax],
  [DefaultCulture], [ListingFormatID], [DefaultHomeDirID], [DefaultWindowsUserEnabled], [HomeDirIsRoot],
  [AutoBanTriggerCount], [AutoBanTriggerPeriod], [AutoBanDuration], [CreatedTime], [ModifiedTime], [SSHKeyPairRSA], [SSHKeyPairDSA])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'Default Site', 1, 0, 2121, 9990, 2222, 8080, 8443,
  1, 1, 0, 0, 1, 1, 1, 0,
  'Welcome', 3, 60000, 600000, 60000, 60000, 50000, 50100,
  'en', 'UNIX', 'a3b2c1d0-0000-4000-8000-000000000101', 0, 0,
  10, 60000, 600000, '2026-01-01 00:00:00', '2026-01-01 00:00:00',
  CAST('-----BEGIN RSA PRIVATE KEY-----
Proc-Type: 4,ENCRYPTED
DEK-Info: DES-EDE3-CBC,AFC9D3FAE4B801E8

1gF9izucVdrRhcLydOI0N0d5M6hJmSzBq33qDQwddRDmir/BG1b/B9KJHf3hgXKw
6ibYXjmMdrpp5yqyIEFwXqKWqfleZsGGSIlwbxSsxmEgcgFgGqq21R+WLWuKp3CD
3ldx0Iq2VRw1y8nWXS0/teF/t6pz6Slrb/Ldi6VWg/WfbOskOJb97bdhO2ouTmhC
UTjhyjV4OvOtmWyN7X+5MlAEdrm4mFKIiWexQdeE9WJ0vpx8h3r+S7Bp24BmLEX2
4jNeYJkyFZOdjR5olPqDwEEYOOT1l43Xz8tt8E3cDmR0SExyZ0JgpuTBJDzduFjp
Ntwtt32F0RVkNy+KnIkKeb7gpZkrkzdIQRqYdHkSyW6Gapn3EaykqkobUuwhb7g8
lhVmqaigmr/6c5W3NIMmBrIAzyVzteWCzFBy2fcKr0snMVO2UnCnjCIZu87xYRCJ
gv6Hj5+e9e5MfDNusmcw+PJ/AG5Ldf+4HdBFxZ9H7xHHm930XpQ0tfibLF+y1Yx3
moT6w6IjrPc7hl8/b+S8EaP71mRW80XBNk39bo+WwCx+xKmVG+iGBTYkyG5G/ZTu
gVlkMmGmcYQU/wzSn++iJAH3+xrTpnuURMfbWohbULq18tzJpWUpVSWENb+wzQjx
xX7JsL2I2cMpoPkPoDdFVTnOFh4Fs5++5mdBZtJXv16Rle2H8el8VUTidUTvKN/7
q3dzyOQZLYuTE0y9ZNTtvkFJ31Z7UuFTA2q/LcXMmFXoRe0qx1+x1bz1OMZIowCH
XkA43ATtrVlBwxA/7x9a2klkygU7aIqlktM8WWyqXHKgfcWroh8QaDxSBaa6RzGz
BsAis2h4TB2PCHKUD+8OcsfDm1OVIW4Udkq8PB9VT0F1QZOUFl8lRXY6sLXeQp8P
wRwoOdAqPnYY0CjQYW10jfPe5jb6C63Dgf/BTsqlKPWlgn+RN+mPZkjbhO2v4kXa
l/3emzohj9hZJKSptk6LUfD+n9mWW4BqVE2HQjW/+lx+GSMmNbuKBhLMO7zz/pK9
3l/DzA3g0IpzJtvDuK3/DMKVtQV4/D0rZDzsMrQkPCZG734UKtVNinL2A9IlkIXJ
sYm1s0iCY6NojSw+04tMKiwgkJAEQH62aCZnxpwjOqR0761iFm23LbKJMZopKBD/
UF8X/NKRxiy7Tcm19O2m57+/a4fHGl0f3+P9sf9DNDDmqP2GHuzImVZ21RZv07Oo
567ZOMmosIknDceQOWGaTn5jXokhUy79+h6mBjjPZ1nkwaitpU4POzqfLK44WaUM
3UhkzcgWFhZJc3YGAL+HkBcENbyI6muxzogGFh+Ouzb7J+78WJbkJDCvBa1skHlZ
XtE3NhYwnaltBq1PdISoSdCfaVmn5tZRUW4qFdsZJWjhugcsHOSTQA/U7J1D8YQh
Hp5rVW1mCQC/15ABUPSo8cu/66L98X/CuGB8bvvieKmekPZk9zcTuVZNHJO3nWbM
D8zPdryQLg9iy+7Dpz9oHx2f7UJEDZh8xvNlIDu7wqeKoKv/sA7F0B5AHQKnOpDI
nS56cPttmDGI0xrrnXBeMH0EQgG5B3+mRvK2LVZUdRfO9PSkgpmqvipwW4/vGago
' || '-----END RSA PRIVATE KEY-----' AS BLOB),
  CAST('-----BEGIN DSA PRIVATE KEY-----
Proc-Type: 4,ENCRYPTED
DEK-Info: DES-EDE3-CBC,7C9349366CC57930

Y/nz8pJUNhJvqZBeYEdiqwivVCMJcu7O1s+vvH8SP1wKFBLnwTCrFUGEuU7Q+nMM
Ej9v/57P74qDCV4MB7WKaHV0GOZ0Iu5/6V78BQF/y4aNUbqnTDNJn6RB8UpuwO5g
JytLnhGsLnjTh+8MEIcxObUJap9B5jSyI6ja4WRFswdFdcdTsPt2uiY0MVeA9Fxy
OoLyimhmxx+Qe6+44cq6vidHu5gAmXxobM1oLZ5HJMfWRomWORs/kwYL/279rKWu
lV6C7DYxZxUMxmjhl8RMGQSBcNSavL/wBoZleffDE4sJcAVcvt8eYHnUMYn4wHUf
pGVQb++Cr3/nNR6a73548g3Mgbb2iNDBXN9zfHrNJJLsoKNK2qVry+eCzxXXBHih
kWpfihDgPGo1rwXkvpWPsCmS+PA8WIGftz15zp48UJpQGCV1DaI/+iBptX+ZPOzi
z8EXDIaEjRc+mmVozIpF6mtUWydHBAWrsWZ3Zjbs2frpp1zi5l7Hdadb8Z6GZlZt
4KZMzm7iAtsYJ4CocxjiPHB24b1tsRA89yU4dd0DVEusLKP+6y+5EqoSKgJb1ScR
6H5m7PhP/Cd7wP6q2YBOxQ==
' || '-----END DSA PRIVATE KEY-----' AS BLOB));
INSERT INTO [ServerSite] ([ServerID], [SiteID], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000001', 'a3b2c1d0-0000-4000-8000-000000000010', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [ServerSite] ([ServerID], [SiteID], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000001', 'a3b2c1d0-0000-4000-8000-000000000011', '2026-01-01 00:00:00', '2026-01-01 00:00:00');

-- The virtual file-system: below its root (which has no row: the rows without a parent are its
-- folders, and only the administrator and the Admins group may use it) the Home folder mapped
-- to the local directory ftproot, which holds the users' home folders. Each node type is served
-- by the file-system adapter (plug-in) its row names; the root is served by the virtual folder's.
-- The manager edits a node type's folders with the plug-in's EditorClassName, and lists the
-- folders that are not System (Home is the administrator's to edit; Admin is not).
-- A folder's permissions (owner, group, others in octal) apply to what it holds and to the
-- folders below it that have none of their own.
INSERT INTO [PlugInType] ([PlugInTypeID], [Name]) VALUES ('FileSystem', 'File system');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [EditorClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000501', 'FileSystem', 'Virtual folder', 'FtpServer.FileSystemHooks.RootDirectoryAdapter', 'EnterpriseDT.Net.FtpServer.FileSystem.VirtualFolderAdapterEditor', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [EditorClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000502', 'FileSystem', 'Windows folder', 'EnterpriseDT.Net.FtpServer.FileSystem.Windows.FolderAdapter', 'EnterpriseDT.Net.FtpServer.FileSystem.Windows.FolderAdapterEditor', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
-- The custom (SITE) commands: plug-ins of type 1, open to the users of the groups that hold a
-- permission for them (CPWD and XCRC for Users and Admins, the admin commands such as useradd
-- and folderadd for Admins).
INSERT INTO [PlugInType] ([PlugInTypeID], [Name]) VALUES ('1', 'Custom commands');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000503', '1', 'UserCommands', 'EnterpriseDT.Net.FtpServer.Core.UserCustomCommands', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000504', '1', 'AdminCommands', 'EnterpriseDT.Net.FtpServer.Admin.AdminCustomCommands', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
-- The admin API (SystemGuids.AdminAPI): the remote administration that the manager calls over
-- the admin site, for the Admins group.
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000403', '1', 'Admin API', 'EnterpriseDT.Net.FtpServer.Admin.RemoteAccess', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
-- The triggers: plug-ins of type 2, told of logins, transfers, folder changes and the starts and
-- stops of the server and its sites. Each one's Configuration is the XML of a TriggerDataSet: the
-- e-mail trigger's SMTP server and notifications, the audit trigger's settings (auditing is off
-- until its AuditConfig row enables it).
INSERT INTO [PlugInType] ([PlugInTypeID], [Name]) VALUES ('2', 'Triggers');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000505', '2', 'EmailTrigger', 'EnterpriseDT.Net.FtpServer.Trigger.EmailTrigger', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000506', '2', 'AuditTrigger', 'EnterpriseDT.Net.FtpServer.Trigger.AuditTrigger', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000201', 'a3b2c1d0-0000-4000-8000-000000000501', 'Virtual folder');
INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000502', 'Windows folder');
-- The authenticators: a site's Authenticator rows name them and the user their users log in as
-- (asked in order of Precedence for names the configuration does not hold). The database
-- authenticator's Configuration is "connection string-&&-query with %UserName%-&&-1 if the
-- passwords are hashed, else 0-&&-provider" (the query gives password, home folder, groups,
-- salt); the gateway authenticator's is a GatewayDataSet's XML (the FTP servers to log in to),
-- the automatic Windows user's the groups its users must belong to.
INSERT INTO [PlugInType] ([PlugInTypeID], [Name]) VALUES ('Authenticator', 'Authenticators');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000521', 'Authenticator', 'DatabaseAuthenticator', 'EnterpriseDT.Net.FtpServer.Extensions.DBAuth.DatabaseAuthenticator', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000522', 'Authenticator', 'GatewayAuthenticator', 'EnterpriseDT.Net.FtpServer.Extensions.Gateway.GatewayAuthenticator', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000523', 'Authenticator', 'AWUAuthenticator', 'EnterpriseDT.Net.FtpServer.Extensions.AWU.AWUAuthenticator', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
-- The gateway folder: the files of another FTP server (its node's Configuration is a
-- GatewayDataSet's Node row: the connection the user logged in with through the gateway
-- authenticator, or one of its own).
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000524', 'FileSystem', 'Gateway folder', 'EnterpriseDT.Net.FtpServer.Extensions.Gateway.GatewayFileSystemAdapter', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000224', 'a3b2c1d0-0000-4000-8000-000000000524', 'Gateway folder');
-- The admin folder (/Admin, for the administrator and the Admins group): the log files (log, with
-- log/Realtime.log streaming the server's log lines as they are written, and log/Audit), the
-- user list (user), the configuration (config) and the script plug-ins' files (extensions).
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [EditorClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000525', 'FileSystem', 'Admin folder', 'EnterpriseDT.Net.FtpServer.Admin.AdminAdapter', 'EnterpriseDT.Net.FtpServer.Admin.AdminAdapterEditor', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000225', 'a3b2c1d0-0000-4000-8000-000000000525', 'Admin folder');
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000101', NULL, 'Home', 'a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000301', '755', 'ftproot', 0, 0, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000125', NULL, 'Admin', 'a3b2c1d0-0000-4000-8000-000000000225', 'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000302', '770', NULL, 0, 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');

-- The built-in groups (SystemGuids.UsersGroup and AdminsGroup).
INSERT INTO [Group] ([GroupID], [Name], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000301', 'Users', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Group] ([GroupID], [Name], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'Admins', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');

INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000301', 'a3b2c1d0-0000-4000-8000-000000000503');
INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'a3b2c1d0-0000-4000-8000-000000000503');
INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'a3b2c1d0-0000-4000-8000-000000000504');
INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'a3b2c1d0-0000-4000-8000-000000000403');
-- File sharing's JSON-RPC calls (the ShareAPI plug-in, a custom-command plug-in) for the Users
-- group; sharing itself needs the System edition, which the configuration does not have.
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000507', '1', 'ShareAPI', 'EnterpriseDT.Net.FtpServer.Extensions.Share.ShareAPI', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000301', 'a3b2c1d0-0000-4000-8000-000000000507');

-- The users: admin (password admin, in Admins, home /Home on both sites) and test
-- (password test, in Users, home /Home/test, the local directory ftproot/test). A password
-- hash is the upper-case hex MD5 of the user's ID followed by the password.
INSERT INTO [User] ([UserID], [UserName], [FullName], [AuthenticationTypeID], [AuthorizationTypeID], [Enabled], [System], [PasswordHash], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000601', 'admin', 'Administrator', 'SERVER', 'SERVER', 1, 1, '7258F40FF25C90E759A06CC70C51A5AC', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [User] ([UserID], [UserName], [FullName], [AuthenticationTypeID], [AuthorizationTypeID], [Enabled], [System], [PasswordHash], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000602', 'test', 'Test user', 'SERVER', 'SERVER', 1, 0, 'AA9C7F7C40EE8B173ABDF55902849097', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Membership] ([UserID], [GroupID], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000302', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Membership] ([UserID], [GroupID], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000602', 'a3b2c1d0-0000-4000-8000-000000000301', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000102', 'a3b2c1d0-0000-4000-8000-000000000101', 'test', 'a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000602', 'a3b2c1d0-0000-4000-8000-000000000301', '700', 'ftproot/test', 0, 0, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [SiteUser] ([SiteID], [UserID], [NodeID], [Enabled], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000010', 'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000101', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [SiteUser] ([SiteID], [UserID], [NodeID], [Enabled], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000101', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [SiteUser] ([SiteID], [UserID], [NodeID], [Enabled], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000602', 'a3b2c1d0-0000-4000-8000-000000000102', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');

INSERT INTO [Language] ([LanguageID], [Name]) VALUES ('en', 'English');
INSERT INTO [Message] ([MessageID]) VALUES ('ChangedDir');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ChangedDir', 'en', 'Directory changed to {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('PrintDir');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('PrintDir', 'en', '"{0}" is current directory');
INSERT INTO [Message] ([MessageID]) VALUES ('OutOfSequence');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OutOfSequence', 'en', 'Command {0} out of sequence');
INSERT INTO [Message] ([MessageID]) VALUES ('NoSuchFile');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('NoSuchFile', 'en', '{0}: No such file or directory');
INSERT INTO [Message] ([MessageID]) VALUES ('CantOpenData');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CantOpenData', 'en', 'Can''t open data connection');
INSERT INTO [Message] ([MessageID]) VALUES ('NoCommand');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('NoCommand', 'en', 'No command given');
INSERT INTO [Message] ([MessageID]) VALUES ('NotImplemented');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('NotImplemented', 'en', 'Command {0} not implemented');
INSERT INTO [Message] ([MessageID]) VALUES ('NotEnabled');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('NotEnabled', 'en', 'Command {0} not enabled');
INSERT INTO [Message] ([MessageID]) VALUES ('DirNotExist');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('DirNotExist', 'en', 'Directory does not exist');
INSERT INTO [Message] ([MessageID]) VALUES ('CreatedDir');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CreatedDir', 'en', '"{0}" directory created');
INSERT INTO [Message] ([MessageID]) VALUES ('FailListDir');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FailListDir', 'en', 'Failed to list directory');
INSERT INTO [Message] ([MessageID]) VALUES ('FailDeleteDirectory');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FailDeleteDirectory', 'en', 'Failed to delete directory {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('FailOpenFile');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FailOpenFile', 'en', 'Failed to open file');
INSERT INTO [Message] ([MessageID]) VALUES ('FailDeleteFile');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FailDeleteFile', 'en', 'Failed to delete file {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('FileNotExist');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FileNotExist', 'en', 'File does not exist');
INSERT INTO [Message] ([MessageID]) VALUES ('IllegalPort');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('IllegalPort', 'en', 'Illegal PORT command');
INSERT INTO [Message] ([MessageID]) VALUES ('LoginIncorrect');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('LoginIncorrect', 'en', 'Login incorrect');
INSERT INTO [Message] ([MessageID]) VALUES ('HomeDirNotSet');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('HomeDirNotSet', 'en', 'Home directory not set');
INSERT INTO [Message] ([MessageID]) VALUES ('LoggedIn');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('LoggedIn', 'en', 'User {0} logged in');
INSERT INTO [Message] ([MessageID]) VALUES ('NoopOK');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('NoopOK', 'en', 'NOOP command successful');
INSERT INTO [Message] ([MessageID]) VALUES ('OpeningDataForFile');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OpeningDataForFile', 'en', 'Opening {0} mode data connection for {1}');
INSERT INTO [Message] ([MessageID]) VALUES ('OpeningDataForList');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OpeningDataForList', 'en', 'Opening {0} mode data connection for file list');
INSERT INTO [Message] ([MessageID]) VALUES ('PasswordRequired');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('PasswordRequired', 'en', 'Password required for {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('AnonPasswordRequired');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('AnonPasswordRequired', 'en', 'Anonymous login ok, send your e-mail address as password');
INSERT INTO [Message] ([MessageID]) VALUES ('PleaseLogin');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('PleaseLogin', 'en', 'Please login with USER and PASS');
INSERT INTO [Message] ([MessageID]) VALUES ('CommandOK');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CommandOK', 'en', '{0} command successful');
INSERT INTO [Message] ([MessageID]) VALUES ('TransferAborted');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TransferAborted', 'en', 'Connection closed' || char(59) || ' transfer aborted');
INSERT INTO [Message] ([MessageID]) VALUES ('TransferComplete');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TransferComplete', 'en', 'Transfer complete');
INSERT INTO [Message] ([MessageID]) VALUES ('TypeNotUnderstood');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TypeNotUnderstood', 'en', 'Type {0} not understood');
INSERT INTO [Message] ([MessageID]) VALUES ('TypeSet');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TypeSet', 'en', 'Type set to {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('MissingArgument');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('MissingArgument', 'en', 'Missing argument');
INSERT INTO [Message] ([MessageID]) VALUES ('InvalidFileOrFolderName');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('InvalidFileOrFolderName', 'en', 'Invalid file or folder name');
INSERT INTO [Message] ([MessageID]) VALUES ('InvalidDirectoryName');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('InvalidDirectoryName', 'en', 'Invalid directory name');
INSERT INTO [Message] ([MessageID]) VALUES ('InvalidLangName');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('InvalidLangName', 'en', 'Invalid language name');
INSERT INTO [Message] ([MessageID]) VALUES ('InvalidDateTime');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('InvalidDateTime', 'en', 'Invalid date/time {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('NotImplementedForParameter');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('NotImplementedForParameter', 'en', 'Command not implemented for parameter {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('LangOK');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('LangOK', 'en', 'Language set to {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('Welcome');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('Welcome', 'en', '{0}' || char(13) || char(10) || '{1} {2} server ready');
INSERT INTO [Message] ([MessageID]) VALUES ('Goodbye');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('Goodbye', 'en', 'Goodbye');
INSERT INTO [Message] ([MessageID]) VALUES ('EnteringPassiveMode');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('EnteringPassiveMode', 'en', 'Entering Passive Mode {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('ServiceNotAvailable');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ServiceNotAvailable', 'en', 'Service not available, closing control connection');
INSERT INTO [Message] ([MessageID]) VALUES ('RestartMarkerInvalid');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('RestartMarkerInvalid', 'en', 'Invalid restart marker');
INSERT INTO [Message] ([MessageID]) VALUES ('RestartMarker');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('RestartMarker', 'en', 'Restarting at {0}. Send STORE or RETRIEVE to initiate transfer');
INSERT INTO [Message] ([MessageID]) VALUES ('FileSize');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FileSize', 'en', '{0}');
INSERT INTO [Message] ([MessageID]) VALUES ('Features');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('Features', 'en', 'Features:{0}End');
INSERT INTO [Message] ([MessageID]) VALUES ('FileTimestamp');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FileTimestamp', 'en', '{0}');
INSERT INTO [Message] ([MessageID]) VALUES ('SetFileTimestamp');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('SetFileTimestamp', 'en', 'Modify={0}' || char(59) || ' {1}');
INSERT INTO [Message] ([MessageID]) VALUES ('System');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('System', 'en', '{0}');
INSERT INTO [Message] ([MessageID]) VALUES ('OperationNotPermitted');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OperationNotPermitted', 'en', '{0}: Operation not permitted');
INSERT INTO [Message] ([MessageID]) VALUES ('CannotRestartStream');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CannotRestartStream', 'en', 'Cannot restart at {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('ReadyForDestinationName');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ReadyForDestinationName', 'en', 'File exists, ready for destination name');
INSERT INTO [Message] ([MessageID]) VALUES ('RenameSuccessful');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('RenameSuccessful', 'en', 'Rename successful');
INSERT INTO [Message] ([MessageID]) VALUES ('UnknownAuthType');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('UnknownAuthType', 'en', 'Unknown authentication type');
INSERT INTO [Message] ([MessageID]) VALUES ('AuthSuccessful');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('AuthSuccessful', 'en', 'AUTH {0} successful');
INSERT INTO [Message] ([MessageID]) VALUES ('AuthRequired');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('AuthRequired', 'en', 'Security required: use AUTH TLS before logging in');
INSERT INTO [Message] ([MessageID]) VALUES ('CommandSuccessful');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CommandSuccessful', 'en', '{0} command successful');
INSERT INTO [Message] ([MessageID]) VALUES ('PbszRequired');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('PbszRequired', 'en', 'PBSZ required before PROT');
INSERT INTO [Message] ([MessageID]) VALUES ('RequestedProtLevelNotSupported');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('RequestedProtLevelNotSupported', 'en', 'Requested protection level not supported');
INSERT INTO [Message] ([MessageID]) VALUES ('CommandProtectionLevelDenied');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CommandProtectionLevelDenied', 'en', 'Command protection level denied');
INSERT INTO [Message] ([MessageID]) VALUES ('AbortSuccessful');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('AbortSuccessful', 'en', 'ABOR command successful');
INSERT INTO [Message] ([MessageID]) VALUES ('SyntaxErrorInParameters');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('SyntaxErrorInParameters', 'en', 'Syntax error in parameters or arguments');
INSERT INTO [Message] ([MessageID]) VALUES ('AlreadyLoggedIn');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('AlreadyLoggedIn', 'en', 'Already logged in');
INSERT INTO [Message] ([MessageID]) VALUES ('TLSRequired');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TLSRequired', 'en', 'Secure the connection with AUTH TLS before logging in');
INSERT INTO [Message] ([MessageID]) VALUES ('SiteReturnValue');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('SiteReturnValue', 'en', '{0}');
INSERT INTO [Message] ([MessageID]) VALUES ('SiteCommandError');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('SiteCommandError', 'en', 'SITE command failed: {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('DirectoryEmpty');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('DirectoryEmpty', 'en', 'Directory is empty');
INSERT INTO [Message] ([MessageID]) VALUES ('CertificateUnavailable');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CertificateUnavailable', 'en', 'No certificate available for TLS');
INSERT INTO [Message] ([MessageID]) VALUES ('RestrictedMode');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('RestrictedMode', 'en', 'Server in Restricted Mode - local connections only');
INSERT INTO [Message] ([MessageID]) VALUES ('IsADirectory');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('IsADirectory', 'en', '{0}: Is a directory');
INSERT INTO [Message] ([MessageID]) VALUES ('IsAFile');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('IsAFile', 'en', '{0}: Is a file');
INSERT INTO [Message] ([MessageID]) VALUES ('TooManyConnections');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TooManyConnections', 'en', 'Too many connections, try again later');
INSERT INTO [Message] ([MessageID]) VALUES ('NoAnonAllowed');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('NoAnonAllowed', 'en', 'Anonymous logins not allowed');
INSERT INTO [Message] ([MessageID]) VALUES ('TooManyAnonConnections');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TooManyAnonConnections', 'en', 'Too many anonymous connections, try again later');
INSERT INTO [Message] ([MessageID]) VALUES ('ProtocolNotSupported');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ProtocolNotSupported', 'en', 'Protocol not supported');
INSERT INTO [Message] ([MessageID]) VALUES ('CccWithoutSSLClosure');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CccWithoutSSLClosure', 'en', 'CCC command successful: {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('XCRC');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('XCRC', 'en', '{0}');
INSERT INTO [Message] ([MessageID]) VALUES ('ModeEnabled');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ModeEnabled', 'en', 'Mode {0} enabled');
INSERT INTO [Message] ([MessageID]) VALUES ('ModeNotUnderstood');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ModeNotUnderstood', 'en', 'Mode {0} not understood');
INSERT INTO [Message] ([MessageID]) VALUES ('OptsSetOK');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OptsSetOK', 'en', '{0} set to {1}');
INSERT INTO [Message] ([MessageID]) VALUES ('OptsInvalid');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OptsInvalid', 'en', 'Invalid option value {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('OptsNotAvailable');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OptsNotAvailable', 'en', 'Option {0} not available');
INSERT INTO [Message] ([MessageID]) VALUES ('OptsNotUnderstood');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OptsNotUnderstood', 'en', 'Option not understood');
INSERT INTO [Message] ([MessageID]) VALUES ('OptsUTF8On');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OptsUTF8On', 'en', 'UTF8 encoding on');
INSERT INTO [Message] ([MessageID]) VALUES ('OptsUTF8Off');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('OptsUTF8Off', 'en', 'UTF8 encoding off' || char(59) || ' using {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('AlloNotNecessary');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('AlloNotNecessary', 'en', 'ALLO command not necessary');
INSERT INTO [Message] ([MessageID]) VALUES ('IPAddressDenied');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('IPAddressDenied', 'en', 'Connections from this IP address are not allowed');
INSERT INTO [Message] ([MessageID]) VALUES ('ServerError');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ServerError', 'en', 'Server error');
INSERT INTO [Message] ([MessageID]) VALUES ('CannotCreateDirectory');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('CannotCreateDirectory', 'en', 'Cannot create directory {0}');
INSERT INTO [Message] ([MessageID]) VALUES ('DirectoryExists');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('DirectoryExists', 'en', '{0}: Directory exists');
INSERT INTO [Message] ([MessageID]) VALUES ('FileExists');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FileExists', 'en', '{0}: File exists');
INSERT INTO [Message] ([MessageID]) VALUES ('QuotaReached');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('QuotaReached', 'en', 'Storage quota of {0} bytes reached');
INSERT INTO [Message] ([MessageID]) VALUES ('WelcomeNoProductVersion');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('WelcomeNoProductVersion', 'en', '{0}' || char(13) || char(10) || 'Server ready');
INSERT INTO [Message] ([MessageID]) VALUES ('ArchiveOperationNotPermitted');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('ArchiveOperationNotPermitted', 'en', '{0}: Operation not permitted in an archive');
INSERT INTO [Message] ([MessageID]) VALUES ('DeveloperMode');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('DeveloperMode', 'en', 'Server in Developer Mode - local connections only');
INSERT INTO [Message] ([MessageID]) VALUES ('FilenameNotAllowed');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('FilenameNotAllowed', 'en', 'File name not allowed');
INSERT INTO [Message] ([MessageID]) VALUES ('Status');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('Status', 'en', '{0}status:{1}End of status');
INSERT INTO [Message] ([MessageID]) VALUES ('GuestPasswordRequired');
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('GuestPasswordRequired', 'en', 'Guest login ok, send your password');

-- IP filter plug-ins (plug-ins whose class is a filter plug-in, such as a script IP filter) are
-- asked about each client address of every site before the site's own rules.
INSERT INTO [PlugInType] ([PlugInTypeID], [Name]) VALUES ('IPFilter', 'IP filters');

-- HTTP: the web apps (plug-ins) and the paths the Default Site serves them on; the login and
-- file-manager pages are the files of hidden folders mapped to config/webapps, owned by admin
-- and readable by all, so that the login page can be read before a login.
INSERT INTO [PlugInType] ([PlugInTypeID], [Name]) VALUES ('WebApp', 'Web app');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000411', 'WebApp', 'Login', 'EnterpriseDT.Net.FtpServer.Http.WebApps.LoginWebApp', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000412', 'WebApp', 'File Server', 'EnterpriseDT.Net.FtpServer.Http.WebApps.FileServerWebApp', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000413', 'WebApp', 'File Manager', 'EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ElFinderWebApp', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000414', 'WebApp', 'Custom Commands', 'EnterpriseDT.Net.FtpServer.Http.WebApps.CustomCommandWebApp', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000415', 'WebApp', 'Share', 'EnterpriseDT.Net.FtpServer.Extensions.Share.ShareWebApp', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000181', NULL, 'Login', 'a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000301', '755', 'config/webapps/login', 1, 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000182', NULL, 'FileManager', 'a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000301', '755', 'config/webapps/files', 1, 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [WebApp] ([WebAppID], [Name], [PlugInID], [NodeID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000402', 'Login', 'a3b2c1d0-0000-4000-8000-000000000411', 'a3b2c1d0-0000-4000-8000-000000000181');
INSERT INTO [WebApp] ([WebAppID], [Name], [PlugInID], [NodeID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000401', 'File Manager', 'a3b2c1d0-0000-4000-8000-000000000413', 'a3b2c1d0-0000-4000-8000-000000000182');
INSERT INTO [WebApp] ([WebAppID], [Name], [PlugInID], [NodeID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000406', 'File Server', 'a3b2c1d0-0000-4000-8000-000000000412', NULL);
INSERT INTO [WebApp] ([WebAppID], [Name], [PlugInID], [NodeID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000407', 'Custom Commands', 'a3b2c1d0-0000-4000-8000-000000000414', NULL);
INSERT INTO [WebApp] ([WebAppID], [Name], [PlugInID], [NodeID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000408', 'Share', 'a3b2c1d0-0000-4000-8000-000000000415', NULL);
INSERT INTO [SiteWebApp] ([SiteID], [WebAppID], [Path], [Enabled], [Precedence]) VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000402', '/Login', 1, 1);
INSERT INTO [SiteWebApp] ([SiteID], [WebAppID], [Path], [Enabled], [Precedence]) VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000401', '/Files', 1, 2);
INSERT INTO [SiteWebApp] ([SiteID], [WebAppID], [Path], [Enabled], [Precedence]) VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000407', '/Command', 1, 3);
INSERT INTO [SiteWebApp] ([SiteID], [WebAppID], [Path], [Enabled], [Precedence]) VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000408', '/Share', 1, 4);
INSERT INTO [SiteWebApp] ([SiteID], [WebAppID], [Path], [Enabled], [Precedence]) VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000406', '/', 1, 10);
UPDATE [Site] SET [TimeoutHTTP] = 1800000 WHERE [SiteID] = 'a3b2c1d0-0000-4000-8000-000000000011';

-- SSH: the test user may forward TCP connections (ssh -L). Forwarding needs the Standard edition
-- or higher; the configuration is at the edition the setup wizard selects first, Professional.
UPDATE [Version] SET [Edition] = 2;
UPDATE [User] SET [SSHForwardingEnabled] = 1 WHERE [UserName] = 'test';

-- FTPS and HTTPS: the file-transfer site's certificate, a self-signed one for localhost with a
-- 2048-bit RSA key (PKCS#12 written with the passphrase of SecretProvider, as the setup wizard
-- writes it), implicit FTPS and HTTPS on their own ports. Import or generate your own before the
-- site is reached from other machines.
UPDATE [Site] SET [FTPSImplicitEnabled] = 1, [HTTPSEnabled] = 1, [SSLCertificate] = X'3080020103308006092A864886F70D010701A0800482092B3080308006092A864886F70D010701A080048205513082054D30820549060B2A864886F70D010C0A0102A08204FA308204F63028060A2A864886F70D010C0103301A0414A9E5D9C93CB879C273ABF51FCFEC8CE97192F16A02020400048204C8F88383ED2B7ADC1DC0E84434BE2DD1951B2175FA37C4B816F2F8AECCF86677CF71F4AAB88E063B4DE08B6DA5F2CB383F0B42C96DC1C98B928AFCCE67BF928351EC3735B47803F83115E4DAC470E152DCC1494200F76609D932E9482285608403B554A53F809D05A33A14BBE569A490001460BAD4790342F231762D54C7F98ECECC022832210D450EC53F5AD2C6DC7295F10D5DB33878CF1FE93EDC484A0C8C24090E24240B9C2302B0E479514609197314547C9EA063AF4FF0D7F7BB2465A94562493AD41504F69BBA8314DA3AA6197BF25E4C41C732B440F8A02EC0C1804266DFFDBD6BE0AA5C55CD2E45F6A58530888C77728E42697F279AFDEA5C5D497169F1228295C3663B66F266B5E2D758E800A277C5C3EEB715DACA6F21AA6A7FC8AE541152E84A190CA4B2AAC1114EBAD591817E1547D5C8EAD60A698C59DCF6089C79BA8675F2D4DE88A88D30C406A3E66FC03E0D748003DE412143C43CF8E8F61AECE618A86934439D45B90552E2B3C1F22D93F248F7B096D51B2323A85DF28C210BCC096085193A2202ABAE0CD6941B4B34284D86FFDF1AADD59535430E179CCEC9AE2F91F3027CCC02A4C44A651C26BDE1AE8FC0D07DB6E9F91B7AA47B7EFABACDC696E1384D60942F88EEE77AE906DDF5DBF161D39187047DC8286E5326164ABD81A2CF92771C69FF7D922101AC438FAC06AA75F0F7414809C7AEC3EB6BC04DB78A2F07B6007BBBE9B9830A554823A80DBD159FB089E6240A887CE3C7E1A3FCF6A149D1703DA94DA04FF4B7CA0EB3D80E66C0FD885672ED35FB14C8040DBA4724EFDF0E96481E937894D1DC2F7CB61E7E25CDFD8C32050F1D2FC5D2AC80BDA90940383BF09C4DD401DE02FEAA02E00E5043E5221A1DA41E58D2E13E77BE386F7527EE0065803FFA1C22BB24C24903E3FFD498B56BCA7F0D7556619D13684C98420132D0D1BA08F1F2F801B876287F9368262052ED4EB76AC7810F06DBFD2B866339CCA358D760A6AA53BF9E99B9CD56CE9FF6C9613873348A16E1745D8E27ECA744B40D527813FEED81012F02EB5DC561A38CA14D286F2E39F9A8A0F270E7011167B80982773709D68DF271D2D4A5571A368A9206CE28E1A38E77DED39C263DBE6D8C56D76C462922C23B4D7CA177E74009ECCBA52379DDD2793163BD0681AAB32AF5FAA2A03D6D3468DD14B3BAE27854C850EB6FF3AF183686C750A988B2C7F8291955756B580EC115D14D5134383F47B689ECF000FD96E2BF906C035CA1A4EBA98DFC586AAB842B9A671833674AABBBFFB9D72246CBAD46485B85AF608CC59683E21800A765A8718357492546FF1AB978C8E178857526BEFBE80EBECAB569D56CD9F8C1D6FD97BA55C3B76218AAB435EC550EC00873F0189C53DAAD979B608485BA675393D963F72EFAA8A01DB5CBDF9C1F3B30C8B30A52A55D5977F4863F73F168AA61AE2DE742D319AF52F208D6B8124D0A79145E49C881D1B397655AF9EDAD509FCB6837181CEFE15BC4CDBC44E07ECBE6E60CE1F91DAB2FB3DE780B0875E50013928D831E46B61C69604795F66FB46D79B525D8DF8FE686EE469CC2EABC07204E075D98020B49803576A83B94DECD231144796659E58E3C33FBDABF69783350341EE08145B3C1D2AAA4B9DBB2D5280CF39490C428AC109338AD45930C92E6FC294DBB32E4BB4E4210FBD6CDAC0E5C10C81241774E19873F68832836158D9CF6881575F24C313C301506092A864886F70D01091431081E06006B00650079302306092A864886F70D0109153116041400A51D03660C7FE4839F07A3A8CA7F79E8F064B600000000308006092A864886F70D010706A0803080020100308006092A864886F70D0107013028060A2A864886F70D010C0106301A0414733A0EC52B81CECB7802EF6B0B3CCD27DD5DAD280202040080820368831990EF75700A5C644E4D806EB4100A76864B264B39C59534CE22176F482673C6051C26489EA0FA9F99F364EFA731397C8E0608E2935E5531AFDFB8A7A3E5D9EE1AB8F7810CA32DD1C6AF1765AAE8BF1DF8D6D6F945FBD095D3B51927592AC88BA922D59A05B1C8AA83B3DF07A7DA4151B7546327AA8F22EDC6424B08966FE7CF51DBFA158489FB03D240BCE9FBD04622B7DA56D3B142B8CB440E43AFFDF1686DAD461E3C8934384BA96BD159269F77FEEDAD3CE792BB386EBB4BEA5AAC06E0F5833C2D39986E2B6B513626326811E164FA9352E1653EE56C4060931C4E828AA3C2D864EB15E65CC698F50BE56D29402F372E3C543C3C69F7AF494C73A6F227A90446C4C65847E7F7CF7152416F648067E25141D26BFC794BA65E60FB600CCAEDBC67A8883D620B724ADF1A51D442BAA7718ABC42FF3AB7C4DD73283DC225229D9993C6DB3958AED4AC763DE50616AC478A602F473219D3E2ED634D6935B1C3C0E7C32A94F3DAA4D7F0559518EAA7D879C677F6813F2287E528F69366E59C3D9ED22FE50649728AA8F914339351DA63CEEAC20D239BA6BA7A6402D95C268C71C99563EBE1747881A2ED5A3EE8F0B40FEC89635A23EB65572C3AC8D725826723A7FB162CFEAB01F2BA8A69EB8DE10FA9F5E8BE8BAB58DD1D17E92EE684F6651B6017B5C00F5059F7B7F43948A62255794BF98065145B596202182AE2EAFAAA71885C0B0F4113264A9C193E672202E953DE23FFABEF7388AA629DAE77C67B323CBFFD1D6579230B1E52EECE102DBFF516973BEE4103E4914ABD4C2EE911DE2996061E93A9E3D86F23C28349244E303ED8E7B61CFAC2839F3F83C04BFE8C3066DC6D9C27C32F9D776C151D988F9B695A30B4DB12119396E9993DF8A20D431E6157BCE3B55D5B224FD2FB19AF82C113C300D2C6A2C087C953F838A360C88D522E523C616B797BE3DE8FB92B0FEF017B012988D82EE2B603AC07A24DAE125BBB7244C08CA51FFA1BEB7E15A3A698C4792C4849151C8B0DBB50D8AB13C0630FB6E08ED80F9E5E4EDA00D03B8F91F3EBFA9228D487C6BC07E0B5DB8EFC609C4EC4EEE66E41935A2247D0F80A65D64FA794B24249599FB9C50405291521E2C9C62A269F4749E9BFF8F174564E0472E79B0C1B67DEED7119489A109ED42146EF5749A2FCAC0A8E976545F84223B0DE2BB4AB0B4E6711226E43713569E499ABBD3297FB93D8CAB000EBE63BDB0000000000000000000000000000303D3021300906052B0E03021A05000414208F853CF424CB17D633488E19B2DB34216601B2041490D7F5B789E5C742A84DE7D0C085F78697E98B90020204000000'
  WHERE [SiteID] = 'a3b2c1d0-0000-4000-8000-000000000011';
