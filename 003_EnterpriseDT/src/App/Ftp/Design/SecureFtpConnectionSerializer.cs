/*
 * Generates designer code for a SecureFTPConnection. Both directions are delegated to the
 * serializer registered for ExFTPConnection. Serialize then appends statements that rebuild the
 * client and server-validation certificates from their file paths. Each certificate becomes an
 * assignment from an SSLFTPCertificate factory method chosen by file extension. The client
 * certificate also gets an AssociatePrivateKey call. Failures while adding these statements are
 * reported to the manager, and the base statements are returned regardless.
 */
namespace App.Ftp.Design {
    using System;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using log4net;
    using log4net.Config;
    using DevExpress.XtraEditors.Repository;
    using System.ComponentModel.Design.Serialization;
    using System.CodeDom;
    using EnterpriseDT.Util.Debug;
    using EnterpriseDT.Net.Ftp;
    using EnterpriseDT.Net.Ftp.Ssl;

    internal class SecureFtpConnectionSerializer : ConnectionDesignerSerializerBase
    {
        public SecureFtpConnectionSerializer()
        {
        }

        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            // Reading generated code back is left wholly to the ExFTPConnection serializer.
            CodeDomSerializer serializer = (CodeDomSerializer) manager.GetSerializer(typeof(ExFTPConnection), typeof (CodeDomSerializer));
            return serializer.Deserialize(manager, codeObject);
        }

        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            CodeDomSerializer serializer = (CodeDomSerializer) manager.GetSerializer(typeof(ExFTPConnection), typeof (CodeDomSerializer));
            // Extra statements are added only when the base result is a CodeStatementCollection;
            // any other result is returned unchanged.
            object result = serializer.Serialize(manager, value);
            try
            {
                if (result is CodeStatementCollection)
                {
                    CodeStatementCollection statements = (CodeStatementCollection) result;
                    SecureFTPConnection connection = (SecureFTPConnection) value;
                    // The expression that names this component in the generated code, used as the
                    // target of the certificate property assignments.
                    CodeExpression target = this.GetReferenceExpression(manager, value);
                    if (connection.ClientCertificate != null)
                    {
                        this.SerializeClientCertificate(connection, statements, target);
                    }
                    if (connection.ServerValidationCertificate != null)
                    {
                        this.SerializeServerValidationCertificate(connection, statements, target);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported rather than thrown, so the designer keeps the base statements; a null
                // CertFile, for instance, fails in ToUpper and ends up here.
                manager.ReportError(ex);
            }
            return result;
        }

        private void SerializeClientCertificate(SecureFTPConnection connection, CodeStatementCollection statements, CodeExpression target)
        {
            SSLFTPCertificate certificate = connection.ClientCertificate;
            CodeExpression[] arguments = null;
            string methodName = null;
            // The extension test is case-insensitive; for example "client.pfx" with password p
            // yields ClientCertificate = SSLFTPCertificate.CreateFromPFX("client.pfx", p), while
            // CER and PEM calls take only the path.
            if (certificate.CertFile.ToUpper().EndsWith(".CER"))
            {
                methodName = "CreateFromCER";
                CodeExpression[] cerArguments = new CodeExpression[1];
                cerArguments[0] = new CodePrimitiveExpression(certificate.CertFile);
                arguments = cerArguments;
            }
            else
            {
                if (certificate.CertFile.ToUpper().EndsWith(".PEM"))
                {
                    methodName = "CreateFromPEM";
                    CodeExpression[] pemArguments = new CodeExpression[1];
                    pemArguments[0] = new CodePrimitiveExpression(certificate.CertFile);
                    arguments = pemArguments;
                }
                else
                {
                    if (certificate.CertFile.ToUpper().EndsWith(".PFX"))
                    {
                        methodName = "CreateFromPFX";
                        CodeExpression[] pfxArguments = new CodeExpression[2];
                        pfxArguments[0] = new CodePrimitiveExpression(certificate.CertFile);
                        pfxArguments[1] = new CodePrimitiveExpression(certificate.CertFilePassword);
                        arguments = pfxArguments;
                    }
                    else
                    {
                        // Any other extension is loaded by CreateFromFile, which tries each format.
                        methodName = "CreateFromFile";
                        CodeExpression[] fileArguments = new CodeExpression[2];
                        fileArguments[0] = new CodePrimitiveExpression(certificate.CertFile);
                        fileArguments[1] = new CodePrimitiveExpression(certificate.CertFilePassword);
                        arguments = fileArguments;
                    }
                }
            }
            CodeTypeReferenceExpression certificateType = new CodeTypeReferenceExpression(typeof(SSLFTPCertificate));
            CodeMethodInvokeExpression create = new CodeMethodInvokeExpression(certificateType, methodName, arguments);
            CodePropertyReferenceExpression property = new CodePropertyReferenceExpression(target, "ClientCertificate");
            // The assignment is emitted before AssociatePrivateKey, so the property already holds
            // the certificate when the key call runs.
            statements.Add(new CodeAssignStatement(property, create));
            CodeExpression[] keyArguments = new CodeExpression[2];
            keyArguments[0] = new CodePrimitiveExpression(certificate.KeyFile);
            keyArguments[1] = new CodePrimitiveExpression(certificate.KeyFilePassword);
            arguments = keyArguments;
            // The key file and its password are passed for every certificate format; the call is
            // added as an expression statement through Add(CodeExpression).
            statements.Add(new CodeMethodInvokeExpression(property, "AssociatePrivateKey", arguments));
        }

        private void SerializeServerValidationCertificate(SecureFTPConnection connection, CodeStatementCollection statements, CodeExpression target)
        {
            SSLFTPCertificate certificate = connection.ServerValidationCertificate;
            CodeExpression[] arguments = null;
            string methodName = null;
            // Server-validation certificates recognise CER and PEM by name; any other file is
            // loaded by CreateFromFile, as the connection loads it. No private key is attached.
            if (certificate.CertFile.ToUpper().EndsWith(".CER"))
            {
                methodName = "CreateFromCER";
                CodeExpression[] cerArguments = new CodeExpression[1];
                cerArguments[0] = new CodePrimitiveExpression(certificate.CertFile);
                arguments = cerArguments;
            }
            else
            {
                if (certificate.CertFile.ToUpper().EndsWith(".PEM"))
                {
                    methodName = "CreateFromPEM";
                    CodeExpression[] pemArguments = new CodeExpression[1];
                    pemArguments[0] = new CodePrimitiveExpression(certificate.CertFile);
                    arguments = pemArguments;
                }
                else
                {
                    methodName = "CreateFromFile";
                    CodeExpression[] fileArguments = new CodeExpression[1];
                    fileArguments[0] = new CodePrimitiveExpression(certificate.CertFile);
                    arguments = fileArguments;
                }
            }
            CodeTypeReferenceExpression certificateType = new CodeTypeReferenceExpression(typeof(SSLFTPCertificate));
            CodeMethodInvokeExpression create = new CodeMethodInvokeExpression(certificateType, methodName, arguments);
            CodePropertyReferenceExpression property = new CodePropertyReferenceExpression(target, "ServerValidationCertificate");
            statements.Add(new CodeAssignStatement(property, create));
        }
    }
}
