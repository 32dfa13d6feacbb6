/*
 * Attribute holding an optional name string, set only by a constructor and read back through Name.
 */
using System;
namespace EnterpriseDT.Net.FtpServer.Http.Javascript
{
    public class JavascriptInvokableAttribute : System.Attribute
    {
        /// <summary>
        /// Leaves name null, so Name returns null when the attribute is applied without arguments.
        /// </summary>
        public JavascriptInvokableAttribute()
        {
        }
        
        public JavascriptInvokableAttribute(string name)
        {
            this.name = name;
        }
        
        public string Name
        {
            get { return name; }
        }
        
        private string name;
    }
}
