/*
 * Maps request URIs that start with a configured prefix onto paths under a root directory, for
 * subclasses that serve them through Process. CanHandle rejects a path containing any blocked
 * fragment and otherwise requires the prefix. GetLocalPath repeats the fragment check on both the
 * raw and unescaped path, then swaps the prefix for the root. The blocked list starts as
 * ForbiddenSegments and can be replaced.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.FtpServer.Http;

namespace FileServer.Handlers
{
    internal abstract class MappedPathHandler
    {
        protected static readonly string[] ForbiddenSegments = {"\\", "..", ":"};
        protected readonly string UriPrefix;
        protected readonly string RootDirectory;
        /// <summary>
        /// Starts as the same array as ForbiddenSegments until SetBlockedFragments replaces it.
        /// </summary>
        protected string[] BlockedFragments;


        public abstract bool Process(Requests.ConnectionState2 connection, HttpResponses.HttpResponse response,
            ServerCore.WebAppContext context);


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MappedPathHandler(string uriPrefix, string rootDirectory)
        {
            UriPrefix = uriPrefix;
            RootDirectory = rootDirectory;

            SetBlockedFragments(ForbiddenSegments);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetBlockedFragments()
        {
            return BlockedFragments;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBlockedFragments(string[] fragments)
        {
            BlockedFragments = fragments;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanHandle(Uri uri)
        {
            if (ContainsAny(uri.AbsolutePath, BlockedFragments))
            {
                return false;
            }
            return uri.AbsolutePath.StartsWith(UriPrefix);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetLocalPath(Uri uri)
        {
            if (ContainsAny(uri.AbsolutePath, BlockedFragments))
            {
                throw new BadRequestException("Illegal path");
            }

            var path = Uri.UnescapeDataString(uri.LocalPath);

            // Checked again after unescaping, because encoded forms such as %2e%2e only turn into
            // .. here.
            if (ContainsAny(path, BlockedFragments))
            {
                throw new BadRequestException("Illegal path");
            }

            // Relies on the path starting with UriPrefix, as CanHandle tests; prefix /files, root
            // /srv and path /files/a.txt give /srv/a.txt.
            return RootDirectory + path.Substring(UriPrefix.Length);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool ContainsAny(string text, IEnumerable<string> fragments)
        {
            // Ordinal substring match: the first hit returns true, and an empty list returns
            // false.
            foreach (var fragment in fragments)
            {
                if (text.Contains(fragment))
                {
                    return true;
                }
            }
            return false;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsFallback()
        {
            return false;
        }
    }
}
