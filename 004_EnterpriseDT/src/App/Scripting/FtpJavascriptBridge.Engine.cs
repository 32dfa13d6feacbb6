using System;
using System.Collections.Generic;
using System.IO;

using Jint;
using Jint.Native;

using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Net.FtpServer.Config;

using App.ScriptBinding;
using App.Queries;
using App.Converters;

namespace App.Scripting {
    internal partial class FtpJavascriptBridge {
        object HandlePostRequest(ScriptEngineHost engine, WebAppRequest request, VirtualFiles.VirtualFile file) {
            string methodName;
            if ((request["method"] != null)) {
                methodName = request["method"];
            }
            else {
                methodName = "processRequest";
            }

            JsObject parameters = engine.CreateObjectBuilder().GetScriptObject();
            FillArguments(engine, parameters, request.AllArguments.Values);

            List<object> arguments = new List<object>();
            foreach (var key in ((JsDictionaryObject)parameters).GetKeys()) {
                if ((key.ToLower() != "method")) {
                    arguments.Add(((JsDictionaryObject)parameters)[key]);
                }
            }

            try {
                this.host.UserSession.Site.ThrottleAPICall((request.Uri.AbsolutePath + ("." + methodName)), this.GetIndexOf(methodName));
                log.Debug("Calling {0}.{1} via HTTP-POST", new object[] {
                            file.Name,
                            methodName});
                return engine.CallFunction(methodName, arguments.ToArray());
            }
            catch (JintRuntimeException ex) {
                log.Error(ex.ToString(), ex);
                if ((engine.CurrentSourceCode != null)) {
                    log.Error(engine.CurrentSourceCode.ToString());
                }

                return ex;
            }
            catch (JintCompileException exx) {
                foreach (JintCompileError error in exx.Errors) {
                    log.Error(((((file.GetFullPath().TrimEnd(new char[] {
                                            '/'}) + " (")
                                        + (error.LineNumber + (", " + error.CharNumber)))
                                    + ("): " + error.Message))));
                }

                return exx;
            }
            catch (JintException exxx) {
                log.Error(exxx.Message, exxx);
                if ((engine.CurrentSourceCode != null)) {
                    log.Error(("Source-code: " + engine.CurrentSourceCode));
                }

                return exxx;
            }
            catch (Exception exxxx) {
                log.Error(exxxx);
                return exxxx;
            }
        }

        int GetErrorCode(JintRuntimeException ex) {
            if ((ex.Value is JsObject)) {
                JsInstance i = ((JsDictionaryObject)((JsObject)ex.Value))["code"];
                if ((i is JsNumber)) {
                    return i.ToInteger();
                }
            }

            return 0;
        }

        JsInstance GetErrorData(JintRuntimeException ex) {
            if ((ex.Value is JsObject)) {
                return ((JsDictionaryObject)((JsObject)ex.Value))["data"];
            }

            return null;
        }

        void FillArguments(ScriptEngineHost engine, JsObject root, ICollection<WebAppArgument> arguments) {
            JsInstance element;
            foreach (WebAppArgument argument in arguments) {
                if ((argument.Value != null)) {
                    element = engine.ToJsValue<string>(argument.Value);
                }
                else {
                    List<WebAppArgument> namedSubItems = argument.GetNamedSubItems();
                    List<WebAppArgument> unnamedSubItems = argument.GetUnnamedSubItems();
                    if ((namedSubItems.Count > 0)) {
                        JsObject obj = engine.CreateObjectBuilder().GetScriptObject();
                        FillArguments(engine, obj, namedSubItems);
                        element = obj;
                    }
                    else if ((unnamedSubItems.Count > 0)) {
                        JsArray array = engine.CreateJsArray();
                        FillArguments(engine, array, unnamedSubItems);
                        element = array;
                    }
                    else {
                        element = JsNull.Instance;
                    }
                }

                ((JsDictionaryObject)root)[argument.Name] = element;
            }
        }

        string ReadScriptFile(VirtualFiles.VirtualFile file) {
            using (StreamReader reader = new StreamReader(file.GetReadStream(this.host.UserSession)))
                return reader.ReadToEnd();
        }

        ScriptEngineHost RunScript(WebAppRequest request, WebAppResponse response, string scriptPath) {
            WorkDirContext _ = new WorkDirContext();
            ScriptEngineHost engine = new ScriptEngineHost();
            PopulateRequest(request, engine, scriptPath);
            _.workDir = PathUtil.GetFolderPath(scriptPath);
            GetWorkDirDelegate getWorkDir = new GetWorkDirDelegate(_.GetWorkDir);
            RegisterResponseApi(response, engine, getWorkDir, this.host);
            ConfigureEngine(engine, getWorkDir, this.callLimits, this.host, null);
            return engine;
        }

        internal static void ConfigureEngine(ScriptEngineHost engine, GetWorkDirDelegate getWorkDir, Dictionary<string, int> openDatabases, ClientSessions.IClientSession context, ConsoleWriteDelegate consoleWriteDelegate) {
            DatabaseAccess.DatabaseConnectionManager databases = new DatabaseAccess.DatabaseConnectionManager(context, getWorkDir, engine);
            engine.TrackDisposable(databases);
            engine.SetDebugMode(true);
            SmtpMailer mail = new SmtpMailer(context.GetTransport(), getWorkDir, context.UserSession, engine);
            RegisterSystemApi(engine, databases, context, getWorkDir);
            RegisterConsoleApi(engine, consoleWriteDelegate);
            RegisterMailApi(engine, mail);
            RegisterTemplaterApi(engine, context, getWorkDir);
            RegisterJsonApi(engine);
            RegisterHttpApi(engine);
            RegisterPlugIns(engine, context);
            RegisterIncludeApi(engine, openDatabases, context, getWorkDir);
            RegisterModuleApi(engine, databases, context, getWorkDir);
        }

        static void RegisterSystemApi(ScriptEngineHost engine, DatabaseAccess.DatabaseConnectionManager databases, ClientSessions.IClientSession context, GetWorkDirDelegate getWorkDir) {
            SiteAdminApi _ = new SiteAdminApi();
            _.engine = engine;
            _.databases = databases;
            _.context = context;
            _.getWorkDir = getWorkDir;
            _.site = _.context.UserSession.Site;
            _.server = _.site.Server;
            _.engine.DefineGlobalObject("system").AddFunction("login", new Jint.Delegates.Action<JsString, JsString, JsBoolean, JsBoolean>(_.Login)).AddFunction("logout", new Jint.Delegates.Action(_.Logout)).AddFunction("getFile", new Jint.Delegates.Func<string, JsObject>(_.OpenFileSystem)).AddProperty<string>("currentFolder", new Jint.Delegates.Func<string>(_.GetSessionId), new Jint.Delegates.Action<string>(_.SetWorkingDirectory)).AddFunction("executeCustomCommand", new Jint.Delegates.Func<string, JsArray, JsObject>(_.ExecuteCommand)).AddFunction("sudo", new Jint.Delegates.Action<JsFunction>(_.RunAsAdmin)).AddObject("user", engine.CreateObjectBuilder().AddReadOnlyProperty<string>("userName", new Jint.Delegates.Func<string>(_.GetUserName)).AddReadOnlyProperty<bool>("isAnonymous", new Jint.Delegates.Func<bool>(_.IsAnonymous)).AddReadOnlyProperty<string>("homeFolder", new Jint.Delegates.Func<string>(_.GetSessionToken)).AddFunction("changePassword", new Jint.Delegates.Action<JsString>(_.ChangePassword)).AddValue("tags", engine.CreateObjectBuilder().AddFunction("set", new Jint.Delegates.Action<JsString, JsInstance>(_.SetTag)).AddFunction("get", new Jint.Delegates.Func<JsString, JsInstance>(_.GetTag)).AddFunction("remove", new Jint.Delegates.Action<JsString>(_.RemoveTag)).AddFunction("clear", new Jint.Delegates.Action(_.ClearTags)).GetScriptObject())).AddObject("server", engine.CreateObjectBuilder().AddReadOnlyProperty<string>("name", new Jint.Delegates.Func<string>(_.GetServerName))).AddObject("site", engine.CreateObjectBuilder().AddReadOnlyProperty<string>("name", new Jint.Delegates.Func<string>(_.GetSiteName)).AddReadOnlyProperty<string>("welcomeMessage", new Jint.Delegates.Func<string>(_.GetWelcomeMessage))).AddFunction("openDatabaseSync", new Jint.Delegates.Func<JsString, JsString, JsObject>(_.OpenDatabase)).AddFunction("getConfig", new Jint.Delegates.Func<JsObject>(_.OpenRemoteAdmin)).AddProperty<bool>("debugMode", new Jint.Delegates.Func<bool>(_.IsDebugging), new Jint.Delegates.Action<bool>(_.SetDebugging));
        }

        static void EnsureAdmin(ScriptEngineHost engine, ClientSessions.IClientSession context) {
            if ((context.UserSession.User.IsMemberOfGroup(context.UserSession.UserManager.GetGroupByID(EnterpriseDT.Net.FtpServer.Core.SystemGuids.AdminsGroup)) == false)) {
                throw new JsException(engine.ToJsValue<string>("Only members of the admin group may execute the sudo function."));
            }
        }

        static JsObject CreateDatabaseObject(ScriptEngineHost engine, DatabaseAccess.DatabaseConnectionManager databases, JsString name, JsString version) {
            DatabaseApi _ = new DatabaseApi();
            _.engine = engine;
            _.database = databases.OpenConnection(((name != null) ? name.ToString() : null), ((version != null) ? version.ToString() : null));
            return _.engine.CreateObjectBuilder().AddReadOnlyProperty<JsString>("lastRowIdQuery", new Jint.Delegates.Func<JsString>(_.GetDatabaseName)).AddFunction("transaction", new Jint.Delegates.Action<JsFunction>(_.BeginTransaction)).AddFunction("readTransaction", new Jint.Delegates.Action<JsFunction>(_.BeginTransactionAsync)).GetScriptObject();
        }

        static JsObject CreateTransactionObject(ScriptEngineHost engine, DatabaseTransactions.TransactionExecutor transaction) {
            TransactionApi _ = new TransactionApi();
            _.engine = engine;
            _.transaction = transaction;
            return _.engine.CreateObjectBuilder().AddFunction("executeSql", new Jint.Delegates.Func<JsString, JsObject>(_.ExecuteQuery)).AddFunction("executeSql", new Jint.Delegates.Func<JsString, JsObject, JsObject>(_.ExecuteQueryWithParameters)).AddFunction("executeSql", new Jint.Delegates.Func<JsString, JsArray, JsObject>(_.ExecuteQueryWithArguments)).GetScriptObject();
        }

        static JsObject CreateSqlResult(ScriptEngineHost engine, QueryCursor resultSet) {
            JsArray rows = null;
            if ((resultSet.GetTable() != null)) {
                rows = engine.CreateJsArray();
                for (int i = 0; (i < resultSet.GetTable().Length); i = (i + 1)) {
                    rows.put(i, ((JsInstance)resultSet.GetTable()[i]));
                }
            }

            return engine.CreateObjectBuilder().AddValue("insertId", engine.ToJsValue<long>(resultSet.GetPosition())).AddValue("rowsAffected", engine.ToJsValue<long>(resultSet.GetQueryId())).AddValue("rows", ((object)rows == null) ? (JsInstance)JsNull.Instance : rows).GetScriptObject();
        }

        static JsObject CreateAdminApi(ScriptEngineHost engine, EnterpriseDT.Net.FtpServer.Core.Server server, EnterpriseDT.Net.FtpServer.Admin.RemoteAccess remoteAccess) {
            AdminContext _ = new AdminContext();
            _.engine = engine;
            _.server = server;
            _.remoteAccess = remoteAccess;
            _.config = _.remoteAccess.GetConfig();
            _.config.Initialize();
            JsObject result = _.engine.CreateObjectBuilder().AddObject("users", CreateUsersApi(_.engine, _.config)).AddValue("folders", CreateRootsApi(_.engine, _.config)).AddReadOnlyProperty<JsArray>("sites", new Jint.Delegates.Func<JsArray>(_.GetSites)).AddFunction("applyChanges", new Jint.Delegates.Action(_.SaveChanges)).GetScriptObject();
            return result;
        }

        static JsObject CreateRootsApi(ScriptEngineHost engine, ConfigDataSet config) {
            NodeApi _ = new NodeApi();
            _.engine = engine;
            _.config = config;
            return _.engine.CreateObjectBuilder().AddReadOnlyProperty<JsArray>("roots", new Jint.Delegates.Func<JsArray>(_.GetRootNodes)).AddFunction("add", new Jint.Delegates.Func<JsString, JsObject>(_.AddNode)).AddFunction("toArray", new Jint.Delegates.Func<JsArray>(_.GetUsers)).GetScriptObject();
        }

        static JsObject CreateNodeObject(ScriptEngineHost engine, ConfigDataSet.NodeRow nodeRow, ConfigDataSet config) {
            NodeBinding _ = new NodeBinding();
            _.engine = engine;
            _.nodeRow = nodeRow;
            _.config = config;
            return _.engine.CreateObjectBuilder().AddReadOnlyProperty<string>("id", new Jint.Delegates.Func<string>(_.GetNodeId)).AddDataRowFields<bool>(_.nodeRow, new string[] {
                    "Hidden",
                    "System"}).AddDataRowFields<string>(_.nodeRow, new string[] {
                    "Name",
                    "Configuration",
                    "Permissions"}).AddDataRowFields<DateTime>(_.nodeRow, new string[] {
                    "CreatedTime",
                    "ModifiedTime"}).AddReadOnlyProperty<string>("type", new Jint.Delegates.Func<string>(_.GetNodeTypeName)).AddProperty<JsObject>("parent", new Jint.Delegates.Func<JsObject>(_.GetParentNode), new Jint.Delegates.Action<JsObject>(_.SetParentNode)).AddReadOnlyProperty<JsArray>("children", new Jint.Delegates.Func<JsArray>(_.GetChildNodes)).AddReadOnlyProperty<JsObject>("owner", new Jint.Delegates.Func<JsObject>(_.GetOwner)).GetScriptObject();
        }

        static ScriptObjectBuilder CreateUsersApi(ScriptEngineHost engine, ConfigDataSet config) {
            UserCollectionBinding _ = new UserCollectionBinding();
            _.engine = engine;
            _.config = config;
            return _.engine.CreateObjectBuilder().AddFunction("add", new Jint.Delegates.Func<JsObject>(_.GetDefaultUser)).AddFunction("remove", new Jint.Delegates.Action<JsString>(_.DeleteUser)).AddFunction("get", new Jint.Delegates.Func<JsString, JsObject>(_.FindUser)).AddFunction("toArray", new Jint.Delegates.Func<JsArray>(_.ListUsers));
        }

        static JsObject CreateUserObject(ScriptEngineHost engine, ConfigDataSet.UserRow userRow) {
            UserContext _ = new UserContext();
            _.userRow = userRow;
            return engine.CreateObjectBuilder().AddReadOnlyProperty<string>("id", new Jint.Delegates.Func<string>(_.GetUserId)).AddDataRowFields<string>(_.userRow, new string[] {
                    "UserName",
                    "FullName",
                    "PasswordHash",
                    "Description",
                    "Email",
                    "SSHTerminalShell"}).AddDataRowFields<bool>(_.userRow, new string[] {
                    "Enabled",
                    "FTPEnabled",
                    "FTPSEnabled",
                    "HTTPEnabled",
                    "HTTPSEnabled",
                    "JSSEnabled",
                    "SCPEnabled",
                    "SFTPEnabled",
                    "SSHForwardingEnabled",
                    "SSHTerminalEnabled",
                    "System"}).AddDataRowFields<long>(_.userRow, new string[] {
                    "QuotaSpeedDownload",
                    "QuotaSpeedUpload",
                    "QuotaStorage"}).AddDataRowFields<DateTime>(_.userRow, new string[] {
                    "CreatedTime",
                    "ModifiedTime",
                    "ExpiryDate"}).AddReadOnlyProperty<string>("status", new Jint.Delegates.Func<string>(_.GetRowStateName)).AddFunction("remove", new Jint.Delegates.Action(_.DeleteRow)).GetScriptObject();
        }

        static JsInstance CreateSiteObject(ScriptEngineHost engine, ConfigDataSet.SiteRow siteRow, EnterpriseDT.Net.FtpServer.Core.Server server) {
            SiteBinding _ = new SiteBinding();
            _.siteRow = siteRow;
            _.site = server.GetSites().Find(new Predicate<EnterpriseDT.Net.FtpServer.Core.Site>(_.MatchesSite));
            return engine.CreateObjectBuilder().AddValue("isAdmin", engine.ToJsValue<bool>(_.siteRow.System)).AddValue("name", engine.ToJsValue<string>(_.siteRow.Name)).AddObject("sslCertificate", engine.CreateObjectBuilder().AddReadOnlyProperty<DateTime>("expiryDate", new Jint.Delegates.Func<DateTime>(_.GetConfigTimestamp))).GetScriptObject();
        }

        static void RegisterMailApi(ScriptEngineHost engine, SmtpMailer mail) {
            MailContext _ = new MailContext();
            _.mail = mail;
            engine.DefineGlobalObject("mail").AddObject("smtp", engine.CreateObjectBuilder().AddProperty<string>("server", new Jint.Delegates.Func<string>(_.GetSmtpHost), new Jint.Delegates.Action<string>(_.SetSmtpHost)).AddProperty<int>("port", new Jint.Delegates.Func<int>(_.GetSmtpPort), new Jint.Delegates.Action<int>(_.SetSmtpPort)).AddProperty<string>("userName", new Jint.Delegates.Func<string>(_.GetSmtpUserName), new Jint.Delegates.Action<string>(_.SetSmtpUserName)).AddProperty<string>("password", new Jint.Delegates.Func<string>(_.GetSmtpPassword), new Jint.Delegates.Action<string>(_.SetSmtpPassword)).AddProperty<bool>("enableSSL", new Jint.Delegates.Func<bool>(_.GetSmtpEnableSsl), new Jint.Delegates.Action<bool>(_.SetSmtpEnableSsl))).AddFunction("send", new Jint.Delegates.Action<string, string, string, JsObject, JsArray, JsObject>(_.mail.SendMail));
        }

        static void RegisterConsoleApi(ScriptEngineHost engine, ConsoleWriteDelegate consoleWriteDelegate) {
            ConsoleBinding _ = new ConsoleBinding();
            _.consoleWriteDelegate = consoleWriteDelegate;
            engine.DefineGlobalObject("console").AddFunction("log", new Jint.Delegates.Action<string>(_.LogMessage)).AddFunction("debug", (debugAction == null) ? (debugAction = new Jint.Delegates.Action<string>(LogDebug)) : debugAction).AddFunction("info", (infoAction == null) ? (infoAction = new Jint.Delegates.Action<string>(LogInfo)) : infoAction).AddFunction("warn", (warnAction == null) ? (warnAction = new Jint.Delegates.Action<string>(LogWarn)) : warnAction).AddFunction("error", (errorAction == null) ? (errorAction = new Jint.Delegates.Action<string>(LogError)) : errorAction).AddFunction("dump", new Jint.Delegates.Action<JsInstance, JsString>(_.LogValue));
        }

        void PopulateRequest(WebAppRequest request, ScriptEngineHost engine, string scriptPath) {
            ScriptObjectBuilder query = engine.CreateObjectBuilder();
            foreach (WebAppArgument argument in request.GetArguments.Values) {
                query.AddValue(argument.Name, ConvertArgument(engine, argument));
            }

            ScriptObjectBuilder form = engine.CreateObjectBuilder();
            foreach (WebAppArgument argument in request.PostArguments.Values) {
                form.AddValue(argument.Name, ConvertArgument(engine, argument));
            }

            ScriptObjectBuilder cookies = engine.CreateObjectBuilder();
            foreach (RequestCookie cookie in request.Cookies) {
                cookies.AddValue(cookie.Name, engine.ToJsValue<string>(cookie.Value));
            }

            ScriptObjectBuilder headers = engine.CreateObjectBuilder();
            foreach (KeyValuePair<string, string> header in request.Headers) {
                headers.AddValue(header.Key, engine.ToJsValue<string>(header.Value));
            }

            engine.DefineGlobalObject("request").AddObject("query", query).AddObject("form", form).AddObject("cookies", cookies).AddObject("headers", headers).AddValue("uri", engine.ToJsValue<string>(request.Uri.ToString())).AddValue("scriptPath", engine.ToJsValue<string>(scriptPath));
        }
    }
}
