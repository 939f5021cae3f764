using System.Reflection;
using System.Diagnostics;
using System.Reflection;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using com.garnonex.model.Event;
using com.garnonex.model.Event.producer;
using com.garnonex.model.Event.provider;
using com.garnonex.queue.service;
using com.garnonex.storage.service;
using com.garnonex.model;
using com.garnonex.provider;


namespace com.garnonex.service.Event
{
    /// <summary>
    /// Sends producer-side workflow events. Overloads that carry content upload it to storage
    /// first, keyed by an id taken from the event, and only then queue the event through
    /// BaseSender.
    /// </summary>
    public class ProducerSender : BaseSender
    {

        static ProducerSender()
        {
            string fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

        }
        /// <summary>
        /// Construct a 'ProducerSender' whose sendEvent method may be used to send Events from a producer
        /// </summary>
        // <param name="dirProvider"> </param>
        // <param name="sap"> </param>
        // <param name="tap"> </param>
        // <param name="queuePublisherService"> </param>
        // <param name="storageClientService"> </param>
        public ProducerSender(StorageDirectoryProvider dirProvider, SourceAccountProvider sap, TargetAccountProvider tap,
            QueuePublisherService queuePublisherService, StorageClientService storageClientService) : base(dirProvider,sap, tap, queuePublisherService, storageClientService)
        {
        }

        /// <summary>
        /// Appends an approve assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file
        /// to a storage provider. </summary>
        /// <param name="Event"> to be sent. The event's taskId should match some assetTask in GarnoNex </param>
        /// <param name="sourceFilePath"> local path to file that to be uploaded and associated with the approved assetTask
        /// </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(ApproveAssetTask Event, string sourceFilePath)
        {
            // The file is optional for an approval. A null, empty or whitespace-only path skips
            // the upload and sends the event on its own.
            if (sourceFilePath != null && sourceFilePath.Trim().Length > 0)
            {
                // The extension is everything after the last dot in the file name:
                // "C:\work\guide.en.docx" gives "docx". With no dot in the file name, the
                // extension is empty.
                string fileExt = Path.GetExtension(sourceFilePath).TrimStart('.');
                // Only the paths that upload call this. An approval without a file never
                // initialises the storage client here.
                initStorageClient();
                // The upload runs before the event is queued. If it throws, neither the content
                // flag nor the queue call is reached.
                storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, sourceFilePath);
                // This is set only after the upload has returned. When no file is given, the flag
                // is left as the caller set it.
                Event.setWithContent(true);
            }
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends an approve assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file
        /// to a storage provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE
        /// RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE. </summary>
        /// <param name="Event"> to be sent. The event's taskId should match some assetTask in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (taskid, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileByts"> Files content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(ApproveAssetTask Event, string fileExt, byte[] fileByts)
        {
            // A null or zero-length array means no content, not an error. fileExt is passed to
            // storage without any check.
            if (fileByts != null && fileByts.Length != 0)
            {
                initStorageClient();
                storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, fileByts);
                // As with the path overload, the flag is set only after a successful upload of
                // non-empty bytes.
                Event.setWithContent(true);
            }
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a cancel asset event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CancelAsset Event)
        {
            // Cancel events carry no content, so they go straight to the queue without touching
            // storage.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a cancel project event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The projectId should match some project in GarnoNex </param>
        /// <exception cref="ProjectServiceException"> thrown when project related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CancelProject Event)
        {
            // This overload queues the event only. Nothing is uploaded.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a kill signal on assettask event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CancelSupportAsset Event)
        {
            // This overload queues the event only. Nothing is uploaded.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a need assettask update event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(NeedAssetTaskUpdate Event)
        {
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a received update assettask event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(ReceivedUpdatedAssetTask Event)
        {
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a received translation correction assettask event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(ReceivedTranslationCorrectionAssetTask Event)
        {
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a acknowledge assettask event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(AcknowledgeAssetTaskTranslation Event)
        {
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a create asset event to an Event queue for the specified Event and uploads the source text file to a
        /// storage
        /// provider.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CreateAsset Event, string sourceFilePath)
        {
            // A file is mandatory when creating an asset. Only null and "" are rejected; a
            // whitespace-only path passes this check and is handed to the upload. The throw comes
            // before any storage or queue call, so a rejected call leaves nothing behind.
            if (sourceFilePath == null || sourceFilePath.Length == 0)
            {
                throw new EventServiceException(
                    "The source file path was invalid. A file must be specified for upload when creating an asset.");
            }
            // This derives the extension the same way as for approvals, e.g. "C:\in\report.xlf"
            // gives "xlf".
            string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
            initStorageClient();
            // The upload is keyed by asset id. If it throws, the create event is not queued.
            storageClientService.uploadAsset(Event.getAssetId(), fileExt, sourceFilePath);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a create asset event to an Event queue for the specified Event and uploads the source text file to a
        /// storage
        /// provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (assetId, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> Files content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CreateAsset Event, string fileExt, byte[] fileBytes)
        {
            // Unlike an approval, empty content is an error here. The check runs before the
            // storage client is initialised.
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new EventServiceException(
                    "The fileBytes can't be null. fileBytes must be specified for upload when creating a Asset.");
            }
            initStorageClient();
            // The upload comes first, so a failed upload stops the create event from being queued.
            storageClientService.uploadAsset(Event.getAssetId(), fileExt, fileBytes);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a NeedTranslationCorrection asset event to an Event queue for the specified Event and uploads the source
        /// text
        /// file to
        /// a storage provider.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(NeedTranslationCorrectionAsset Event, string sourceFilePath)
        {
            // The same rules as for CreateAsset apply, including the message text. The file goes
            // through the same uploadAsset call, keyed by asset id.
            if (sourceFilePath == null || sourceFilePath.Length == 0)
            {
                throw new EventServiceException(
                    "The source file path was invalid. A file must be specified for upload when creating an asset.");
            }
            string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
            initStorageClient();
            storageClientService.uploadAsset(Event.getAssetId(), fileExt, sourceFilePath);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a NeedTranslationCorrection asset event to an Event queue for the specified Event and uploads the source
        /// text
        /// file to
        /// a storage provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (assetId, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> Files content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(NeedTranslationCorrectionAsset Event, string fileExt, byte[] fileBytes)
        {
            // A null or empty array is rejected before storage is initialised, so no partial
            // upload or event results.
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new EventServiceException(
                    "The fileBytes can't be null. fileBytes must be specified for upload when creating a NeedTranslationCorrection Asset.");
            }
            initStorageClient();
            storageClientService.uploadAsset(Event.getAssetId(), fileExt, fileBytes);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Create updatetm asset event to an Event queue for the specified Event and uploads the source text file to
        /// a
        /// storage provider.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CreateUpdateTMAsset Event, string sourceFilePath)
        {
            // UpdateTM assets use their own upload call. The path check and the extension rule
            // match CreateAsset.
            if (sourceFilePath == null || sourceFilePath.Length == 0)
            {
                throw new EventServiceException(
                    "The source file path was invalid. A file must be specified for upload when creating an asset.");
            }
            string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
            initStorageClient();
            storageClientService.uploadUpdateTMAsset(Event.getAssetId(), fileExt, sourceFilePath);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Create updatetm asset event to an Event queue for the specified Event and uploads the source text file to
        /// a
        /// storage provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (assetId, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> Files content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CreateUpdateTMAsset Event, string fileExt, byte[] fileBytes)
        {
            // The byte-content rules are the same as for CreateAsset. fileExt is not validated.
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new EventServiceException(
                    "The fileBytes can't be null. fileBytes must be specified for upload when creating a UpdateTM asset.");
            }
            initStorageClient();
            storageClientService.uploadUpdateTMAsset(Event.getAssetId(), fileExt, fileBytes);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Create support asset event to an Event queue for the specified Event and uploads the source text file to
        /// a
        /// storage provider.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CreateSupportAsset Event, string sourceFilePath)
        {
            // The path check matches CreateAsset, and only the message wording differs.
            if (sourceFilePath == null || sourceFilePath.Length == 0)
            {
                throw new EventServiceException(
                    "The source file path was invalid. A file must be specified for upload when creating a support asset.");
            }
            string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
            initStorageClient();
            // Support assets are keyed by getSupportAssetId rather than getAssetId.
            storageClientService.uploadSupportAsset(Event.getSupportAssetId(), fileExt, sourceFilePath);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Create support asset event to an Event queue for the specified Event and uploads the source text file to
        /// a
        /// storage provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE.
        /// </summary>
        /// <param name="Event"> to be sent. The assetId should match some asset in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (assetId, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> Files content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when asset related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        public void sendEvent(CreateSupportAsset Event, string fileExt, byte[] fileBytes)
        {
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new EventServiceException(
                    "The fileBytes can't be null. fileBytes must be specified for upload when creating a support asset.");
            }
            initStorageClient();
            // This uses the support asset id, the same key as the path overload.
            storageClientService.uploadSupportAsset(Event.getSupportAssetId(), fileExt, fileBytes);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a reject assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file
        /// to a storage provider.
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <param name="sourceFilePath"> local path to file that to be uploaded and associated with the rejcted assetTask
        /// </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(RejectAssetTask Event, string sourceFilePath)
        {
            // As for approvals, the file is optional. A whitespace-only path sends the rejection
            // without content.
            if (sourceFilePath != null && sourceFilePath.Trim().Length > 0)
            {
                string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
                initStorageClient();
                // The upload precedes the flag and the queue call. If it throws, the rejection is
                // not sent.
                storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, sourceFilePath);
                Event.setWithContent(true);
            }
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a reject assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file
        /// to a storage provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE
        /// RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE.
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (taskid, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> File content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(RejectAssetTask Event, string fileExt, byte[] fileBytes)
        {
            // Null or empty bytes send the rejection without content and without initialising
            // storage.
            if (fileBytes != null && fileBytes.Length != 0)
            {
                initStorageClient();
                storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, fileBytes);
                Event.setWithContent(true);
            }
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a submit project event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The projectId should match some project in GarnoNex </param>
        /// <exception cref="ProjectServiceException"> thrown when project related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(SubmitProject Event)
        {
            // Project submission carries no file, so nothing is uploaded.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a approve assettask quote event to an Event queue for the specified Event.
        /// </summary>
        /// <param name="ev"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(ApproveAssetTaskQuote ev)
        {
            // Quote decisions are queued only. No content accompanies them.
            base.sendEvent(ev);
        }

        /// <summary>
        /// Appends a reject assettask quote event to an Event queue for the specified Event.
        /// </summary>
        /// <param name="ev"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(RejectAssetTaskQuote ev)
        {
            // Quote decisions are queued only. No content accompanies them.
            base.sendEvent(ev);
        }

    }
}
