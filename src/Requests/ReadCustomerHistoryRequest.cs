/*
 * Builds a customerHistory request whose body carries a guid and an integer amount. Encode writes
 * apiVersion, type and body in that Order as single-line JSON.
 */
using Newtonsoft.Json;

namespace EncoderDecoder.Requests
{
    public class ReadCustomerHistoryRequest : BaseRequest
    {
        private JSapiVersion _apiVersion;
        [JsonProperty(Order = 2)] public readonly JStype type = JStype.request;
        private Body _body;

        /// <summary>
        /// Body is created up front, so even a fresh request encodes with a body object rather than
        /// null.
        /// </summary>
        public ReadCustomerHistoryRequest()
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
            public readonly JSmethod method = JSmethod.customerHistory;
            /// <summary>
            /// Neither guid nor amount is nullable, so an unset body still encodes both of them as
            /// 0.
            /// </summary>
            private long _guid;
            private int _amount;

            public long guid
            {
                get { return _guid; }
                set { _guid = value; }
            }   
            public int amount
            {
                get { return _amount; }
                set { _amount = value; }
            }
        }
    }
}
