/*
 * Routes elFinder file-manager commands, received as named web arguments, to an IDriver and wraps
 * each outcome in a ConnectorResult. Process reads "cmd" and "target", checks the parameters each
 * command needs, and returns an ErrorResponse result when one is missing or blank. Most commands
 * hand their arguments directly to the driver. "upload" also records uploaded paths in the
 * caller-owned state object, so a caller that passes the same state back builds up that list
 * across calls. "file" returns only a download path with no data. ConnectorResult carries the
 * response data plus optional download and upload paths for the caller to act on.
 */
using System;
using System.Collections.Generic;

using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Utility;

using EnterpriseDT.Util.Debug;
using ElFinderVirtualFs;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder {
    public class Connector {
        Logger logger;

        /// <summary>
        /// The driver does the file work and path parsing; this class only validates arguments and
        /// shapes results.
        /// </summary>
        IDriver driver;
        
        public Connector(IDriver driver) {
            // This logger is used only for the debug trace in Process.
            logger = Logger.GetLogger("Connector");

            this.driver = driver;
            
        }

        /// <summary>
        /// Every path through the switch returns a result, and an unknown cmd yields
        /// UNKNOWN_CMD_NAME. The state parameter is in/out, and only "upload" reads or replaces it,
        /// expecting null or a List&lt;string&gt;.
        /// </summary>
        public ConnectorResult Process(EnterpriseDT.Net.FtpServer.Utility.OrderedDictionary<string, WebAppArgument> arguments, ref object state) { 
            
            WebAppArgument cmdArg = SafeGetValue(arguments, "cmd");
            // IsEmpty trims, so a cmd made only of whitespace counts as missing.
            if (IsEmpty(cmdArg)) {
                return new Response.ErrorResponse(Response.ResponseErrorType.UNKNOWN_CMD_NAME).AsConnectorResult();
            }
            string cmd = cmdArg.Value;
            
            WebAppArgument targetArg = SafeGetValue(arguments, "target");
            // A target that is blank or the literal text "null" in any letter case becomes null,
            // so each case below only tests targetArg == null. Example: target="NULL" is treated
            // as absent.
            if (IsEmpty(targetArg) || targetArg.Value.ToLower() == "null")
                targetArg = null;

            // The check avoids parsing the path when debug is off. ParsePath can throw on a bad
            // target, so the catch falls back to logging cmd alone and logging never aborts the
            // command.
            if(logger.DebugEnabled){
                try {
                    logger.Debug("Processing elFinder command: cmd={0}, target={1}", cmdArg.Value, targetArg != null ? driver.ParsePath(targetArg.Value).ToString() : "none");
                }
                catch {
                    logger.Debug("Processing elFinder command: cmd={0}", cmdArg.Value);
                }
            }

            switch (cmd) {

                //
                // InitResponse - like TreeResponse, but also contains the
                // following fields: api, maxArcFilesSize, netDrivers, uplMaxSize (this one is actually obsolete), dispInlineRegex

                // client method: ElFinder.panels.initWeb.commands.cwd()
                case "open":
                    WebAppArgument initArg = SafeGetValue(arguments, "init");
                    // With init=1 the driver's Init handles the request even without a target, so
                    // the target check below applies only to non-init opens.
                    if (!IsEmpty(initArg) && initArg.Value == "1")
                        return driver.Init(targetArg);

                    if(targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    WebAppArgument doTreeArg = SafeGetValue(arguments, "tree");
                    // Only the exact value "1" turns the tree flag on; "true" or an absent
                    // argument give false.
                    bool doTree = (!IsEmpty(doTreeArg) && doTreeArg.Value == "1");
                    return driver.Open(targetArg, doTree);

                // return TreeResponse object

                // client method: ElFinder.treeload() on root element 'ul.elfinder-navbar-root'
                case "tree":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();
                    return driver.Tree(targetArg);

                // return ParentResponse object
                // client method: none
                case "parents":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();
                    return driver.Parents(targetArg);

                // return MkdirResponse object

                // client method: ElFinder.panels.cwtoolbox.createFolder_click()
                case "mkdir":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    WebAppArgument nameArg = SafeGetValue(arguments, "name");
                    if (IsEmpty(nameArg))
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "name").AsConnectorResult();
                    return driver.MakeDir(targetArg, nameArg.Value);

                // return MkfileResponse object

                // client method: ElFinder.panels.cwtoolbox.createFile_click()
                case "mkfile":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    WebAppArgument nameArg2 = SafeGetValue(arguments, "name");
                    if (IsEmpty(nameArg2))
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "name").AsConnectorResult();
                    return driver.MakeFile(targetArg, nameArg2.Value);

                // return RenameResponse object

                // client method: ElFinder.panels.cwd.elementsDispatcher.cwd_rename_inplace.rename().rename_sbuccess()
                case "rename":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    WebAppArgument nameArg3 = SafeGetValue(arguments, "name");
                    if (IsEmpty(nameArg3))
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "name").AsConnectorResult();
                    return driver.Rename(targetArg, nameArg3.Value);

                // return RemoveResponse object

                // client method: ElFinder.panels.cwd.selection.buttorActions.removeFile.deleteFiles.removeFile_ajax_success()
                case "rm":
                    WebAppArgument targetsArg = SafeGetValue(arguments, "targets");
                    // targets is only checked for null, not for blankness, so an empty "targets"
                    // value is still passed to the driver.
                    if (targetsArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "targets").AsConnectorResult();

                    return driver.Remove(targetsArg);

                // return ListResponse object

                // client method: ElFinder.listload()
                case "ls":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    return driver.List(targetArg);

                // return GetResponse object

                // client method: none
                case "get":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    return driver.Get(targetArg);                 

                // return PutResponse object

                // client method: ElFinder.save()
                case "put":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    WebAppArgument contentArg = SafeGetValue(arguments, "content");
                    if (IsEmpty(contentArg))
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "content").AsConnectorResult();

                    return driver.Put(targetArg, contentArg.Value);

                // return PasteResponse object

                // client method: ElFinder.panels.cwtoolbox.copy_click(), ElFinder.panels.cwtoolbox.paste_click(), ElFinder.panels.cwtoolbox.move_click(), ElFinder.panels.cwtoolbox.cut_click()
                case "paste":
                    WebAppArgument targetsArg2 = SafeGetValue(arguments, "targets");
                    if (targetsArg2 == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "targets").AsConnectorResult();
                    WebAppArgument srcArg = SafeGetValue(arguments, "src");
                    if (IsEmpty(srcArg))
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "src").AsConnectorResult();
                    WebAppArgument dstArg = SafeGetValue(arguments, "dst");
                    if (IsEmpty(dstArg))
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "dst").AsConnectorResult();

                    WebAppArgument isCut = SafeGetValue(arguments, "cut");
                    // An absent cut argument or any value other than "1" passes false.
                    return driver.Paste(srcArg.Value, dstArg.Value, targetsArg2, (!IsEmpty(isCut) && isCut.Value == "1") ? true : false);

                // return UploadResponse object

                // client method: ElFinder.panels.cwtoolbox.uploadForm_whenFilesSelected(), ElFinder.panels.cwtoolbox.uploadForm_localUpload(), 
                case "upload":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    WebAppArgument filesArg = SafeGetValue(arguments, "upload[]");
                    // The argument must exist and hold at least one unnamed sub-item. A count of 0
                    // gives the same UNSPECIFIED_PARAM error as a missing argument.
                    if (filesArg == null || filesArg.UnnamedSubItemCount == 0)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "upload[]").AsConnectorResult();

                    // only the last unnamed file item is used
                    WebAppFileArgument uploadedFile = (WebAppFileArgument)filesArg[filesArg.UnnamedSubItemCount - 1];
                    // The returned path is later resolved against the target's root by
                    // GetAbsolutePath, and it is the key used for the duplicate check.
                    string uploadedPath = driver.Upload(targetArg, uploadedFile);

                    // The first upload creates the list, and the ref parameter hands it back to
                    // the caller. A state holding any other type makes the cast below throw
                    // InvalidCastException.
                    if (state == null)
                        state = new List<string>();

                    List<string> paths = (List<string>)state;
                    
                    // True when an earlier call with this same state already recorded this path.
                    bool duplicated = paths.Contains(uploadedPath);

                    if (!duplicated) {
                        paths.Add(uploadedPath);
                    }

                    Response.AddResponse response = new Response.AddResponse();
                    FullPath basePath = driver.ParsePath(targetArg.Value);

                    // Example: with state [a], uploading new b makes the list [a, b] and skips b,
                    // so Added holds a. Uploading a again leaves the list [a, b] unchanged, and
                    // Added holds both a and b.
                    foreach (string path in paths) {

                        // a newly recorded path is left out of the added list
                        if(!duplicated && path == uploadedPath)
                            continue;
                        // Each entry is turned into a file DTO relative to the upload target, not
                        // to the directory it was first uploaded to.
                        response.Added.Add(driver.GetFileDTO(basePath, path));
                    }

                    // The caller receives the absolute location of the file just written, separate
                    // from the response data.
                    return new ConnectorResult(response) {
                        UploadFilePath = basePath.Root.GetAbsolutePath(uploadedPath)
                    };

                case "duplicate":
                    WebAppArgument targetsArg3 = SafeGetValue(arguments, "targets");
                    if (targetsArg3 == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "targets").AsConnectorResult();

                    return driver.Duplicate(targetsArg3);

                // return FileResponse object

                // not any client
                case "file":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    ConnectorResult result = new ConnectorResult(data:null);
                    // Going through object forces a runtime cast of the FullPath from ParsePath,
                    // which throws InvalidCastException if the driver returns another type.
                    ElFinderRequestPath fq = (ElFinderRequestPath)(object)driver.ParsePath(targetArg.Value);
                    
                    // Data stays null. The caller is expected to serve the file at
                    // DownloadFilePath instead of serialising a response.
                    result.DownloadFilePath = fq.VirtualPath.GetFullPath();
                    
                    return result;

                // return (Resize/Rotate)Response object

                // client method: ElFinder.panels.cwd.commandsDispatcher.execute.resize.resize_ajax_success()
                case "resize":
                    if (targetArg == null)
                        return new Response.ErrorResponse(Response.ResponseErrorType.UNSPECIFIED_PARAM, "target").AsConnectorResult();

                    FullPath resizePath = driver.ParsePath(targetArg.Value);
                    // mode is read with the indexer, not SafeGetValue, so a missing mode does not
                    // become an ErrorResponse. The dictionary's own missing-key behaviour applies.
                    string resizeMode = arguments["mode"].Value;

                    // Each optional number defaults to 0 when absent, for example no "degree"
                    // gives 0 while width="200" gives 200. A non-numeric or out-of-range value
                    // makes int.Parse throw, and the exception leaves Process.
                    int resizeRotateDegree = arguments.ContainsKey("degree") ? int.Parse(arguments["degree"].Value) : 0;
                    int resizeWidth = arguments.ContainsKey("width") ? int.Parse(arguments["width"].Value) : 0;
                    int resizeHeight = arguments.ContainsKey("height") ? int.Parse(arguments["height"].Value) : 0;
                    int resizeX = arguments.ContainsKey("x") ? int.Parse(arguments["x"].Value) : 0;
                    int resizeY = arguments.ContainsKey("y") ? int.Parse(arguments["y"].Value) : 0;

                    return driver.EditImage(resizePath, resizeMode, resizeX, resizeY, resizeWidth, resizeHeight, resizeRotateDegree);

                default:
                    return new Response.ErrorResponse(Response.ResponseErrorType.UNKNOWN_CMD_NAME).AsConnectorResult();
            }
           
        }

        /// <summary>
        /// Returns null for a missing key instead of throwing. A key that is present can still map
        /// to a null value, so callers test the result with IsEmpty or a null check.
        /// </summary>
        WebAppArgument SafeGetValue(OrderedDictionary<string, WebAppArgument> arguments, string key) {
            WebAppArgument argValue;
            if (!arguments.TryGetValue(key, out argValue))
                return null;
            return argValue;
        }

        bool IsEmpty(WebAppArgument arg) {
            // Whitespace-only values count as empty. Sub-items are not inspected, which is why
            // upload checks filesArg for null and counts its unnamed items itself.
            return arg == null || arg.Value == null || arg.Value.Trim() == "";
        }
    }

    /// <summary>
    /// The data is fixed at construction, while both paths can be set afterwards, as the "upload"
    /// and "file" cases do.
    /// </summary>
    public class ConnectorResult {
        string path;

        /// <summary>
        /// Set only by the "file" command, where Data is null.
        /// </summary>
        public string DownloadFilePath {
            get {
                return path;
            }
            set {
                path = value;
            }
        }

        string uploadPath;

        /// <summary>
        /// Set only by the "upload" command, to the absolute path of the uploaded file.
        /// </summary>
        public string UploadFilePath {
            get {
                return uploadPath;
            }
            set {
                uploadPath = value;
            }
        }

        object data;

        public ConnectorResult(object data) {
            this.data = data;
        }

        /// <summary>
        /// Read-only. Holds the response object built by the connector or driver, or null for a
        /// download.
        /// </summary>
        public object Data {
            get {
                return data;
            }
        }
    }

}
