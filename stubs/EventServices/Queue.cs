// Replacement for the cloud queue client (com.garnonex.queue): a queue is a folder named by its endpoint
// under a local root, one file a message, received oldest first and deleted on delete.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace com.garnonex.queue.model
{
    public class Message
    {
        private readonly string id;
        private readonly string body;

        public Message(string id, string body) { this.id = id; this.body = body; }

        public string getId() { return id; }

        public string getBody() { return body; }
    }
}

namespace com.garnonex.queue.service
{
    using com.garnonex.queue.model;

    /// <summary>Credentials and endpoint shared by publisher and subscriber; the folder comes from the endpoint.</summary>
    public abstract class QueueService
    {
        private readonly string root;
        private string endpoint;

        /// <summary>The root folder is the app setting GARNONEX_QUEUE_ROOT, else "queues" in the working folder.</summary>
        protected QueueService(string root)
        {
            this.root = root ?? ConfigurationManager.AppSettings["GARNONEX_QUEUE_ROOT"] ?? "queues";
        }

        public void setEndpoint(string endpoint) { this.endpoint = endpoint; }

        public void setPublicKey(string publicKey) { }

        public void setPrivateKey(string privateKey) { }

        protected string Folder()
        {
            if (string.IsNullOrEmpty(endpoint)) throw new InvalidOperationException("No queue endpoint set.");
            string name = new string(endpoint.Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '.' ? c : '_').ToArray());
            return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        }
    }

    public class QueuePublisherService : QueueService
    {
        public QueuePublisherService(string root = null) : base(root) { }

        public void sendMessage(Message message)
        {
            string name = DateTime.UtcNow.Ticks.ToString("D20") + "-" + Guid.NewGuid().ToString("N") + ".msg";
            File.WriteAllText(Path.Combine(Folder(), name), message.getBody(), Encoding.UTF8);
        }
    }

    public class QueueSubscriberService : QueueService
    {
        public QueueSubscriberService(string root = null) : base(root) { }

        public Message[] receiveMessages(int maxMessages)
        {
            return Directory.GetFiles(Folder(), "*.msg").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).Take(maxMessages)
                .Select(f => new Message(Path.GetFileName(f), File.ReadAllText(f, Encoding.UTF8))).ToArray();
        }

        public void deleteMessage(Message message)
        {
            File.Delete(Path.Combine(Folder(), message.getId()));
        }
    }
}
