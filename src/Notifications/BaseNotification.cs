/*
 * Holds a decoded notification's envelope. apiVersion and type become enums, while body stays a
 * raw JObject that handlers read by name, such as body["method"]. The Order values keep
 * apiVersion, type and body in that order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EncoderDecoder.Notifications
{
    public class BaseNotification
    {
        private JSapiVersion _apiVersion;
        private JStype _type;
        private JObject _body;

        [JsonProperty(Order = 1)]
        public JSapiVersion apiVersion
        {
            get { return _apiVersion; }
            set { _apiVersion = value; }
        }
        [JsonProperty(Order = 2)]
        public JStype type
        {
            get { return _type; }
            set { _type = value; }
        }
        [JsonProperty(Order = 3)]
        public JObject body
        {
            get { return _body; }
            set { _body = value; }
        }
    }
}
