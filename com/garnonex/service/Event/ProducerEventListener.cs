/*
 * Pulls messages from the source account's own queue, turns each body back into an event and hands
 * it to the matching method of a ProducerReceiver. A message is deleted only after its handler
 * returns. If parsing, dispatch or deletion throws, the error is written to standard error and the
 * message is not deleted. The listener pauses five seconds after every message, whatever the
 * outcome.
 */
using System;
using System.Reflection;
using com.garnonex.model.Event;
using com.garnonex.provider;
using com.garnonex.queue.service;
using com.garnonex.queue.model;

namespace com.garnonex.service.Event {
    // Listener specifically implemented for Producer
    public class ProducerEventListener : EventListener {
        private SourceAccountProvider sap;
        private QueueSubscriberService queueSubscriberService;
        private ProducerReceiver receiver;

        public ProducerEventListener(SourceAccountProvider sap, QueueSubscriberService queueSubscriberService, ProducerReceiver producerReceiver) {
            this.sap = sap;
            this.queueSubscriberService = queueSubscriberService;
            this.receiver = producerReceiver;
        }

        public void checkMessages(int maxMessages) {
            Account sourceAccount = this.sap.get();

            this.queueSubscriberService.setPublicKey(sourceAccount.getPublicKey());
            this.queueSubscriberService.setPrivateKey(sourceAccount.getPrivateKey());
            this.queueSubscriberService.setEndpoint(sourceAccount.getQueueEndpoint());

            Message[] messages = this.queueSubscriberService.receiveMessages(maxMessages);
            if (messages.Length > 0) {
                foreach (Message message in messages) {
                    try {
                        this.handleMessage(message);
                        this.queueSubscriberService.deleteMessage(message);
                    } catch (Exception e) {
                        Console.Error.WriteLine(e);
                    }
                    try {
                        System.Threading.Thread.Sleep(5000);
                    } catch (Exception) { }
                }
            }
        }

		private void handleMessage(Message message){
			IEvent ev = AbsEvent.fromXml(message.getBody());
			
			// Dispatch picks the first public method, in GetMethods order, that has exactly one
			// parameter whose type equals the event's runtime type; a parameter declared as a base
			// type or interface does not match.
			MethodInfo[] methodInfos = receiver.GetType().GetMethods();
			foreach (MethodInfo methodInfo in methodInfos){
				ParameterInfo[] parInfos = methodInfo.GetParameters();
				if(parInfos.Length == 1 && parInfos[0].ParameterType == ev.GetType()){
					Object[] parameters = new Object[1];
					parameters[0] = ev;
					methodInfo.Invoke(receiver, parameters);
					// If no method matches, nothing is invoked and checkMessages still deletes the
					// message; an exception from the handler arrives wrapped by Invoke and is
					// caught there.
					break;
				}
			}	
		}
    }
}
