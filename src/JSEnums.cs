/*
 * These are the protocol's wire values. StringEnumConverter writes each one as its member name, so
 * JSmethod.agentLogin appears in JSON as "agentLogin".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EncoderDecoder
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum JSapiVersion { v1 }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum JStype { request, notification }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum JSmethod { agentLogin, agentData, newMessage, customerHistory, agentSetClosedReason }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum JSmessageType { text }
}
