// Replacement for the translation platform's ClayTablet SDK (not the maker's code): it sends a
// project and reads the platform's answers through this project's own event API (001's
// ProducerSender and the queue/storage replacement), with only the members the add-on calls.
using System;
using ClayTablet.ClayTablet;
using com.garnonex.Event_API;
using com.garnonex.model.Event;
using com.garnonex.model.Event.producer;
using com.garnonex.util;
using FenbeRio.EPiServer.Workspace.Models;

namespace ClayTablet
{
    public interface IMyLogger
    {
        void LogError(string message);
        void LogError(string message, Exception exception);
        void LogInfo(string message);
        void LogDebug(string message);
    }

    public class ClayTabletService
    {
        private readonly IMyLogger _logger;
        private Connection _connection;

        public ClayTabletService(IMyLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Opens the producer's connection from its source and target account XML; with listen set,
        /// the source account's queue is also read by ReadProjectMessage.
        /// </summary>
        public void Connect(string sourceXml, string targetXml, bool listen)
        {
            _connection = new Connection(sourceXml, targetXml, listen);
        }

        /// <summary>
        /// Sends each asset with its file, then submits the project; gives the new project's id.
        /// </summary>
        public string SendProject(SendProjectModel model)
        {
            var projectId = IdGenerator.createId();
            foreach (var asset in model.Assets)
            {
                var ev = new CreateAsset();
                ev.setProjectId(projectId);
                ev.setAssetId(asset.AssetID);
                ev.setAssetNativeId(asset.EPiServerPageID);
                ev.setName(asset.Name);
                ev.setFileExt("xml");
                ev.setSourceLanguageCode(model.SourceLanguage);
                ev.setTargetLanguageCodes(asset.TargetLanguages ?? model.TargetLanguages);
                _connection.Sender.sendEvent(ev, "xml", asset.FileBytes);
            }
            var project = new SubmitProject();
            project.setProjectId(projectId);
            project.setProjectNativeId(model.EPiServerTranslationProjectID);
            project.setName(model.ProjectName);
            project.setDescription(model.JobDescription);
            project.setDeadline(model.JobDueDate);
            _connection.Sender.sendEvent(project);
            _logger.LogInfo("Sent project " + projectId + " with " + model.Assets.Count + " assets");
            return projectId;
        }

        public void CancelProject(string projectId)
        {
            var ev = new CancelProject();
            ev.setProjectId(projectId);
            _connection.Sender.sendEvent(ev);
        }

        /// <summary>The oldest answer waiting in the source account's queue, or null.</summary>
        public ProjectMessageModel ReadProjectMessage()
        {
            var messages = _connection.Subscriber.receiveMessages(1);
            return messages.Length == 0 ? null : ProjectMessages.FromMessage(messages[0], _connection.Storage);
        }

        public void DeleteMessage(ProjectMessageModel message)
        {
            _connection.Subscriber.deleteMessage(message.Source);
        }

        public static void SendHeartbeat(string sourceXml, string targetXml, HeartBeat heartBeat)
        {
            new Connection(sourceXml, targetXml, false).Sender.sendEvent(heartBeat);
        }
    }
}

namespace ClayTablet.ClayTablet
{
    using com.garnonex.model;
    using com.garnonex.provider;
    using com.garnonex.queue.service;
    using com.garnonex.service.Event;
    using com.garnonex.storage.service;

    /// <summary>
    /// A producer's sender and, when listening, the subscriber on its own queue and the target
    /// account's bucket where the answers' files lie, over the queue and storage folders of this
    /// machine.
    /// </summary>
    public class Connection
    {
        public Connection(string sourceXml, string targetXml, bool listen)
        {
            var source = new SourceAccountProvider(sourceXml);
            var target = new TargetAccountProvider(targetXml);
            Sender = new ProducerSender(new ConnectionContext(), source, target, new QueuePublisherService(), new StorageClientService());
            Storage = new StorageClientService();
            Storage.setStorageBucket(target.get().getStorageBucket());
            if (listen)
            {
                Subscriber = new QueueSubscriberService();
                Subscriber.setEndpoint(source.get().getQueueEndpoint());
            }
        }

        public ProducerSender Sender { get; }

        public QueueSubscriberService Subscriber { get; }

        public StorageClientService Storage { get; }
    }
}

namespace com.garnonex.Event_API
{
    using System.IO;
    using com.garnonex.model.Event.provider;
    using com.garnonex.queue.model;
    using com.garnonex.storage.service;

    /// <summary>
    /// Reads a queue message of the platform as a project message: a submitted asset task is a
    /// downloaded asset with its translated file, any other event is work in progress.
    /// </summary>
    public static class ProjectMessages
    {
        public static ProjectMessageModel FromMessage(Message message, StorageClientService storage)
        {
            var model = new ProjectMessageModel { Source = message, Type = ProjectMessageModelType.WORK_IN_PROGRESS };
            var ev = AbsEvent.fromXml(message.getBody());
            var accepted = ev as AcceptAssetTask;
            if (accepted != null)
            {
                model.AssetTaskId = accepted.getAssetTaskId();
                model.AssetNativeId = accepted.getAssetTaskNativeId();
            }
            var submitted = ev as SubmitAssetTask;
            if (submitted != null)
            {
                model.Type = ProjectMessageModelType.ASSET_DOWNLOADED;
                model.AssetTaskId = submitted.getAssetTaskId();
                model.XML = File.ReadAllText(storage.getObjectPath("assettasks/" + submitted.getAssetTaskId() + "." + submitted.getFileExt()));
            }
            return model;
        }
    }
}
