/*
 * Wraps a ClayTabletService that is connected in the constructor using the workspace's source and
 * target XML, so callers can read and delete project messages one by one. Dispose only drops the
 * reference. SendHeartBeat is static and needs no instance or open connection.
 */
using ClayTablet;
using FenbeRio.EPiServer.Workspace.Models;
using com.garnonex.Event_API;
using System;

namespace Garveno.Translate.Helpers
{
    public class ClayTabletHelper : IDisposable
    {
        ClayTabletService _clayTabletService;

        public ClayTabletHelper(Workspace workspace)
        {
            //Initialize ClayClabletService
            _clayTabletService = new ClayTabletService(LogHelper.GetLogger());
            _clayTabletService.Connect(workspace.SourceXML, workspace.TargetXML, true);
        }


        public ProjectMessageModel ReadNextMessage()
        {
            return _clayTabletService.ReadProjectMessage();
        }

        public void DeleteMesssage(ProjectMessageModel message)
        {
            _clayTabletService.DeleteMessage(message);
        }

        public void Dispose()
        {
            _clayTabletService = null;
        }

        public static void SendHeartBeat(Workspace workspace, com.garnonex.model.Event.HeartBeat heartBeat)
        {
            ClayTabletService.SendHeartbeat(workspace.SourceXML, workspace.TargetXML, heartBeat);
        }
    }
}
