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
-- 2048-bit RSA key (PKCS#12, password in SSLCertificatePassword), implicit FTPS and HTTPS on
-- their own ports. Import or generate your own before the site is reached from other machines.
UPDATE [Site] SET [SSLCertificatePassword] = 'ftps', [FTPSImplicitEnabled] = 1, [HTTPSEnabled] = 1, [SSLCertificate] = X'3080020103308006092A864886F70D010701A0800482092B3080308006092A864886F70D010701A080048205513082054D30820549060B2A864886F70D010C0A0102A08204FA308204F63028060A2A864886F70D010C0103301A04145DFA80A208DEEF30A6C260183463A52510DBCCDE02020400048204C8CBB96F5B91BE4592F57052248E3F976070B26E18B43A2FB399929EC06A784B9DC56ABB90F3BFB14A072F89222797EA645A105D1EC81D496BA9B9DE3BEB9BC73973173D5BB4AC681713ACCA78FDBC2436EEBB6E83E214AC531BAEEC236E25619E9267FDFC1E9D4DAB81A1D17181EEF78F2E8292BCBA1AEFE1EB924EB255C690206FBBC98DEF75550ADB8A313603C442AE699E9EFB3EA929E184EA4DF806FDBDB22BE42FBF0BDF030C3541C45C64749B5967B3AC8A52BF894852EE49340CF308E3A3A40A83F4F7084BCB85130980F0A8CD030F8FAC5964B2E28DAC9C199F48DEEFAB93CD1B4B3818B55FD940067B000A4069A305EFEA3E7FCDB66CC82BC1C28F3FBAC1A1675B9A744AC0E134FA8425FB6892862442CA0AF60CF275421B0EF140F530362A0A6CD2D02A55F757E5F9D5FB4FC5C6C5871668A86F15B1F6128C0FBD60358428E6A55E873F5972EE762370590BFCCA0D53F0F79E4D41209384E1ADA5600670070C5839B04212B53E0695868A742F9406127ADCB3BA1138BBB1C635FEF5E03E20736938CE06ED104778F19E95024FEFA9A4A9A93634D08B6A0077AE32592606D3E8B8C14CFF3A1E5D8F8E95CE40A13E39A4F5979F449A3FE449007E4522390101FE6883603975B56F6F314DCA765DB5D394F6EADD1E36D6D3F71322D13AA83A769E2FDB9BE847B3667BECBE33D64DF23C236FEF477B81D50E0F9F324D241E72A8455DDBF63FBC861D431250B3AC5B68B28581AA5DB78EC71355AD0178496E0BE10A4DC7C986328CA5B5092DF28F250ACF28DB1DFE800B0C945FF902C8EE876B5A30FB0971EE118CB8BB67BDBB9643D03C30DB41B1B526860A42A2C7FAA2537DED796285502E53F6890400EFF3E79BD70C551A6441BBD16B4BD7CA94A4C1BD6BD216ABCC9CD4A1EFB3499485208AF84F9E1AA8E9A9F0FBEF69C46AB342C1979DFAA5F75BE93EFDF0C132A442C5EDC483AC19758913609237384F0D75900040E33B7006B5122CF879E8559DCF501EBBAECD4EBFFE6AC6267EDA7C887332E0181235074B8345552FB5657A9A3189DCB433787681CB30A157DF197832FFCC4F506E5AC4375DE72E9DEE4FCB9EA29F9B3DA0B8BFD0023E9D12EB770AC2429A13AB6918A12290A5F0EE005AF70537D95967D81638FFA3A2E1A76C40C0E8A49DF33086085D4F654290BCF4C09B14AB21264F6E43B59683B15F3D697C4766B07CB1ADAB56CDCDD4ECF7FEE1ADC1F8DB1E2745F70A761221361317471689F8F7D3A406133B60E7467FA05BF733A29E68DAE2D864E9A89A50043DC745AC46C4CD1F00A911220F75E1B799359133C84B1A1E282B78C619E2A322F001724A927B077F4C154E29F7B94D80098D62D75466E2D6F76B74056293C7C1D450E3330F750C046F4369E32DCC994ACC77B813BC789BF321F29CD76C747CCF8188FBF1D039727D34982CA699A8233B9D23061125BE2D03E03DDF30DC32A2208B4121E5A11E305D2444BA6F1CAAACE0EB8070A079085E5D9FD567E5C96857B324EEAD56BF22FCE231FE204D7B9A1F22E98921182F20D12F1936BF9B424FCE2A76873812177367BD9691960790AA715AC88C566D0A21D5987766772C9F2AE165BEDBEA077CC5EE448089312FA8C4304736838E10EF1FD22B1EFF27E1A3A29C7870D4738EB48E72CCD7D131A38F7836F78D12747B11EAED1C6EA4513CEAED79EE33EAA9A4F0C9AC6A79248699A518AB6F53313C301506092A864886F70D01091431081E06006B00650079302306092A864886F70D01091531160414C742F4B5219A680D2ABA1FBBC81262D68AAF58B400000000308006092A864886F70D010706A0803080020100308006092A864886F70D0107013028060A2A864886F70D010C0106301A0414283CC10942F83726B8C7C0EED74A06FC6D97F71E0202040080820368D8D5301177E13D1384000056D5435228BEF568991570385568EC40BC91874D0FE9F223265C238C63AF403221CB72A1549463661E7D9B62EE573AFC20FB0D2462B1A444637A53677DF8132C13EB66EE263F4735673A327443C41EB40256791D36DF7BEE32FB8DA3E58FE70D938B4B70B787A0D92DB86D4F24A32E7949BB1321A6E929DCDE7D890C63AF960720FB74AEA396A53D0F2712ABFFA36E90DCF3DA65052C5793CCC99B79BC401E5ADA850558608A337681B031E142145EFD9505A6FF7F4E7DB77C45E6AD234C777EF2730E1FF586872165E10996F6479617B9717CBD55C7A5EA4C680C856B21FA0E928F6200C6EBB2843220A50067724A788DBCBBDCF76DBE648ADFCBC8A13E8619806B4E9519D129E53BFC8C7F231DF177BFCCED2D858B56E771E4DEBE20D910F35F56556A1722A87988FFD874DA43275DB6AD131AE09D6C2D9644A8D402B83EF966D52F45C5EBBB2BBC6452D35D3571206B837868CC1F12CCD3861A98B3DD38DDF8B32FDBA8C5F8401466CD6C283D16199E482BCECA16000C2858082796B22D1932CD150F3DF9189FB9018521887A38A7E1299B8D1781D1C78F049E9935CB193E2D6E71C19D49BB4BFF618366346DB32E60F5D6E181C76436318056EFF0403E082EC7F7C94FD1215D476E4E64727CA094C2F11102B918A20773E4E31266BB39CF626407BF06EDD5CC0B6C868FF49DE805C2E0A4F62D8CB91DA9C34429FDE1FFF85837E0D4B3326D53B05B6B6D980D015563A2EF180AE6FDAB03AE024F4859032EDD7CDC96A1E62AC6BFFC4AD8590E8D36024518F2E52890FE3E649816A17B3894CEFE5E2A437232D372B74AFEF438C51BE7989312AEDE170144D7334C74A81FA8F63FF2DB21533D2E656F946675E65030D75170E09A6E9B7B6C05DDA75D55C82893C46A93B42C8D03C0CB21B3C1F796D1599AF80093D549261C3269187DE0731C0F1FE03F8F9534741F86F7C2F854B8812F10ED45A518A8CCFDBA0FFE1B12348B6AC317A86B3CFA1910CD20BEF979BE0DC44DDD4FD51067972D28F81D7A5841A6B22E78B41EF28DB72F29462B7B02976E94D323C58315947D8A400F2A62417D05E91988B5379F212F44370EABFF0E6EC6767508CB69449A6C02CEDB58A77C81A2028BEA26986C2BF35F5BD7E4111EFE859A6A82150D0DD67248C80C2F0C5111655FE1AF4BBC38E500035D03430A94323F92087B622A1851C0A365A552FC0000000000000000000000000000303D3021300906052B0E03021A05000414F3C0C02712A44A04D396BA43D762C9B6F833D00E04141371E33235A107F3D85C9BF78CCB94FEE6231AF6020204000000'
  WHERE [SiteID] = 'a3b2c1d0-0000-4000-8000-000000000011';
