/*
 * Runs the event path between the producer and provider sides end to end on the local file system.
 * Each test builds a queue account, a sender that stores the event's file and publishes the event
 * to a queue, and an event listener that polls that queue and hands each event to a receiver that
 * records it. The publisher, subscriber and storage all take one fresh folder as their root, so
 * the tests share no queue or file state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.garnonex.model;
using com.garnonex.model.Event;
using com.garnonex.model.Event.producer;
using com.garnonex.model.Event.provider;
using com.garnonex.provider;
using com.garnonex.queue.service;
using com.garnonex.service.Event;
using com.garnonex.storage.service;
using Xunit;

namespace Backend.Tests
{
    public class EventServiceTests
    {
        /// <summary>
        /// Keeps every CreateAsset the listener delivers, so the test can assert on exactly what
        /// arrived.
        /// </summary>
        public class ProviderSide : ProviderReceiver
        {
            public List<CreateAsset> Received = new List<CreateAsset>();
            public void receiveEvent(CreateAsset ev) { Received.Add(ev); }
        }

        /// <summary>
        /// Keeps every SubmitAssetTask the listener delivers, for the same kind of assertions on
        /// the producer side.
        /// </summary>
        public class ProducerSide : ProducerReceiver
        {
            public List<SubmitAssetTask> Received = new List<SubmitAssetTask>();
            public void receiveEvent(SubmitAssetTask ev) { Received.Add(ev); }
        }

        /// <summary>
        /// Throws on every event. The test still passes, which shows that checkMessages does not
        /// let the failure escape and does not lose the message.
        /// </summary>
        public class FailingProducerSide : ProducerReceiver
        {
            public void receiveEvent(SubmitAssetTask ev) { throw new InvalidOperationException("not ready"); }
        }

        private static string NewFolder()
        {
            // A new GUID in the name gives each call its own folder, so one test's queue and
            // storage never see another run's messages or files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "garnonex-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static string AccountXml(string queue)
        {
            // The same XML is later used as both the source and the target account. That way the
            // sender publishes to the same queue endpoint the listener reads from.
            var account = new Account();
            account.setPublicKey("pub"); account.setPrivateKey("priv");
            account.setQueueEndpoint(queue); account.setStorageBucket("bucket");
            return Account.toXml(account);
        }

        [Fact]
        public void CreateAssetSentByProducerReachesProviderReceiverWithItsFile()
        {
            string root = NewFolder();
            string queueAccount = AccountXml("provider-queue");
            var context = new ConnectionContext();
            context.setConnectionContextPath(root);
            string source = Path.Combine(root, "page.xml");
            File.WriteAllText(source, "<page/>");
            var storage = new StorageClientService(root);
            var sender = new ProducerSender(context, new SourceAccountProvider(queueAccount), new TargetAccountProvider(queueAccount),
                new QueuePublisherService(root), storage);

            var ev = new CreateAsset();
            ev.setAssetId("asset-1"); ev.setName("page.xml"); ev.setSourceLanguageCode("en-US");
            ev.setTargetLanguageCodes(new[] { "fr-FR" });
            // The file at source is uploaded along with the event. Its content is checked below
            // under assets/asset-1.xml.
            sender.sendEvent(ev, source);

            var receiver = new ProviderSide();
            // The same subscriber instance is kept after the listener has used it, so the queue
            // can be read again below.
            var subscriber = new QueueSubscriberService(root);
            new ProviderEventListener(new SourceAccountProvider(queueAccount), subscriber, receiver).checkMessages(10);

            Assert.Equal("asset-1", Assert.Single(receiver.Received).getAssetId());
            Assert.Equal("<page/>", File.ReadAllText(storage.getObjectPath("assets/asset-1.xml")));
            // An empty second read shows that a handled message is taken off the queue rather than
            // delivered again.
            Assert.Empty(subscriber.receiveMessages(10));
        }

        [Fact]
        public void SubmitAssetTaskSentByProviderReachesProducerReceiverAfterAFailedHandling()
        {
            string root = NewFolder();
            string queueAccount = AccountXml("producer-queue");
            string source = Path.Combine(root, "task.fr.xml");
            File.WriteAllText(source, "<page lang=\"fr\"/>");
            var storage = new StorageClientService(root);
            var sender = new ProviderSender(new ConnectionContext(), new SourceAccountProvider(queueAccount), new TargetAccountProvider(queueAccount),
                new QueuePublisherService(root), storage);

            var ev = new SubmitAssetTask();
            ev.setAssetTaskId("task-1");
            sender.sendEvent(ev, source);

            // This listener's receiver throws. The second listener below still gets the task
            // exactly once, so the message stayed queued after the failed handling.
            new ProducerEventListener(new SourceAccountProvider(queueAccount), new QueueSubscriberService(root), new FailingProducerSide()).checkMessages(10);
            var receiver = new ProducerSide();
            new ProducerEventListener(new SourceAccountProvider(queueAccount), new QueueSubscriberService(root), receiver).checkMessages(10);

            Assert.Equal("task-1", Assert.Single(receiver.Received).getAssetTaskId());
            // Task files are stored under assettasks/ and named by the task id.
            Assert.True(File.Exists(storage.getObjectPath("assettasks/task-1.xml")));
        }

        [Fact]
        public void CreateAssetWithoutFileIsRefusedBeforeAnythingIsQueued()
        {
            string root = NewFolder();
            string queueAccount = AccountXml("empty-queue");
            var sender = new ProducerSender(new ConnectionContext(), new SourceAccountProvider(queueAccount), new TargetAccountProvider(queueAccount),
                new QueuePublisherService(root), new StorageClientService(root));

            // An empty file path makes sendEvent throw EventServiceException.
            Assert.Throws<EventServiceException>(() => sender.sendEvent(new CreateAsset(), ""));
            var subscriber = new QueueSubscriberService(root);
            // The fresh subscriber is pointed at the account's endpoint. Reading nothing from it
            // shows the refused send queued no message.
            subscriber.setEndpoint("empty-queue");
            Assert.Empty(subscriber.receiveMessages(10));
        }
    }
}
