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
  VALUES ('a3b2c1d0-0000-4000-8000-000000000001', 'Server', '2026-01-01 00:00:00', '2026-01-01 00:00:00', 'INFO');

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
-- A folder's permissions (owner, group, others in octal) apply to what it holds and to the
-- folders below it that have none of their own.
INSERT INTO [PlugInType] ([PlugInTypeID], [Name]) VALUES ('FileSystem', 'File system');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000501', 'FileSystem', 'Virtual folder', 'FtpServer.FileSystemHooks.RootDirectoryAdapter', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000502', 'FileSystem', 'Windows folder', 'EnterpriseDT.Net.FtpServer.FileSystem.Windows.FolderAdapter', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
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
INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000201', 'a3b2c1d0-0000-4000-8000-000000000501', 'Virtual folder');
INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000502', 'Windows folder');
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000101', NULL, 'Home', 'a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000301', '755', 'ftproot', 0, 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');

-- The built-in groups (SystemGuids.UsersGroup and AdminsGroup).
INSERT INTO [Group] ([GroupID], [Name], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000301', 'Users', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Group] ([GroupID], [Name], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'Admins', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');

INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000301', 'a3b2c1d0-0000-4000-8000-000000000503');
INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'a3b2c1d0-0000-4000-8000-000000000503');
INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'a3b2c1d0-0000-4000-8000-000000000504');
INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000302', 'a3b2c1d0-0000-4000-8000-000000000403');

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
INSERT INTO [LanguageMessage] ([MessageID], [LanguageID], [Text]) VALUES ('TLSRequired', 'en', 'TLS required on the data connection');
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

-- HTTP: the web apps (plug-ins) and the paths the Default Site serves them on; the login and
-- file-manager pages are the files of hidden folders mapped to config/webapps.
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
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000181', NULL, 'Login', 'a3b2c1d0-0000-4000-8000-000000000202', '755', 'config/webapps/login', 1, 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [Permissions], [Configuration], [Hidden], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000182', NULL, 'FileManager', 'a3b2c1d0-0000-4000-8000-000000000202', '755', 'config/webapps/files', 1, 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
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
