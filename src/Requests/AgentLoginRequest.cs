/*
 * Builds the agentLogin request and serializes it with Json.NET into one compact line: apiVersion,
 * type and body in that order. The body carries method, agentId and password.
 */
using Newtonsoft.Json;

namespace EncoderDecoder.Requests
{
    public class AgentLoginRequest : BaseRequest
    {
        /// <summary>
        /// Holds v1, the enum's first and only member, unless something sets it.
        /// </summary>
        private JSapiVersion _apiVersion;
        /// <summary>
        /// Even as a readonly public field this is serialized, and it is always "request".
        /// </summary>
        [JsonProperty(Order = 2)] public readonly JStype type = JStype.request;
        private Body _body;

        public AgentLoginRequest()
        {
            // The body is created here so callers can fill login.body straight after construction.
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
            /// Fixed for this class, so every encoded login names agentLogin as its method.
            /// </summary>
            public readonly JSmethod method = JSmethod.agentLogin;
            private string _agentId;
            private string _password;

            public string agentId
            {
                get { return _agentId; }
                set { _agentId = value; }
            }

            public string password
            {
                get { return _password; }
                set { _password = value; }
            }
        }
    }
}
