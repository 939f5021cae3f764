using System.Collections.Generic;
using System.IO;
using ClayTablet;
using ClayTablet.Model;
using Garveno.Translate.Extensions;

namespace Garveno.Translate.Helpers
{
    internal static class ClayTabletHelper
    {
        private static string _tempPath;

        /// <summary>
        /// Lazily builds the folder path once and creates the directory on first use; not guarded
        /// for concurrent first access.
        /// </summary>
        private static string TempPath => _tempPath.IsNullOrEmpty()
            ? (_tempPath = Path.Combine(Path.GetTempPath(), "ClayTabletStoredMessages")).
                SideEffect(x => {if (!Directory.Exists(_tempPath)) Directory.CreateDirectory(_tempPath);})
            : _tempPath;

        public static List<ProjectMessageModel> ReadAllMessages(Workspace workspace)
        //This method was updated to read the XML messages From ClayTablet, and give project messages in the same format.
        //This is done so that XMLs don't have to be written localy, read them and erase them immediately every time
        {
            return ReadFromClayTablet(workspace);
        }

        private static List<ProjectMessageModel> ReadFromClayTablet(Workspace workspace)
        {
            // A new service connection is made per call, with the workspace's source and target
            // XML settings.
            var cct = new ClayTabletService(LogHelper.GetLogger());
            cct.Connect(workspace.SourceXML, workspace.TargetXML, true);
            return cct.ReadProjectMessages();
        }
    }
}
