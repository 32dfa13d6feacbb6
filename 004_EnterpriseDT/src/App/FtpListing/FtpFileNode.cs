/*
 * Holds one entry in a tree of FTP file listings. Each node keeps its file, a link to its parent
 * and an optional child list, and records at construction whether the file name holds wildcard
 * pattern characters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.FileSystem;

namespace App.FtpListing
{
    internal class FtpFileNode
    {
        private FtpFileNode parent;

        private VirtualFileInfo file;

        /// <summary>
        /// Stays null until SetChildren is called, so callers of GetChildren must handle null.
        /// </summary>
        private List<FtpFileNode> children;

        private bool isWildcard;

        internal FtpFileNode(VirtualFileInfo file, FtpFileNode parent)
        {
            this.file = file;
            this.parent = parent;
            // Computed once here from the name; IsWildcard returns this cached flag.
            isWildcard = ContainsWildcard(file);
        }

        /// <summary>
        /// Any '*' or '?' counts. Braces or brackets count only when the closing one follows the
        /// opening one, so "a{b}" is a wildcard and "a}b{" is not.
        /// </summary>
        private bool ContainsWildcard(VirtualFileInfo file)
        {
            if (file.Name.IndexOf('*') >= 0 || file.Name.IndexOf('?') >= 0)
            {
                return true;
            }
            int start = 0;
            int num = file.Name.IndexOf('{');
            start = num;
            if (num >= 0 && file.Name.IndexOf('}', start) >= 0)
            {
                return true;
            }
            num = file.Name.IndexOf('[');
            start = num;
            if (num >= 0 && file.Name.IndexOf(']', start) >= 0)
            {
                return true;
            }
            return false;
        }

        internal bool IsWildcard()
        {
            return isWildcard;
        }

        internal VirtualFileInfo GetFile()
        {
            return file;
        }

        internal FtpFileNode GetParent()
        {
            return parent;
        }

        internal List<FtpFileNode> GetChildren()
        {
            return children;
        }

        internal void SetChildren(List<FtpFileNode> children)
        {
            this.children = children;
        }
    }
}
