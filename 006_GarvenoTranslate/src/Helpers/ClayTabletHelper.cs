/*
 * Reads the project messages for a workspace from the Clay Tablet service. The service is created
 * with the module's log4net logger and connected using the workspace's SourceXML and TargetXML
 * values. TempPath lazily builds a ClayTabletStoredMessages folder under the system temp
 * directory, creating it on first access and caching the path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClayTablet;
using ClayTablet.Model;
using log4net.Config;
using Garveno.Translate.Helpers;

namespace Garveno.Translate.Helpers
{
    internal static class ClayTabletHelper
    {
        private static string _tempPath;
        private static string TempPath
        {
            get
            {
                if (!string.IsNullOrEmpty(_tempPath))
                    return _tempPath;

                _tempPath = Path.Combine(Path.GetTempPath(), "ClayTabletStoredMessages");
                if (!Directory.Exists(_tempPath))
                    Directory.CreateDirectory(_tempPath);

                return _tempPath;
            }
        }

        /// <summary>
        /// Read all messages associated with the project from Clay Tablet.
        /// </summary>
        public static List<ProjectMessageModel> ReadAllMessages(Workspace workspace)
        {
            var messagesFromClayTablet = ReadFromClayTablet(workspace);

            return messagesFromClayTablet;
        }

        private static List<ProjectMessageModel> ReadFromClayTablet(Workspace workspace)
        {
            // create a service with our custom logging

            var clayTabletService = new ClayTabletService(LogHelper.GetLogger());
            // Connect runs before ReadProjectMessages, and a new service is created and connected
            // on every read.
            clayTabletService.Connect(workspace.SourceXML, workspace.TargetXML, true);

            return clayTabletService.ReadProjectMessages();
        }
    }
}
