/*
 * Lets a JavaScript plug-in decide how FTP users are looked up, checked and authenticated, by
 * calling the optional global functions loadUserInfo, checkUserName and authenticate in the
 * plug-in's script engine. Each call first builds a script object from the server's user or
 * authentication info and passes it in. The script's return value is then copied back onto
 * server-side objects. When the base class already holds loaded user info, checkUserName and
 * authenticate are skipped and the base Authenticator decides. Initialize must run first: it sets
 * up the script plug-in and registers the update handler that Dispose later removes.
 */
using System;
using System.Text;

using Jint;
using Jint.Native;

using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;

using App.Converters;
using App.ScriptBinding;
using PlugInHosts;
using PlugIns;
using ScriptExtensions;

namespace EnterpriseDT.Net.FtpServer.Extensions.Javascript {
    public class AuthenticatorScript : Authenticator {
        Logger log = Logger.GetLogger("AuthenticatorScript");

        /// <summary>
        /// Owns the script engine for this authenticator; scriptEngine reads it through GetEngine
        /// on every access instead of caching it.
        /// </summary>
        private ScriptPlugIn plugInFileManager = new ScriptPlugIn();
        /// <summary>
        /// Set only in Initialize, and needed again by Dispose to unregister the update handler.
        /// </summary>
        private PlugInManager plugInManager;

        private ScriptEngineHost scriptEngine
        { get { return this.plugInFileManager.GetEngine(); } }

        public override void Initialize(IPlugInInfo info) {
            base.Initialize(info);

            // The session comes from the plug-in's object provider under the key "session"; its
            // site's server supplies the PlugInManager used below.
            IUserSession session = (IUserSession)info.ObjectProvider.GetObject("session");
            this.plugInFileManager.Initialize(session, info.PlugInIdentifier, info.PlugInName, info.PlugInConfiguration, info.PlugInConfigurationPath);
            this.plugInManager = session.Site.Server.PlugInManager;
            // Makes the script plug-in's OnPlugInUpdated run whenever the plug-in with this
            // identifier is updated.
            this.plugInManager.AddPlugInUpdateEventHandler(this.PlugInIdentifier, new PlugInUpdateEventHandler(this.plugInFileManager.OnPlugInUpdated));
        }

        public override void Dispose() {
            base.Dispose();
            // A new delegate is built here, but .NET delegates compare equal when target and
            // method match, so this removes the handler added in Initialize.
            this.plugInManager.RemovePlugInUpdateEventHandler(this.PlugInIdentifier, new PlugInUpdateEventHandler(this.plugInFileManager.OnPlugInUpdated));
        }

        /// <summary>
        /// Calls the script's loadUserInfo(userName, userInfo) and turns its result into a
        /// LoadedUserInfo. The result is null when the function is missing or returns null or
        /// undefined, holds only PasswordHash for a string result, and is filled field by field for
        /// an object. Any other return type gives an empty LoadedUserInfo.
        /// </summary>
        public override LoadedUserInfo LoadUserInfo(IUserInfo userInfo) {
            JsFunction loadUserInfo = this.scriptEngine.GetGlobalFunction("loadUserInfo");
            if (loadUserInfo == null) {
                return null;
            }

            try {
                JsObject userInfoObject = createUserInfoObject(userInfo).GetScriptObject();
                object value = this.scriptEngine.CallFunction(loadUserInfo, new object[] { userInfo.UserName, userInfoObject });

                if (value == null || value is JsNull || value is JsUndefined) {
                    return null;
                }

                LoadedUserInfo loadedUserInfo = new LoadedUserInfo();
                // Example: a script returning "abc" yields PasswordHash = "abc", and nothing else
                // is set here.
                if (value is string) {
                    loadedUserInfo.PasswordHash = value.ToString();
                    return loadedUserInfo;
                } else if (value is JsObject) {
                    JsObject returnValue = (JsObject)value;
                    // Each property is copied only if present, so a script may return just the
                    // fields it has, e.g. { passwordHash: h, groups: ["a", "b"] }.
                    if (returnValue.HasProperty("password")) {
                        loadedUserInfo.Password = returnValue["password"].ToString();
                    }
                    if (returnValue.HasProperty("passwordSalt")) {
                        loadedUserInfo.PasswordSalt = returnValue["passwordSalt"].ToString();
                    }
                    if (returnValue.HasProperty("passwordHash")) {
                        loadedUserInfo.PasswordHash = returnValue["passwordHash"].ToString();
                    }
                    if (returnValue.HasProperty("mustChangePassword")) {
                        loadedUserInfo.MustChangePassword = returnValue["mustChangePassword"].ToBoolean();
                    }
                    if (returnValue.HasProperty("homeDirectory")) {
                        loadedUserInfo.HomeDirectory = returnValue["homeDirectory"].ToString();
                    }
                    // groups and tags are read only when they have the expected JS type; values of
                    // any other type are ignored rather than converted.
                    if (returnValue["groups"] is JsArray) {
                        JsArray groups = (JsArray)returnValue["groups"];
                        for (int i = 0; i < groups.Length; i++) {
                            loadedUserInfo.Groups.Add(groups.get(i).ToString());
                        }
                    }
                    if (returnValue["tags"] is JsObject) {
                        JsObject tags = (JsObject)returnValue["tags"];
                        foreach (string key in tags.GetKeys()) {
                            loadedUserInfo.Tags[key] = tags[key];
                        }
                    }
                    // A single key string and a keys array may both be given; the ASCII bytes of
                    // each go into the same list, so { dsaPublicKey: k1, dsaPublicKeys: [k2] }
                    // yields two entries.
                    if (returnValue["dsaPublicKey"] is JsString) {
                        loadedUserInfo.DSAPublicKeys.Add(Encoding.ASCII.GetBytes(returnValue["dsaPublicKey"].ToString()));
                    }
                    if (returnValue["dsaPublicKeys"] is JsArray) {
                        JsArray keys = (JsArray)returnValue["dsaPublicKeys"];
                        for (int i = 0; i < keys.Length; i++) {
                            loadedUserInfo.DSAPublicKeys.Add(Encoding.ASCII.GetBytes(keys.get(i).ToString()));
                        }
                    }
                    if (returnValue["rsaPublicKey"] is JsString) {
                        loadedUserInfo.RSAPublicKeys.Add(Encoding.ASCII.GetBytes(returnValue["rsaPublicKey"].ToString()));
                    }
                    if (returnValue["rsaPublicKeys"] is JsArray) {
                        JsArray keys = (JsArray)returnValue["rsaPublicKeys"];
                        for (int i = 0; i < keys.Length; i++) {
                            loadedUserInfo.RSAPublicKeys.Add(Encoding.ASCII.GetBytes(keys.get(i).ToString()));
                        }
                    }
                }
                return loadedUserInfo;
            } catch (JintRuntimeException e) {
                // Script runtime errors are logged with the current source and rethrown unchanged;
                // any other failure is rethrown as a JintException carrying the current source, so
                // callers see one exception family.
                log.Error("{0}: {1}", null, new object[] { e.Message, this.scriptEngine.CurrentSourceCode });
                throw;
            } catch (Exception e) {
                throw new JintException(e.Message, 0, this.scriptEngine.CurrentSourceCode);
            }
        }

        /// <summary>
        /// Runs the base check first; if the base class already holds loaded user info, that result
        /// stands and no script is called. Otherwise the script's checkUserName(userName, userInfo)
        /// decides, and a missing function rejects every name.
        /// </summary>
        public override void CheckUserName(IUserInfo userInfo) {
            base.CheckUserName(userInfo);
            if (this.loadedUserInfo != null) {
                return;
            }

            JsFunction checkUserName = this.scriptEngine.GetGlobalFunction("checkUserName");
            if (checkUserName == null) {
                userInfo.IsValidUserName = false;
                return;
            }

            try {
                JsObject userInfoObject = createUserInfoObject(userInfo).GetScriptObject();
                object value = this.scriptEngine.CallFunction(checkUserName, new object[] { userInfo.UserName, userInfoObject });
                // Only a JS object (through ToBoolean) or a CLR bool counts as a verdict; any
                // other result, including null or undefined, marks the name invalid.
                if (value is JsObject) {
                    userInfo.IsValidUserName = ((JsObject)value).ToBoolean();
                } else if (value is bool) {
                    userInfo.IsValidUserName = (bool)value;
                } else {
                    userInfo.IsValidUserName = false;
                }
            } catch (JintRuntimeException e) {
                log.Error("{0}: {1}", null, new object[] { e.Message, this.scriptEngine.CurrentSourceCode });
                throw;
            } catch (Exception e) {
                throw new JintException(e.Message, 0, this.scriptEngine.CurrentSourceCode);
            }
        }

        /// <summary>
        /// Falls back to the base Authenticator when user info is already loaded; otherwise asks
        /// the script's authenticate(userName, password, authInfo). A missing function leaves
        /// authInfo untouched.
        /// </summary>
        public override void Authenticate(IAuthenticationInfo authInfo) {
            if (this.loadedUserInfo != null) {
                base.Authenticate(authInfo);
                return;
            }

            JsFunction authenticate = this.scriptEngine.GetGlobalFunction("authenticate");
            if (authenticate == null) {
                return;
            }
            try {
                JsObject userInfoObject = createAuthenticationInfoObject(authInfo).GetScriptObject();
                // isValidDSAKey and isValidRSAKey are registered again on every call because their
                // delegates capture this call's authInfo; the script can call them during
                // authenticate to check a key string.
                this.scriptEngine.SetFunction("isValidDSAKey", (Jint.Delegates.Func<JsString, JsBoolean>)delegate(JsString key) {
                    return (JsBoolean)(object)this.scriptEngine.ToJsValue<bool>(this.IsValidDSAKey(key.ToString(), authInfo));
                });
                this.scriptEngine.SetFunction("isValidRSAKey", (Jint.Delegates.Func<JsString, JsBoolean>)delegate(JsString key) {
                    return (JsBoolean)(object)this.scriptEngine.ToJsValue<bool>(this.IsValidRSAKey(key.ToString(), authInfo));
                });

                object value = this.scriptEngine.CallFunction(authenticate, new object[] { authInfo.UserName, authInfo.Password, userInfoObject });
                // Null or undefined only clears IsCorrectPassword. A bool sets both
                // IsValidUserName and IsCorrectPassword, so returning true accepts the user name
                // and the password together.
                if (value == null || value is JsNull || value is JsUndefined) {
                    authInfo.IsCorrectPassword = false;
                } else {
                    if (value is bool) {
                        authInfo.IsValidUserName = authInfo.IsCorrectPassword = (bool)value;
                    } else {
                        // Any non-bool result is treated as an object; properties missing from it
                        // leave the matching authInfo fields as they were.
                        JsObject returnValue = (JsObject)value;
                        if (returnValue.HasProperty("isCorrectPassword")) {
                            authInfo.IsValidUserName = authInfo.IsCorrectPassword = returnValue["isCorrectPassword"].ToBoolean();
                        }
                        if (returnValue.HasProperty("isValidKey")) {
                            authInfo.IsValidKey = returnValue["isValidKey"].ToBoolean();
                        }
                        if (returnValue.HasProperty("mustChangePassword")) {
                            authInfo.MustChangePassword = returnValue["mustChangePassword"].ToBoolean();
                        }
                        // An explicit null homeDirectory is skipped, leaving HomeDirectory
                        // unchanged.
                        if (returnValue.HasProperty("homeDirectory") && !(returnValue["homeDirectory"] is JsNull)) {
                            authInfo.HomeDirectory = returnValue["homeDirectory"].ToString();
                        }
                        if (returnValue["groups"] is JsArray) {
                            JsArray groups = (JsArray)returnValue["groups"];
                            for (int i = 0; i < groups.Length; i++) {
                                authInfo.Groups.Add(groups.get(i).ToString());
                            }
                        }
                        if (returnValue["tags"] is JsObject) {
                            JsObject tags = (JsObject)returnValue["tags"];
                            foreach (string key in tags.GetKeys()) {
                                authInfo.Tags[key] = tags[key];
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // Unlike LoadUserInfo and CheckUserName, failures here are logged and swallowed;
                // authInfo keeps whatever was set before the error.
                log.Error("Error while invoking script's authenticate function", e);
            }
        }

        /// <summary>
        /// Password changes are not passed to the script; only the base behaviour applies.
        /// </summary>
        public override void SetPassword(IUserInfo suppliedUserInfo, string oldPassword, string newPassword) {
            base.SetPassword(suppliedUserInfo, oldPassword, newPassword);
        }

        /// <summary>
        /// These are the properties scripts see as the userInfo argument. Both callers turn the
        /// builder into an object with GetScriptObject.
        /// </summary>
        private ScriptObjectBuilder createUserInfoObject(IUserInfo userInfo) {
            return this.scriptEngine.CreateObjectBuilder()
                .AddValue("defaultDomain", this.scriptEngine.ToJsValue<string>(userInfo.DefaultDomain))
                .AddValue("homeDirectory", this.scriptEngine.ToJsValue<string>(userInfo.HomeDirectory))
                .AddValue("isValidUserName", this.scriptEngine.ToJsValue<bool>(userInfo.IsValidUserName))
                .AddValue("remoteEndPoint", this.plugInFileManager.BuildEndPointObject(userInfo.RemoteEndPoint))
                .AddValue("session", this.plugInFileManager.BuildSessionObject(userInfo.Session))
                .AddValue("siteName", this.scriptEngine.ToJsValue<string>(userInfo.SiteName))
                .AddValue("userName", this.scriptEngine.ToJsValue<string>(userInfo.UserName))
            ;
        }

        /// <summary>
        /// Adds the authentication fields to the userInfo object. authenticationMethod and
        /// keyAlgorithm reach the script as ToString text, and dsaPublicKey and rsaPublicKey start
        /// as empty arrays.
        /// </summary>
        private ScriptObjectBuilder createAuthenticationInfoObject(IAuthenticationInfo authInfo) {
            return this.createUserInfoObject(authInfo)
                        .AddValue("authenticationMethod", this.scriptEngine.ToJsValue<string>(authInfo.AuthenticationMethod.ToString()))
                        .AddValue("isCorrectPassword", this.scriptEngine.ToJsValue<bool>(authInfo.IsCorrectPassword))
                        .AddValue("isValidKey", this.scriptEngine.ToJsValue<bool>(authInfo.IsValidKey))
                        .AddValue("keyAlgorithm", this.scriptEngine.ToJsValue<string>(authInfo.KeyAlgorithm.ToString()))
                        .AddValue("mustChangePassword", this.scriptEngine.ToJsValue<bool>(authInfo.MustChangePassword))
                        .AddValue("password", this.scriptEngine.ToJsValue<string>(authInfo.Password))
                        .AddValue("dsaPublicKey", this.scriptEngine.CreateJsArray())
                        .AddValue("rsaPublicKey", this.scriptEngine.CreateJsArray())
            ;
        }
    }
}
