-- What the setup wizard adds to the starting configuration (it runs schema.sql, config.sql and
-- then this script on a new database, see build/Setup/ConfigScripts.props), before it sets the
-- values of its screens (the password of config.sql's administrator, the System user, among
-- them): the default Windows user of the file-transfer site, whose protocols it sets, the admin
-- site's FTP on the admin port it sets, and the users' home folders in the folder it makes
-- beside the database (@{UserRootPath}).

-- The default Windows user: the settings of Windows users who log in to the file-transfer site
-- without an account of their own (Site.DefaultWindowsUserID).
INSERT INTO [User] ([UserID], [UserName], [FullName], [AuthenticationTypeID], [AuthorizationTypeID], [LanguageID], [Enabled], [System], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000502', 'DefaultWindowsUser', 'Windows users', 'WINDOWS', 'WINDOWS', 'en', 1, 0, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [SiteUser] ([SiteID], [UserID], [Enabled], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000010', 'a3b2c1d0-0000-4000-8000-000000000502', 0, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [SiteUser] ([SiteID], [UserID], [Enabled], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000502', 1, '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [Membership] ([UserID], [GroupID], [CreatedTime], [ModifiedTime])
  VALUES ('a3b2c1d0-0000-4000-8000-000000000502', 'a3b2c1d0-0000-4000-8000-000000000301', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
UPDATE [Site] SET [DefaultWindowsUserID]='a3b2c1d0-0000-4000-8000-000000000502' WHERE [SiteID]='a3b2c1d0-0000-4000-8000-000000000011';

-- Each installation gets SSH host keys and SSL certificates of its own: the wizard generates them
-- where none is set (config.sql's are the same for every configuration made from it).
UPDATE [Site] SET [SSHKeyPairRSA]=NULL, [SSHKeyPairDSA]=NULL, [SSLCertificate]=NULL;

-- The admin site serves FTP on the admin port (the PortFTP of the System site).
UPDATE [Site] SET [FTPEnabled]=1 WHERE [System]=1;

-- The users' home folders.
UPDATE [Node] SET [Configuration]='@{UserRootPath}' WHERE [NodeID]='a3b2c1d0-0000-4000-8000-000000000101';
