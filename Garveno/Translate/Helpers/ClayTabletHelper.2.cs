/*
 * Wraps a translation-service connection opened from a workspace's source and target XML, offering
 * reads and deletes of project messages, where a message from ReadNextMessage is what
 * DeleteMesssage takes back.
 */
namespace Garveno.Translate.Helpers
{
    using System;
    using ClayTablet;
    using ClayTablet.Model;

    public class ClayTabletHelper : IDisposable
    {
        private ClayTabletService _clayTabletService;

        public ClayTabletHelper(Workspace workspace)
        {
            this._clayTabletService = new ClayTabletService(LogHelper.GetLogger());
            this._clayTabletService.Connect(workspace.SourceXML, workspace.TargetXML, true);
        }

        public ProjectMessageModel ReadNextMessage()
        {
            return this._clayTabletService.ReadProjectMessage();
        }

        public void DeleteMesssage(ProjectMessageModel message)
        {
            _clayTabletService.DeleteMessage(message);
        }

        public void Dispose()
        {
            // Dispose only drops the service reference and makes no call on the service itself.
            this._clayTabletService = null;
        }    
    }
}
