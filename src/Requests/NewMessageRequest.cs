/*
 * Builds a newMessage request that carries a message text and its JSmessageType for a given guid.
 * Encode writes apiVersion, type and body in that Order as single-line JSON. Every body field is
 * written here, so a null message is serialized as JSON null rather than left out.
 */
using Newtonsoft.Json;

namespace EncoderDecoder.Requests
{
    public class NewMessageRequest : BaseRequest
    {
        private JSapiVersion _apiVersion;
        [JsonProperty(Order = 2)] public readonly JStype type = JStype.request;
        private Body _body;

        /// <summary>
        /// The constructor fills body so callers can assign body.guid, body.message and
        /// body.messageType directly.
        /// </summary>
        public NewMessageRequest()
        {
            body = new Body();
        }

        [JsonProperty(Order = 1)]
        public JSapiVersion apiVersion
        {
            get { return _apiVersion; }
            set { _apiVersion = value; }
        }
        [JsonProperty(Order = 3)]
        public Body body
        {
            get { return _body; }
            set { _body = value; }
        }

        public override string Encode()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.None);
        }

        public class Body
        {
            /// <summary>
            /// Only public members are serialized; the private backing fields below never appear in
            /// the JSON.
            /// </summary>
            public readonly JSmethod method = JSmethod.newMessage;
            private long _guid;
            private string _message;
            private JSmessageType _messageType;

            public long guid
            {
                get { return _guid; }
                set { _guid = value; }
            }

            public string message
            {
                get { return _message; }
                set { _message = value; }
            }

            public JSmessageType messageType
            {
                get { return _messageType; }
                set { _messageType = value; }
            }
        }
    }
}
