/*
 * Builds an UploadLogToServerOutput that is active only when both uploading and file saving are
 * enabled in config. It attaches an UploadToServerOptimizer and a ServerUploader to one persistent
 * GameObject. The setters run before Initialize, because Initialize lists the archiver's folder
 * and hands leftover archives to the already initialized uploader. config is dereferenced
 * unconditionally, so it must be non-null.
 */
using UnityEngine;
using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic.LogOutput;

namespace Melteria.Logger.Logic
{

    public static class UploadFileLogToServerFabric
    {
        public static UploadLogToServerOutput CreateUploadFileLogToServer(LoggerConfigurationData config, 
                                                                          IArchiver archiver,
                                                                          string productName, 
                                                                          string userId, 
                                                                          string serverUrl, 
                                                                          string logFolderPath,
                                                                          string archiveFolder,
                                                                          string Version,
                                                                          int session)
        {
            // Uploading also requires file saving, because what gets sent is an archive of
            // logFolderPath.
            UploadLogToServerOutput result = new UploadLogToServerOutput(config.IsUploadFileToServerEnable && config.IsSaveToFileEnable, 
                                                                         serverUrl, 
                                                                         logFolderPath,
                                                                         productName);

            GameObject uploadLogObj = new GameObject("UploadFileHelpers");
            var optimizer = uploadLogObj.AddComponent<UploadToServerOptimizer>();
            Object.DontDestroyOnLoad(uploadLogObj);
            result.SetUploadLogOptimizer(optimizer);


            // The uploader sits on the same persistent object, so its coroutines keep running
            // across scene loads.
            var serverUploader = uploadLogObj.AddComponent<ServerUploader>();
            serverUploader.Initialize(serverUrl, Version);
            result.SetUploader(serverUploader);
            result.SetArchiver(archiver);

            result.SetUserId(userId);
            result.SetMaxCountArchives(config.MaxCountArchives);
            
          

            // Runs last, once the archiver, uploader, user id and archive limit are all set.
            result.Initialize();

            return result;

        }

        public class InitializeData {

        }

    }

}
