/*
 * Plain Exception subclass with parameterless and message-only constructors.
 */
using System;

namespace com.garnonex.provider {
    public class ProviderException : Exception {

        public ProviderException() : base() {
        }

        public ProviderException(string msg)
            : base(msg) {
        }

    }
}
