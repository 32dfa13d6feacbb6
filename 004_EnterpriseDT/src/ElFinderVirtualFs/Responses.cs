using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Extensions.ElFinder;
using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;

namespace ElFinderVirtualFs
{
    /// <summary>
    /// The options of the current folder: the path shown, the URLs of files and thumbnails.
    /// </summary>
    internal class Options
    {
        public Options()
        {
            Separator = "/";
            Disabled = new string[0];
        }

        [JsonField("path")]
        public string Path { get; set; }

        [JsonField("url")]
        public string Url { get; set; }

        [JsonField("tmbUrl")]
        public string ThumbnailsUrl { get; set; }

        [JsonField("separator")]
        public string Separator { get; set; }

        [JsonField("disabled")]
        public string[] Disabled { get; set; }
    }

    /// <summary>
    /// The answer to open: the folder, its items and its options.
    /// </summary>
    internal class OpenResponse
    {
        private readonly DTOBase cwd;
        private readonly List<DTOBase> files = new List<DTOBase>();
        private readonly Options options = new Options();

        public OpenResponse(DTOBase cwd, FullPath path)
        {
            this.cwd = cwd;
            if (path != null)
            {
                options.Path = path.RelativePath;
                options.Url = path.Root.Url;
                options.ThumbnailsUrl = path.Root.TmbUrl;
            }
        }

        [JsonField("cwd")]
        public DTOBase Cwd
        {
            get { return cwd; }
        }

        [JsonField("files")]
        public List<DTOBase> Files
        {
            get { return files; }
        }

        [JsonField("options")]
        public Options Options
        {
            get { return options; }
        }

        public void AddFile(DTOBase file)
        {
            files.Add(file);
        }

        public void AddFiles(IEnumerable<DTOBase> items)
        {
            files.AddRange(items);
        }
    }

    /// <summary>
    /// The answer to the first open: also the protocol version the connector speaks.
    /// </summary>
    internal class InitResponse : OpenResponse
    {
        public InitResponse(DTOBase cwd) : base(cwd, null)
        {
        }

        [JsonField("api")]
        public string Api
        {
            get { return "2.0"; }
        }
    }

    internal class TreeResponse
    {
        private readonly List<DTOBase> tree = new List<DTOBase>();

        [JsonField("tree")]
        public List<DTOBase> Tree
        {
            get { return tree; }
        }
    }

    internal class ListResponse
    {
        private readonly List<string> list = new List<string>();

        [JsonField("list")]
        public List<string> List
        {
            get { return list; }
        }
    }

    internal class RemoveResponse
    {
        private readonly List<string> removed = new List<string>();

        [JsonField("removed")]
        public List<string> Removed
        {
            get { return removed; }
        }
    }

    /// <summary>
    /// The answer to rename and paste: the items added and the hashes removed.
    /// </summary>
    internal class RenameResponse : RemoveResponse
    {
        private readonly List<DTOBase> added = new List<DTOBase>();

        [JsonField("added")]
        public List<DTOBase> Added
        {
            get { return added; }
        }
    }

    internal class GetResponse
    {
        [JsonField("content")]
        public string Content { get; set; }
    }

    internal class PutResponse
    {
        private readonly List<ElFinder.Hash.HashInfo> changed = new List<ElFinder.Hash.HashInfo>();

        [JsonField("changed")]
        public List<ElFinder.Hash.HashInfo> Changed
        {
            get { return changed; }
        }
    }
}
