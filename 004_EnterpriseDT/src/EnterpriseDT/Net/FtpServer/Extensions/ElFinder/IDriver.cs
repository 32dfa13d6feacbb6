using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;
using EnterpriseDT.Net.FtpServer.Http;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder
{
    /// <summary>
    /// The file system behind the connector: one method for each elFinder command. Targets are
    /// the hashes the client was given ("v1_" followed by the encoded path).
    /// </summary>
    public interface IDriver
    {
        FullPath ParsePath(string target);
        ConnectorResult Init(WebAppArgument target);
        ConnectorResult Open(WebAppArgument target, bool tree);
        ConnectorResult Parents(WebAppArgument target);
        ConnectorResult Tree(WebAppArgument target);
        ConnectorResult List(WebAppArgument target);
        ConnectorResult MakeDir(WebAppArgument target, string name);
        ConnectorResult MakeFile(WebAppArgument target, string name);
        ConnectorResult Rename(WebAppArgument target, string name);
        ConnectorResult Remove(WebAppArgument targets);
        ConnectorResult Get(WebAppArgument target);
        ConnectorResult Put(WebAppArgument target, string content);
        ConnectorResult Paste(string source, string dest, WebAppArgument targets, bool isCut);

        /// <summary>
        /// The path, relative to the target's volume, that an uploaded file is stored at.
        /// </summary>
        string Upload(WebAppArgument target, WebAppFileArgument file);

        ConnectorResult Duplicate(WebAppArgument targets);
        DTOBase GetFileDTO(FullPath path, string newfilename);
        ConnectorResult EditImage(FullPath path, string mode, int x, int y, int width, int height, int degree);
    }
}
