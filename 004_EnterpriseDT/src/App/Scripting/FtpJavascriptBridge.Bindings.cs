/*
 * Exposes server configuration, users, site, mail settings, logging, the HTTP response, templates,
 * JSON, a JSON document store, outbound HTTP and file checks to scripts run by the Jint engine,
 * through small nested binding classes. Each class holds its collaborators in public fields that
 * must be assigned before any method runs; a method called with a field unset fails with
 * NullReferenceException. Methods convert Jint values to CLR values and back through the shared
 * ScriptEngineHost and the outer class's helpers (ToClrObject, CreateNodeObject, CreateUserObject,
 * RenderTemplate, SendHttpRequest, CreateFileEntry).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Windows.Forms;
using System.Xml.Serialization;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Json;
using Jint;
using Nustache.Core;
namespace App.Scripting {
internal partial class FtpJavascriptBridge {
 /// <summary>
 /// Wraps one config node row so a script can read its id, type, parent, children and owner, and
 /// move it under another node in the same data set.
 /// </summary>
 private sealed class NodeBinding {
  public App.Converters.ScriptEngineHost engine;
  public EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.NodeRow nodeRow;
  public EnterpriseDT.Net.FtpServer.Config.ConfigDataSet config;
  public string GetNodeId() {
   return nodeRow.NodeID.ToString();
  }
  public string GetNodeTypeName() {
   return nodeRow.NodeTypeRow.Name;
  }
  public Jint.Native.JsObject GetParentNode() {
   return CreateNodeObject(engine, nodeRow.ParentNodeRow, config);
  }
  public void SetParentNode(Jint.Native.JsObject parent) {
   // Reads the script object's "id" property as a string and parses it as a Guid, so an id that is
   // not in Guid form throws FormatException before the existence check below.
   System.Guid parentNodeId = new System.Guid(((object)((Jint.Native.JsDictionaryObject)parent)["id"]).ToString());
   // The row is changed only after the target id is found, so an unknown parent leaves the node
   // where it was.
   if (config.Node.FindByNodeID(parentNodeId) == null) {
    throw new Jint.JintException("Invalid parent folder");
   }
   nodeRow.ParentNodeID = parentNodeId;
  }
  public Jint.Native.JsArray GetChildNodes() {
   Jint.Native.JsArray children = engine.CreateJsArray();
   // The filter quotes the Guid, for example ParentNodeID='3f2a…'. Children are appended at index
   // Length, so they keep the order Select returns.
   foreach (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.NodeRow child in config.Node.Select("ParentNodeID='" + nodeRow.NodeID + "'")) {
    children.put(children.Length, CreateNodeObject(engine, child, config));
   }
   return children;
  }
  public Jint.Native.JsObject GetOwner() {
   return CreateUserObject(engine, nodeRow.UserRow);
  }
 }
 private sealed class UserCollectionBinding {
  public App.Converters.ScriptEngineHost engine;
  public EnterpriseDT.Net.FtpServer.Config.ConfigDataSet config;
  /// <summary>
  /// Returns a new user row built by UserAdministrator.CreateUserRow, wrapped as a script object.
  /// </summary>
  public Jint.Native.JsObject GetDefaultUser() {
   EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow userRow = FtpUserAdmin.UserAdministrator.CreateUserRow(config, false);
   return CreateUserObject(engine, userRow);
  }
  public void DeleteUser(Jint.Native.JsString userName) {
   // Single quotes are doubled for the DataTable filter syntax, so a name ab'c is matched as
   // 'ab''c'.
   System.Data.DataRow[] users = config.User.Select("UserName='" + ((object)userName).ToString().Replace("'", "''") + "'");
   if (users.Length == 0) {
    throw new Jint.JintException("No such user: " + userName);
   }
   // Only the first matching row is deleted. DataRow.Delete marks the row for removal until
   // changes are accepted, or removes it at once if the row was only added.
   users[0].Delete();
  }
  public Jint.Native.JsObject FindUser(Jint.Native.JsString userName) {
   System.Data.DataRow[] users = config.User.Select("UserName='" + ((object)userName).ToString().Replace("'", "''") + "'");
   if (users.Length == 0) {
    // A missing user gives script null, not an exception as in DeleteUser.
    return Jint.Native.JsNull.Instance;
   }
   return CreateUserObject(engine, (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow)users[0]);
  }
  public Jint.Native.JsArray ListUsers() {
   Jint.Native.JsArray userList = engine.CreateJsArray();
   foreach (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow userRow in config.User) {
    // Each row is wrapped in table order, appended at the array's current length.
    userList.put(userList.Length, CreateUserObject(engine, userRow));
   }
   return userList;
  }
 }
 private sealed class UserContext {
  public EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow userRow;
  public string GetUserId() {
   return userRow.UserID.ToString();
  }
  public string GetRowStateName() {
   // Yields the DataRowState name, such as "Added", "Modified" or "Unchanged".
   return ((object)userRow.RowState).ToString();
  }
  public void DeleteRow() {
   userRow.Delete();
  }
 }
 private sealed class SiteBinding {
  public EnterpriseDT.Net.FtpServer.Core.Site site;
  public EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow siteRow;
  /// <summary>
  /// Compares only SiteID, so any Site object with the same id matches this binding's row.
  /// </summary>
  public bool MatchesSite(EnterpriseDT.Net.FtpServer.Core.Site s) {
   return s.SiteID == siteRow.SiteID;
  }
  public System.DateTime GetConfigTimestamp() {
   // The expiry of the site's SSL certificate.
   return site.FTPConfiguration.GetFtpsCertificate().GetValidUntil();
  }
 }
 /// <summary>
 /// Plain getter and setter pairs that let a script read and change the SMTP settings of the
 /// wrapped mailer.
 /// </summary>
 private sealed class MailContext {
  public SmtpMailer mail;
  public string GetSmtpHost() {
   return mail.GetSmtpServer();
  }
  public void SetSmtpHost(string s) {
   mail.SetSmtpServer(s);
  }
  public int GetSmtpPort() {
   return mail.SmtpPort;
  }
  public void SetSmtpPort(int s) {
   mail.SmtpPort = s;
  }
  public string GetSmtpUserName() {
   return mail.SmtpUserName;
  }
  public void SetSmtpUserName(string s) {
   mail.SmtpUserName = s;
  }
  public string GetSmtpPassword() {
   return mail.SmtpPassword;
  }
  public void SetSmtpPassword(string s) {
   mail.SmtpPassword = s;
  }
  public bool GetSmtpEnableSsl() {
   return mail.SmtpEnableSSL;
  }
  public void SetSmtpEnableSsl(bool s) {
   mail.SmtpEnableSSL = s;
  }
 }
 private sealed class ConsoleBinding {
  /// <summary>
  /// Every message goes to the script log with a "Javascript (log): " prefix. It is also passed
  /// without the prefix to the console delegate, if one is set.
  /// </summary>
  public void LogMessage(string message) {
   ScriptLog.Info("Javascript (log): " + message);
   if (consoleWriteDelegate != null) {
    consoleWriteDelegate.Invoke(message);
   }
  }
  public EnterpriseDT.Net.FtpServer.Http.Javascript.ConsoleWriteDelegate consoleWriteDelegate;
  public void LogValue(Jint.Native.JsInstance obj, Jint.Native.JsString label) {
   // The script value is turned into CLR objects and then into indented JSON. A null serialization
   // result is logged as the text "null".
   string objStr = EnterpriseDT.Util.Json.JsonSerializer.SerializeObject(ToClrObject(obj), JsonFormat.Pretty);
   if (objStr == null) {
    objStr = "null";
   }
   // With a label the line reads "label = json", for example "count = 3"; without one, only the
   // JSON is written.
   if (label != null) {
    ScriptLog.Info("Javascript (log): " + label + " = " + objStr);
    if (consoleWriteDelegate != null) {
     consoleWriteDelegate.Invoke(label + " = " + objStr);
    }
   } else {
    ScriptLog.Info("Javascript (log): " + objStr);
    if (consoleWriteDelegate != null) {
     consoleWriteDelegate.Invoke(objStr);
    }
   }
  }
 }
 /// <summary>
 /// Lets a script add text or rendered templates to the web response, and set download and redirect
 /// options on it.
 /// </summary>
 private sealed class ResponseBinding {
  public void AppendText(string text) {
   response.AppendResponseText(text);
  }
  public EnterpriseDT.Net.FtpServer.Http.WebAppResponse response;
  public App.Converters.ScriptEngineHost engine;
  public void AppendRenderedFile(string filePath, Jint.Native.JsInstance data) {
   // Renders a template file through the outer RenderTemplate, which gets the working-directory
   // delegate and session so it can resolve the file.
   response.AppendResponseText(RenderTemplate(getWorkDir, filePath, data, context));
  }
  public void AppendRenderedTemplate(string template, Jint.Native.JsInstance data) {
   // The template text itself is rendered against the script data converted to CLR objects.
   response.AppendResponseText(Render.StringToString(template, ToClrObject(data)));
  }
  public string GetDownloadFile() {
   return response.DownloadFile;
  }
  public void SetDownloadFile(string value) {
   string checkedValue;
   // A relative value is resolved against the current working directory, so "report.txt" with a
   // working dir of "/home/a" is combined through PathUtil.Combine.
   if (PathUtil.IsRelative(value)) {
    checkedValue = PathUtil.Combine(getWorkDir.Invoke(), value);
   } else {
    checkedValue = value;
   }
   // The file is looked up through the session's transport before DownloadFile is assigned, so a
   // lookup that throws leaves the response unchanged.
   FileEntryWrapper virtualWrapper = new FileEntryWrapper(context, context.UserSession.GetTransport().GetFile(context.UserSession, checkedValue), engine);
   response.DownloadFile = checkedValue;
   // The response handler is set from the wrapper's user session.
   response.SetResponseHandler(virtualWrapper.UserSession);
  }
  public EnterpriseDT.Net.FtpServer.Http.Javascript.GetWorkDirDelegate getWorkDir;
  public string GetDownloadName() {
   return response.DownloadName;
  }
  public void SetDownloadName(string value) {
   response.DownloadName = value;
  }
  public bool GetForceDownload() {
   return response.ForceDownload;
  }
  public void SetForceDownload(bool value) {
   response.ForceDownload = value;
  }
  public ClientSessions.IClientSession context;
  public string GetRedirectUrl() {
   return response.RedirectUrl;
  }
  public void SetRedirectUrl(string value) {
   // The new URL is written to the debug log before the response is changed.
   log.Debug("RedirectUrl set in JSS to {0}", value);
   response.RedirectUrl = value;
  }
 }
 /// <summary>
 /// Renders templates for a script and returns the output as a script string instead of adding it
 /// to the response.
 /// </summary>
 private sealed class TemplateBinding {
  public Jint.Native.JsString RenderFile(string filePath, Jint.Native.JsInstance data) {
   string content = FtpJavascriptBridge.RenderTemplate(getWorkDir, filePath, data, context);
   return (Jint.Native.JsString)engine.ToJsValue<string>(content);
  }
  public Jint.Native.JsString RenderTemplate(string template, Jint.Native.JsInstance data) {
   string result = Render.StringToString(template, ToClrObject(data));
   return (Jint.Native.JsString)engine.ToJsValue<string>(result);
  }
  public App.Converters.ScriptEngineHost engine;
  public ClientSessions.IClientSession context;
  public EnterpriseDT.Net.FtpServer.Http.Javascript.GetWorkDirDelegate getWorkDir;
 }
 private sealed class JsonBinding {
  public Jint.Native.JsInstance ParseJson(Jint.Native.JsString json) {
   // Reads the raw CLR value of the script string, deserializes it, and turns the result back into
   // a Jint value through the engine host.
   object obj = EnterpriseDT.Util.Json.JsonSerializer.DeserializeObject(((object)((Jint.Native.JsInstance)json).Value).ToString(), true);
   return engine.ConvertToJsInstance(obj);
  }
  public Jint.Native.JsString ToJson(Jint.Native.JsInstance obj) {
   object cSharpObj = ToClrObject(obj);
   // Converts the script value to CLR objects and returns it as indented JSON text.
   return (Jint.Native.JsString)engine.ToJsValue<string>(EnterpriseDT.Util.Json.JsonSerializer.SerializeObject(cSharpObj, JsonFormat.Pretty));
  }
  public App.Converters.ScriptEngineHost engine;
 }
 /// <summary>
 /// Passes script calls through to the JSON document store (read, write, query, subscribe, delete)
 /// and to text files under the store's root path.
 /// </summary>
 private sealed class DatabaseBinding {
  public void CommitDatabase() {
   db.UpdateIndex();
  }
  public string workDir;
  public Jint.Native.JsInstance ReadValue(Jint.Native.JsString objRef, Jint.Native.JsBoolean fullResult) {
   // A script that calls the function with no expression gets a script error here instead of a
   // failure inside the store.
   if (objRef == null) {
    throw new Jint.JintException("Expression passed to read function must not be null.");
   }
   // A missing or null fullResult counts as false.
   return db.QueryDocument(((object)objRef).ToString(), fullResult != null && ((Jint.Native.JsInstance)fullResult).ToBoolean());
  }
  public Jint.Native.JsArray FindKeys(Jint.Native.JsString pattern) {
   // The pattern is expanded into concrete keys by the store, and each key is returned as a script
   // string in list order.
   List<string> keys = db.ExpandWildcardPaths(((object)pattern).ToString());
   Jint.Native.JsArray jsKeys = engine.CreateJsArray();
   foreach (string key in keys) {
    jsKeys.put(jsKeys.Length, (Jint.Native.JsInstance)engine.ToJsValue<string>(key));
   }
   return jsKeys;
  }
  public Jint.Native.JsArray QueryValues(Jint.Native.JsString pattern, Jint.Native.JsString comparer, Jint.Native.JsInstance value, Jint.Native.JsString type, Jint.Native.JsFunction function, Jint.Native.JsFunction callback) {
   // Without an explicit type it is inferred from the value: 5 gives "number", "abc" gives
   // "string", a Date gives "date". Any other kind, such as a boolean, throws.
   if (type == null) {
    if (value is Jint.Native.JsString) {
     type = (Jint.Native.JsString)engine.ToJsValue<string>("string");
    } else if (value is Jint.Native.JsNumber) {
     type = (Jint.Native.JsString)engine.ToJsValue<string>("number");
    } else if (value is Jint.Native.JsDate) {
     type = (Jint.Native.JsString)engine.ToJsValue<string>("date");
    } else {
     throw new Jint.JintException("Type could not be inferred from argument");
    }
   }
   Jint.Native.JsArray qs = db.QueryIndex(((object)pattern).ToString(), ((object)type).ToString(), ((object)comparer).ToString(), value, function);
   if (callback != null) {
    // The callback runs once per result, in index order, and the same array is still returned.
    for (int i = 0; i < qs.Length; i++) {
     engine.CallFunction(callback, false, new object[] {qs.@get(i)});
    }
   }
   return qs;
  }
  public void WriteValue(Jint.Native.JsString path, Jint.Native.JsInstance obj) {
   db.SaveDocument(((object)path).ToString(), obj);
  }
  public App.Converters.ScriptEngineHost engine;
  public void Subscribe(Jint.Native.JsString expression, Jint.Native.JsFunction callback) {
   // Hands the expression and callback to the store's ForEachMatch.
   db.ForEachMatch(((object)expression).ToString(), callback);
  }
  public void RemoveValue(Jint.Native.JsString path) {
   db.DeleteDocument(((object)path).ToString());
  }
  public Jint.Native.JsInstance ResolveValue(Jint.Native.JsInstance obj) {
   return db.Dereference(obj);
  }
  public string dbRootPath;
  public JsonDb.JsonDbBridge db;
  public void AppendToFile(Jint.Native.JsString path, Jint.Native.JsLiteral text) {
   // The root path and script path are joined by plain concatenation with no separator added, so a
   // root of "/db/" and "log.txt" give "/db/log.txt".
   FileEntryWrapper virtualTextFile = CreateFileEntry(dbRootPath + ((object)path).ToString(), context, engine, workDir);
   virtualTextFile.WriteAllText(((object)text).ToString());
  }
  public ClientSessions.IClientSession context;
  public void WriteToFile(Jint.Native.JsString path, Jint.Native.JsLiteral text) {
   // Uses the same concatenated path as the other file methods, then adds the text through the
   // wrapper's AppendText.
   FileEntryWrapper virtualTextFile = CreateFileEntry(dbRootPath + ((object)path).ToString(), context, engine, workDir);
   virtualTextFile.AppendText(((object)text).ToString());
  }
  public Jint.Native.JsString ReadFromFile(Jint.Native.JsString path) {
   FileEntryWrapper virtualTextFile = CreateFileEntry(dbRootPath + ((object)path).ToString(), context, engine, workDir);
   return (Jint.Native.JsString)engine.ToJsValue<string>(virtualTextFile.ReadAllText());
  }
  public void OverwriteFile(Jint.Native.JsString path, Jint.Native.JsString data) {
   FileEntryWrapper virtualTextFile = CreateFileEntry(dbRootPath + ((object)path).ToString(), context, engine, workDir);
   // Expects the data as a Base64 string, which the wrapper decodes and writes.
   virtualTextFile.WriteBase64(((object)data).ToString());
  }
  public Jint.Native.JsString ReadFileLines(Jint.Native.JsString path) {
   FileEntryWrapper virtualTextFile = CreateFileEntry(dbRootPath + ((object)path).ToString(), context, engine, workDir);
   // Returns the whole file content as one Base64 string, not a list of lines.
   return (Jint.Native.JsString)engine.ToJsValue<string>(virtualTextFile.ReadAllBase64());
  }
  public Jint.Native.JsObject SelectObjects(Jint.Native.JsString expression) {
   // Returns the result of the store's GetTimestamps for the expression.
   return db.GetTimestamps(((object)expression).ToString());
  }
 }
 private sealed class HttpBinding {
  public App.Converters.ScriptEngineHost engine;
  public Jint.Native.JsObject PostRequest(Jint.Native.JsString url, Jint.Native.JsInstance data, Jint.Native.JsObject config) {
   // Post, get and generic requests all go through SendHttpRequest and differ only in method name
   // and body.
   return SendHttpRequest(engine, url, "post", data, config);
  }
  public Jint.Native.JsObject GetRequest(Jint.Native.JsString url, Jint.Native.JsObject config) {
   return SendHttpRequest(engine, url, "get", null, config);
  }
  public Jint.Native.JsObject SendRequest(Jint.Native.JsString method, Jint.Native.JsString url, Jint.Native.JsInstance data, Jint.Native.JsObject config) {
   return SendHttpRequest(engine, url, ((object)method).ToString(), data, config);
  }
  public Jint.Native.JsInstance PostJson(Jint.Native.JsString url, Jint.Native.JsInstance data, Jint.Native.JsObject config) {
   if (config == null) {
    // A missing config is replaced by an empty script object so the content type can be set on it.
    config = engine.CreateObjectBuilder().GetScriptObject();
   }
   ((Jint.Native.JsDictionaryObject)config)["contentType"] = (Jint.Native.JsInstance)engine.ToJsValue<string>("application/json");
   // The method is chosen by the data argument: post when data is given, get when it is null.
   Jint.Native.JsObject response = SendHttpRequest(engine, url, data != null ? "post" : "get", data, config);
   // Reads the response's "body" property and parses it as JSON, so a body that is not JSON fails
   // here.
   object obj = EnterpriseDT.Util.Json.JsonSerializer.DeserializeObject(((object)((Jint.Native.JsDictionaryObject)response)["body"]).ToString(), true);
   return engine.ConvertToJsInstance(obj);
  }
 }
 private sealed class ObjectResolver {
  /// <summary>
  /// "jintEngine" gives the engine host; any other name is looked up in the user session's objects.
  /// </summary>
  public object ResolveObjectByName(string name) {
   switch (name) {
   case "jintEngine":
    return engine;
   default:
    return context.UserSession.GetObject(name);
   }
  }
  public PlugIns.PlugInManager plugInManager;
  public object ResolveObject(string name) {
   switch (name) {
   case "jintEngine":
    return engine;
   case "remoteAccess":
    // "remoteAccess" is handed out only if the session's user has permission for the Admin API
    // plug-in; otherwise a permission exception names the user.
    if (!plugInManager.GetPlugIn(EnterpriseDT.Net.FtpServer.Core.SystemGuids.AdminAPI).UserHasPermission(context.UserSession.User.UserID)) {
     throw new PlugInPermissionException("User {0} does not have permission for Admin API plug-in", context.UserSession.UserName);
    }
    return plugInManager.CreatePlugInInstance(context.UserSession, EnterpriseDT.Net.FtpServer.Core.SystemGuids.AdminAPI, false);
   }
   // Any name not matched above ends in a server error.
   throw new ServerErrorException("No such object: {0}", name);
  }
  public App.Converters.ScriptEngineHost engine;
  public ClientSessions.IClientSession context;
 }
 private sealed partial class FileBindings {
  public Transports.VirtualFileSystem fileSystem;
  public FtpJavascriptBridge.FileEntryWrapper wrapper;
  public ClientSessions.IClientSession context;
  /// <summary>
  /// The modification time and existence check both go through the wrapper's path, using the
  /// wrapper's own user session.
  /// </summary>
  public System.DateTime GetPathTimestamp() {
   return wrapper.Path.GetModifiedTime(wrapper.UserSession);
  }
  public bool PathExists() {
   return wrapper.Path.Exists(wrapper.UserSession);
  }
  public App.Converters.ScriptEngineHost engine;
  public string workDir;
 }
}
}
