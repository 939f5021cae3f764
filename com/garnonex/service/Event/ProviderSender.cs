using System;
using System.Linq;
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
    /// This sender provides methods to send provider events. The construction of the sender requires necessary information for
    /// communicate with event service.  
    /// <p/>
    /// Please note that the this 'Sender' is a PROVIDER. All the 'Sender' from GarnoNex providers, either developed by
    /// GarnoNex or 
    /// developed by partners, used the same sender. 
    /// <p/>
    /// the provider service may manage orders per their own requirements. </summary>
    public class ProviderSender : BaseSender
    {

        /// <summary>
        /// Constructs a provider 'Sender' whose sendEvent method may be used to send provider events. 
        /// </summary>
        /// <param name="dirProvider"> </param>
        /// <param name="sap"> </param>
        /// <param name="tap"> </param>
        /// <param name="queuePublisherService"> </param>
        /// <param name="storageClientService"> </param>
        public ProviderSender(StorageDirectoryProvider dirProvider, SourceAccountProvider sap, TargetAccountProvider tap,
            QueuePublisherService queuePublisherService, StorageClientService storageClientService) : base(dirProvider,sap, tap, queuePublisherService, storageClientService)
        {
        }

        /// <summary>
        /// Appends a Accept assettask event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(AcceptAssetTask Event)
        {
            // Provider acknowledgements carry no content and go straight to the queue.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Accept Need Translation Correction assettask event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(AcceptNeedTranslationCorrectionAssetTask Event)
        {
            // This overload queues the event only. Storage is not initialised.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Update Assettask state event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(UpdateAssetTaskState Event)
        {
            // A state update is queued alone, without any upload.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Accept updatetm asset event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(AcceptUpdateTMAsset Event)
        {
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a Accept NeedAssetTaskUpdate  event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(AcceptNeedAssetTaskUpdate Event)
        {
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a AssetTaskProviderError event to an Event queue for the specified Event
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service may fail. </exception>
        public void sendEvent(AssetTaskProviderError Event)
        {
            // Error reports are queued alone. No file is attached or uploaded.
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a submit assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file to
        /// a storage provider.
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(SubmitAssetTask Event, string sourceFilePath)
        {
            // Submitting a translation requires a file, whereas a producer's approval or rejection
            // does not. Only null and "" are rejected here; a whitespace-only path passes to the
            // upload.
            if (sourceFilePath == null || sourceFilePath.Length == 0)
            {
                throw new EventServiceException(
                    "The source file path was invalid. A file must be specified for upload when creating an asset.");
            }
            // The extension is everything after the last dot in the full path:
            // "D:\out\task.fr.xlf" gives "xlf". With no dot, the whole path becomes the extension.
            string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
            initStorageClient();
            // The file is stored as an asset task version keyed by task id. The event is queued
            // only after this call returns.
            storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, sourceFilePath);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a submit assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file to
        /// a storage provider.
        /// WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE RESTRICTED. CONTACT SUPPORT FOR
        /// MORE INFORMATION ON USE. </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (taskid, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> Files content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(SubmitAssetTask Event, string fileExt, byte[] fileBytes)
        {
            // Empty content is rejected before storage is touched. fileExt is passed on unchecked.
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new EventServiceException(
                    "The fileBytes was invalid. fileBytes must be specified for upload when creating an asset.");
            }
            initStorageClient();
            // If the upload throws, the submit event is not queued.
            storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, fileBytes);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a submit assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file to
        /// a storage provider.
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(SubmitTranslationCorrectionAssetTask Event, string sourceFilePath)
        {
            // Correction submissions use the same upload call and key as plain submissions; only
            // the event type differs.
            if (sourceFilePath == null || sourceFilePath.Length == 0)
            {
                throw new EventServiceException(
                    "The source file path was invalid. A file must be specified for upload when creating an asset.");
            }
            string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
            initStorageClient();
            // The upload finishes before the correction event is queued.
            storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, sourceFilePath);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a submit assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file to
        /// a storage provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE.
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (taskid, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> Files content in byte arrangements. </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(SubmitTranslationCorrectionAssetTask Event, string fileExt, byte[] fileBytes)
        {
            // The byte rules match the plain submit overload. A null or empty array throws before
            // any upload.
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new EventServiceException(
                    "The fileBytes was invalid. fileBytes must be specified for upload when creating an asset.");
            }
            initStorageClient();
            storageClientService.uploadAssetTaskVersion(Event.getAssetTaskId(), fileExt, fileBytes);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a submit UpdateAssettask event to an Event queue for the specified Event and uploads the source
        /// (translation)
        /// file to
        /// a storage provider.
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(SubmitUpdatedAssetTask Event, string sourceFilePath)
        {
            // Updated submissions use uploadUpdatedAssetTaskVersion, a call separate from
            // uploadAssetTaskVersion, keyed by task id.
            if (sourceFilePath == null || sourceFilePath.Length == 0)
            {
                throw new EventServiceException(
                    "The source file path was invalid. A file must be specified for upload when creating an asset.");
            }
            string fileExt = sourceFilePath.Substring(sourceFilePath.LastIndexOf(".") + 1);
            initStorageClient();
            // If this upload throws, the updated submission is not queued.
            storageClientService.uploadUpdatedAssetTaskVersion(Event.getAssetTaskId(), fileExt, sourceFilePath);
            base.sendEvent(Event);
        }

        /// <summary>
        /// Appends a submit assettask event to an Event queue for the specified Event and uploads the source (translation)
        /// file to
        /// a storage provider. WARNING: THE PERSISTENCE STRATEGY MAY CHARGE ADDITIONAL FEES AND USE THIS API MAY BE RESTRICTED.
        /// CONTACT SUPPORT FOR MORE INFORMATION ON USE.
        /// </summary>
        /// <param name="Event"> to be sent. The taskId should match some assetTask in GarnoNex </param>
        /// <param name="fileExt"> The file extension of the file to be sent. The file name (taskid, format value) from the
        /// parameter
        /// 'Event' will be used as the file name. </param>
        /// <param name="fileBytes"> The content of file to be sent. </param>
        /// <exception cref="AssetServiceException"> thrown when assettask related operation fails in GarnoNex </exception>
        /// <exception cref="EventServiceException"> thrown when the event service fails. </exception>
        /// <exception cref="InvalidProviderAccountException"> when the provider account information is missing. </exception>
        public void sendEvent(SubmitUpdatedAssetTask Event, string fileExt, byte[] fileBytes)
        {
            // The rules match the path overload: content is mandatory, and the check runs before
            // the storage client is initialised.
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new EventServiceException(
                    "The fileBytes was invalid. fileBytes must be specified for upload when creating an asset.");
            }
            initStorageClient();
            storageClientService.uploadUpdatedAssetTaskVersion(Event.getAssetTaskId(), fileExt, fileBytes);
            base.sendEvent(Event);
        }
    }
}
