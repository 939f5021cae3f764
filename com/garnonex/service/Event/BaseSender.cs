/*
 * Sends events onto a queue after stamping them with account ids, validating them and serializing
 * them to XML. Every send path ends in the protected sendEvent, which reads the source and target
 * accounts from their providers. It then points the shared publisher at the target account's queue
 * endpoint and keys. A HealthCheckReport can also carry a file, which is uploaded to storage under
 * the report file name with the source account's credentials before the message goes out.
 */
using System;
using com.garnonex.model;
using com.garnonex.model.Event;
using com.garnonex.provider;
using com.garnonex.queue.model;
using com.garnonex.queue.service;
using com.garnonex.storage.service;

namespace com.garnonex.service.Event {
    public class BaseSender {
        protected StorageDirectoryProvider dirProvider;

        protected SourceAccountProvider sap;

        protected TargetAccountProvider tap;

        protected QueuePublisherService queuePublisherService;

        protected StorageClientService storageClientService;

        public BaseSender(StorageDirectoryProvider dirProvider,
            SourceAccountProvider sap, TargetAccountProvider tap,
            QueuePublisherService queuePublisherService, StorageClientService storageClientService) {

            this.dirProvider = dirProvider;

            this.sap = sap;
            this.tap = tap;
            this.queuePublisherService = queuePublisherService;
            this.storageClientService = storageClientService;
        }

        public void sendEvent(HeartBeat ev) {
            this.sendEvent((AbsEvent)ev);
        }

        /// <summary>
        /// The no-file form requires ReportFileName to be null or empty and throws otherwise.
        /// </summary>
        public void sendEvent(HealthCheckReport ev) {
            if (!String.IsNullOrEmpty(ev.getReportFileName())) {
                throw new EventServiceException("'ReportFileName' has to be empty when sending a HealthCheckReport without file attached");
            }
            this.sendEvent((AbsEvent)ev);
        }

        public void sendEvent(HealthCheckReport ev, string sourceFilePath) {
            // An empty path falls back to the no-file form, which then demands an empty
            // ReportFileName.
            if (String.IsNullOrEmpty(sourceFilePath)) {
                sendEvent(ev);
                return;
            }
            if (String.IsNullOrEmpty(ev.getReportFileName())) {
                throw new EventServiceException("'ReportFileName' cannot be empty when sending a HealthCheckReport with file attached");
            }
            // Storage must be configured before the upload, and the upload runs before the
            // message, so if the upload throws no message is sent.
            initStorageClient();
            this.storageClientService.uploadObject(ev.getReportFileName(), sourceFilePath);

            this.sendEvent((AbsEvent)ev);
        }

        protected void sendEvent(AbsEvent Event) {
            // Both accounts are fetched again on each send, and their ids overwrite any ids the
            // event already carried.
            Account sourceAccount = this.sap.get();
            Account targetAccount = this.tap.get();

            // fill into 'Event'
            Event.setSourceAccountId(sourceAccount.getId());
            Event.setTargetAccountId(targetAccount.getId());

            // perform formal validation prior sending
            string err = Event.validate();
            if (null != err) {
                throw new EventServiceException(err);
            }

            // serialize to XML and create a message
            Message message = new Message(null, AbsEvent.toXml(Event));

            // The publisher's keys and endpoint are reset from the current target account on every
            // send, before sendMessage uses them.
            this.queuePublisherService.setPublicKey(targetAccount.getPublicKey());
            this.queuePublisherService.setPrivateKey(targetAccount.getPrivateKey());
            this.queuePublisherService.setEndpoint(targetAccount.getQueueEndpoint());

            this.queuePublisherService.sendMessage(message);
        }

        /// <summary>
        /// Must run before any uploadObject call; besides the keys, it sets the bucket from the
        /// source account and the default local directories from the directory provider.
        /// </summary>
        public void initStorageClient() {
            Account sourceAccount = this.sap.get();

            storageClientService.setPublicKey(sourceAccount.getPublicKey());
            storageClientService.setPrivateKey(sourceAccount.getPrivateKey());

            // storage service
            storageClientService.setStorageBucket(sourceAccount.getStorageBucket());
            storageClientService.setDefaultLocalSourceDirectory(dirProvider.getSourceDirectory());
            storageClientService.setDefaultLocalTargetDirectory(dirProvider.getTargetDirectory());
        }
    }
}
