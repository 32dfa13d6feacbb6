/*
 * Exposes an FTP client to JavaScript run by the Jint engine. Each FtpBindings method takes Jint
 * values, connects on first use where it talks to the server, calls the client held in ftp, and
 * turns the results back into script values through the engine host. Property access works by
 * reflection on the client's runtime type, converting script strings and numbers to the property's
 * type. The small nested classes hold a CLR object or an engine host behind a shared reference, so
 * several users can read and write through one holder.
 */
using System;
using System.Reflection;
using EnterpriseDT.Net.Ftp;
using Jint.Native;
using App.Converters;

namespace App.Scripting
{
    internal partial class FtpJavascriptBridge
    {
        private sealed partial class FtpBindings
        {
            public JsObject RenameRemoteFile(JsString fromRemotePath, JsString toRemotePath)
            {
                // Both arguments are checked before any connection is made, so a null path never
                // opens a session.
                if (fromRemotePath == null) throw new ArgumentNullException("fromRemotePath");
                if (toRemotePath == null) throw new ArgumentNullException("toRemotePath");

                // connect() runs only while hasConnected is unset, so the first call that reaches
                // the server opens the session and later calls reuse it.
                if (!hasConnected) connect();
                ftp.RenameFile(fromRemotePath.ToString(), toRemotePath.ToString());
                return ftpObject.GetScriptObject();
            }

            public JsArray ListDirectoryDetails(JsString remotePath)
            {
                // Here the connection is made before the path check, and a missing path falls back
                // to ".", the server's current directory.
                if (!hasConnected) connect();
                if (remotePath == null)
                    remotePath = (JsString)engine.ToJsValue(".");
                JsArray jsFiles = engine.CreateJsArray();
                foreach (FTPFile ftpFile in ftp.GetFileInfos(remotePath.ToString()))
                {
                    // Each entry is appended at index Length, so the array stays dense from 0.
                    // Each object carries name, length, isDirectory, modified, permissions, owner
                    // and group, taken from the FTPFile.
                    jsFiles.put(jsFiles.Length, (JsInstance)engine.CreateObjectBuilder()
                        .AddValue("name", engine.ToJsValue(ftpFile.Name))
                        .AddValue("length", engine.ToJsValue(ftpFile.Size))
                        .AddValue("isDirectory", engine.ToJsValue(ftpFile.Dir))
                        .AddValue("modified", engine.ToJsValue(ftpFile.LastModified))
                        .AddValue("permissions", engine.ToJsValue(ftpFile.Permissions))
                        .AddValue("owner", engine.ToJsValue(ftpFile.Owner))
                        .AddValue("group", engine.ToJsValue(ftpFile.Group))
                        .GetScriptObject()
                        );
                }
                return jsFiles;

            }

            public JsArray ListFileNames(JsString remotePath)
            {
                if (!hasConnected) connect();
                if (remotePath == null)
                    remotePath = (JsString)engine.ToJsValue(".");
                JsArray jsFiles = engine.CreateJsArray();
                // Only names come back here, one string per entry, with the same "." default as
                // ListDirectoryDetails.
                foreach (string name in ftp.GetFiles(remotePath.ToString()))
                {
                    jsFiles.put(jsFiles.Length, (JsInstance)engine.ToJsValue(name));
                }
                return jsFiles;
            }

            public void SetProperty(JsString propertyName, JsInstance propertyValue)
            {
                if (propertyName == null) throw new ArgumentNullException("propertyName");
                if (propertyValue == null) throw new ArgumentNullException("propertyValue");

                string propName = propertyName.ToString();
                object value = propertyValue.Value;
                // Script-style names are capitalised to match .NET property names, so "timeout"
                // becomes "Timeout". An empty name throws at propName[0].
                if (char.IsLower(propName[0])) propName = char.ToUpper(propName[0]) + propName.Substring(1);
                PropertyInfo property = ftp.GetType().GetProperty(propName);
                // Enum properties accept the member name as a string through Enum.Parse, which is
                // case-sensitive. JavaScript numbers arrive as double, so for an int property a
                // value of 30.0 becomes 30 through Convert.ChangeType.
                if (property.PropertyType.IsEnum && value is string)
                    value = Enum.Parse(property.PropertyType, (string)value);
                else if (value is double && property.PropertyType.IsPrimitive)
                    value = Convert.ChangeType(value, property.PropertyType);

                // No connection is made here, so properties can be set before the first call that
                // reaches the server.
                property.SetValue(ftp, value, new object[] { });
            }

            public JsInstance GetProperty2(JsString propertyName)
            {
                if (propertyName == null) throw new ArgumentNullException("propertyName");
                string propName = propertyName.ToString();
                if (char.IsLower(propName[0])) propName = char.ToUpper(propName[0]) + propName.Substring(1);
                PropertyInfo property = ftp.GetType().GetProperty(propName);
                // The raw CLR value is handed to the engine host's WrapObject rather than
                // converted field by field.
                object value = property.GetValue(ftp, new object[] { });

                return engine.WrapObject(value).GetScriptObject();
            }
        }

        private sealed class ClrObjectHolder
        {
            public object clrObject;
        }

        private sealed class ClrMemberBinder
        {
            /// <summary>
            /// Binders read the target through Holder on every call, so changing Holder.clrObject
            /// retargets every binder that shares that holder.
            /// </summary>
            public ClrObjectHolder Holder;
            public PropertyInfo Property;

            public object GetValue()
            {
                return Property.GetValue(Holder.clrObject, new object[0]);
            }

            public void SetValue(object value)
            {
                Property.SetValue(Holder.clrObject, value, new object[0]);
            }
        }

        private sealed class EngineHolder
        {
            public ScriptEngineHost engine;
        }

        private sealed class HttpResponseContext
        {
            public EngineHolder Holder;
            public string body;

            public JsString ToJsString()
            {
                // The body is converted by the holder's current engine at call time, and the
                // result is cast to JsString.
                return (JsString)Holder.engine.ToJsValue(body);
            }
        }

    }
}
