/*
 * Writes and reads designer code for an FTP connection component by handing the work to the
 * serializer that the manager returns for FTPConnection, then adding statements that rebuild its
 * SOCKS proxy settings. Serialize runs that base serializer first. Only when the result is a
 * CodeStatementCollection does it append proxy statements aimed at the component's own expression.
 * SerializeSocksSettings emits one assignment that creates a Socks4Context or Socks5Context, then
 * for SOCKS5 one AuthMethods.Add call per auth method, then a PublicProxyAddress assignment when
 * that address is not blank. Exceptions in this extra step go to the manager, and the base output
 * is still returned.
 */
using System;
using System.CodeDom;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Socks;
using System.ComponentModel.Design.Serialization;

namespace FtpConnectionDesignSerialization {
internal class ConnectionDesignerSerializerBase : CodeDomSerializer {
    public override object Deserialize(IDesignerSerializationManager manager, object codeObject) {
        // Deserialization is passed unchanged to the serializer registered for FTPConnection.
        CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(FTPConnection), typeof(CodeDomSerializer));
        return baseSerializer.Deserialize(manager, codeObject);
    }

    public override object Serialize(IDesignerSerializationManager manager, object value) {
        CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(FTPConnection), typeof(CodeDomSerializer));
        // The base statements come first, so the proxy statements appended below follow the
        // component's own generated code.
        object result = baseSerializer.Serialize(manager, value);
        try {
            if (result is CodeStatementCollection) {
                CodeStatementCollection statements = (CodeStatementCollection)result;
                CodeExpression target = GetConnectionExpression(manager, value);
                // This cast assumes the value is an ExFTPConnection; if it is not, the exception
                // is caught below and reported through the manager.
                ExFTPConnection connection = (ExFTPConnection)value;
                if (connection.SocksProxySettings != null) SerializeSocksSettings(connection, statements, target);
            }
        } catch (Exception ex) {manager.ReportError(ex);}
        // The base result is returned even if adding proxy statements failed, so only the proxy
        // part is lost.
        return result;
    }

    private void SerializeSocksSettings(ExFTPConnection connection, CodeStatementCollection statements, CodeExpression target) {
        SocksContext socksContext = connection.SocksProxySettings;
        CodePropertyReferenceExpression settingsProperty = new CodePropertyReferenceExpression(target, "SocksProxySettings");
        CodePropertyReferenceExpression publicAddressProperty;
        // Any context that is not a Socks4Context is handled as a Socks5Context in the else
        // branch.
        if (socksContext is Socks4Context) {
            Socks4Context socks4 = (Socks4Context)socksContext;
            CodeExpression[] socks4Args = new CodeExpression[] { 
            new CodePrimitiveExpression(socks4.ProxyAddress.ToString()), new CodePrimitiveExpression(socks4.ProxyPort), new CodePrimitiveExpression(socks4.UserName), new CodePrimitiveExpression(socks4.UseClientNameResolution)
            };
            // Emits code of the form target.SocksProxySettings = new Socks4Context(address, port,
            // userName, useClientNameResolution), with the address written as its string form.
            statements.Add(new CodeAssignStatement(settingsProperty, new CodeObjectCreateExpression(typeof(Socks4Context), socks4Args)));
        }
        else {Socks5Context socks5 = (Socks5Context)socksContext;
        CodeExpression[] socks5Args = new CodeExpression[] { new CodePrimitiveExpression(socks5.ProxyAddress.ToString()), new CodePrimitiveExpression(socks5.ProxyPort) };
        statements.Add(new CodeAssignStatement(settingsProperty, new CodeObjectCreateExpression(typeof(Socks5Context), socks5Args)));
        // The generated code reaches AuthMethods through a cast to Socks5Context, since it reads
        // the context back through SocksProxySettings.
        CodeCastExpression castExpression = new CodeCastExpression(typeof(Socks5Context), settingsProperty);
        CodePropertyReferenceExpression authMethodsProperty = new CodePropertyReferenceExpression(castExpression, "AuthMethods");
        CodeExpression authMethodExpression;
        CodeExpression[] authArgs;
        foreach (Socks5AuthMethod authMethod in socks5.AuthMethods) {authMethodExpression = null;
        if (authMethod is Socks5NoAuthMethod) 
            authMethodExpression = new CodeObjectCreateExpression(typeof(Socks5NoAuthMethod), new CodeExpression[0]);
        else if (authMethod is Socks5UserNamePasswordAuthMethod) {
            // The user name and password are written into the generated code as string literals.
            authArgs = new CodeExpression[] { 
                new CodePrimitiveExpression(((Socks5UserNamePasswordAuthMethod)authMethod).UserName), new CodePrimitiveExpression(((Socks5UserNamePasswordAuthMethod)authMethod).Password)
            };
            authMethodExpression = new CodeObjectCreateExpression(typeof(Socks5UserNamePasswordAuthMethod), authArgs);
        }
        CodeStatementCollection collection = statements;
        CodePropertyReferenceExpression methodTarget = authMethodsProperty;
        string methodName = "Add";
        CodeExpression[] addArgs = new CodeExpression[]{authMethodExpression}; collection.Add(new CodeMethodInvokeExpression(methodTarget, methodName, addArgs)); 
        } 
        }
        { if (socksContext.PublicProxyAddress != null && socksContext.PublicProxyAddress.Trim().Length > 0) { publicAddressProperty = new CodePropertyReferenceExpression(settingsProperty, "PublicProxyAddress"); statements.Add(new CodeAssignStatement(publicAddressProperty, new CodePrimitiveExpression(socksContext.PublicProxyAddress))); } }
    }

    /// <summary>
    /// Returns the expression the manager holds for the component, which the proxy statements use
    /// as their target.
    /// </summary>
    protected CodeExpression GetConnectionExpression(IDesignerSerializationManager manager, object value) {
        return this.GetExpression(manager, value);
    }
}
}
