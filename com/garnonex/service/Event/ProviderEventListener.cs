/*
 * Polls a message queue with credentials from the source account and hands each message's event to
 * a receiver object. checkMessages fetches the account, configures the subscriber service and
 * fetches a batch. It then processes the messages one after another and deletes each one only once
 * it was handled. handleMessage does the per-message dispatch, so the receiver needs one public
 * method per event type it wants to get.
 */
using System;
using com.garnonex.model.Event;
using System.Reflection;
using com.garnonex.queue.model;
using System.Threading;
using com.garnonex.service.Event.stubs;
using com.garnonex.queue.service;
using com.garnonex.provider;

namespace com.garnonex.service.Event {
    public class ProviderEventListener : EventListener {
        private SourceAccountProvider sap;

        private QueueSubscriberService queueSubscriberService = null;
        private ProviderReceiver receiver = null;

        public ProviderEventListener(SourceAccountProvider sap, QueueSubscriberService queueSubscriberService, ProviderReceiver providerReceiver) {
            this.sap = sap;
            this.queueSubscriberService = queueSubscriberService;
            this.receiver = providerReceiver;
        }

        /// <summary>
        /// The account is fetched on every call, so the keys and endpoint follow any change in the
        /// provider between polls; a null account makes these calls throw before anything is
        /// received.
        /// </summary>
        public void checkMessages(int maxMessages) {
            Account account = sap.get();
            this.queueSubscriberService.setPublicKey(account.getPublicKey());
            this.queueSubscriberService.setPrivateKey(account.getPrivateKey());
            this.queueSubscriberService.setEndpoint(account.getQueueEndpoint());

            Message[] messages = queueSubscriberService.receiveMessages(maxMessages);

            if (messages.Length != 0) {
                foreach (Message message in messages) {
                    try {
                        this.handleMessage(message);
                        queueSubscriberService.deleteMessage(message);
                    } catch (Exception e) {
                        Console.Error.WriteLine(e);
                    }
                    try {
                        // The pause follows every message, whether it was handled or not, so a
                        // batch of 10 takes at least 50 seconds.
                        Thread.Sleep(5000);
                    } catch (Exception /*ignore*/) {
                        // ignore
                    }
                }
            }
        }

        private void handleMessage(Message message) {

            // The body is parsed as XML into an event, and the receiver's methods are scanned by
            // reflection for the one that takes the event's type.
            IEvent theEvent = AbsEvent.fromXml(message.getBody());

            MethodInfo[] methods = this.receiver.GetType().GetMethods();
            foreach (MethodInfo method in methods) {
                ParameterInfo[] parameters = method.GetParameters();
                // The parameter type must equal the event's runtime type exactly, so a method
                // taking a base type or interface is never chosen. If nothing matches, the call
                // returns normally and the message is deleted unhandled. The first match in
                // GetMethods order wins.
                if (parameters.Length == 1 && parameters[0].ParameterType == theEvent.GetType()) {
                    Object[] mParams = new Object[1];
                    mParams[0] = theEvent;
                    // Exceptions thrown by the receiver reach checkMessages, which logs them and
                    // leaves the message on the queue.
                    method.Invoke(this.receiver, mParams);
                    break;
                }
            }
        }

    }

}
