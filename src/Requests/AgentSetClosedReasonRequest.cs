/*
 * Builds the agentSetClosedReason request and turns it into compact JSON. A caller sets apiVersion
 * and the Body fields, then calls Encode, which writes apiVersion, type and body in that Order.
 * Inside body, method, guid and sendTranscript are always written. closedReasonCode and agentNote
 * appear only when they are non-null.
 */
using Newtonsoft.Json;

namespace EncoderDecoder.Requests
{
    public class AgentSetClosedReasonRequest : BaseRequest
    {
        private JSapiVersion _apiVersion;
        [JsonProperty(Order = 2)] public readonly JStype type = JStype.request;
        private Body _body;

        /// <summary>
        /// Creating the Body here lets callers set body fields straight away, with no null check.
        /// </summary>
        public AgentSetClosedReasonRequest()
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
            /// Json.NET writes this public readonly field, so every encoded body carries this
            /// method name, and callers cannot change it.
            /// </summary>
            public readonly JSmethod method = JSmethod.agentSetClosedReason;
            private long _guid;
            private long? _closedReasonCode;
            private string _agentNote;
            private bool _sendTranscript;

            public long guid
            {
                get { return _guid; }
                set { _guid = value; }
            }
            /// <summary>
            /// Because the type is nullable and nulls are ignored, leaving the code unset omits the
            /// key entirely instead of sending 0.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public long? closedReasonCode
            {
                get { return _closedReasonCode; }
                set { _closedReasonCode = value; }
            }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string agentNote
            {
                get { return _agentNote; }
                set { _agentNote = value; }
            }
            public bool sendTranscript
            {
                get { return _sendTranscript; }
                set { _sendTranscript = value; }
            }
        }


    }
}
