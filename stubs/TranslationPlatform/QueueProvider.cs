// Stand-in for a translation provider on the platform's event queue (not the platform's code): it
// listens with the event API's ProviderEventListener and answers each asset it is sent, per target
// language, by accepting the task and submitting the asset's own file as the translation.
using System.IO;
using com.garnonex.model;
using com.garnonex.model.Event.producer;
using com.garnonex.model.Event.provider;
using com.garnonex.provider;
using com.garnonex.queue.service;
using com.garnonex.service.Event;
using com.garnonex.storage.service;

namespace TranslationPlatform
{
    public class QueueProvider : ProviderReceiver
    {
        private readonly string _providerAccountXml;
        private readonly string _producerAccountXml;

        /// <summary>The provider's own account (its queue) and the producer's account it answers.</summary>
        public QueueProvider(string providerAccountXml, string producerAccountXml)
        {
            _providerAccountXml = providerAccountXml;
            _producerAccountXml = producerAccountXml;
        }

        public void CheckMessages(int maxMessages)
        {
            new ProviderEventListener(new SourceAccountProvider(_providerAccountXml), new QueueSubscriberService(), this).checkMessages(maxMessages);
        }

        public void receiveEvent(CreateAsset asset)
        {
            var producer = new TargetAccountProvider(_producerAccountXml);
            var assets = new StorageClientService();
            assets.setStorageBucket(producer.get().getStorageBucket());
            var file = File.ReadAllBytes(assets.getObjectPath("assets/" + asset.getAssetId() + "." + asset.getFileExt()));
            var sender = new ProviderSender(new ConnectionContext(), new SourceAccountProvider(_providerAccountXml), producer,
                new QueuePublisherService(), new StorageClientService());
            foreach (var language in asset.getTargetLanguageCodes())
            {
                var taskId = asset.getAssetId() + "-" + language;
                var accepted = new AcceptAssetTask();
                accepted.setAssetTaskId(taskId);
                accepted.setAssetTaskNativeId(asset.getAssetNativeId());
                sender.sendEvent(accepted);
                var submitted = new SubmitAssetTask();
                submitted.setAssetTaskId(taskId);
                submitted.setFileExt(asset.getFileExt());
                sender.sendEvent(submitted, asset.getFileExt(), file);
            }
        }
    }
}
