/*
 * Turns a notification's JSON text into an object, giving AgentDataNotification when body.method
 * is agentData and BaseNotification for any other method.
 */
using Newtonsoft.Json.Linq;

namespace EncoderDecoder
{
    public class JDecoder
    {
        public Notifications.BaseNotification Decode(string msg)
        {
            JObject json = JObject.Parse(msg);
            if ((string)json["body"]["method"] == JSmethod.agentData.ToString())
            {
                return json.ToObject<Notifications.AgentDataNotification>();
            }
            return json.ToObject<Notifications.BaseNotification>();
        }
    }
}
