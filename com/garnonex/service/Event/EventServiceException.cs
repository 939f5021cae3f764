/*
 * Signals a validation or attachment-rule failure from the senders.
 */
using System;

namespace com.garnonex.service.Event {
    public class EventServiceException : Exception {
        public EventServiceException() : base() {}

        public EventServiceException(string msg) : base(msg) {}
    }
}
