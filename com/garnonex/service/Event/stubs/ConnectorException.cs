/*
 * Exception with an optional message and a connector type string that callers can set after
 * construction and read back; the connector type stays null unless setConnectorType is called.
 */
using System;

namespace com.garnonex.service.Event.stubs {
    public class ConnectorException : Exception {

        private string connectorType;

        public ConnectorException() : base() {
        }

        public ConnectorException(string message) : base(message) {
        }

        public void setConnectorType(string connectorType) {
            this.connectorType = connectorType;
        }

        public string getConnectorType() {
            return this.connectorType;
        }

    }
}
