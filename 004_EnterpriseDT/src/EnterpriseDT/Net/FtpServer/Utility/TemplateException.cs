/*
 * Render throws this when a template lacks its begin or end marker.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.Utility
{
    public class TemplateException : System.Exception
    {
        public TemplateException(string message) : base(message) { }
    }
}
