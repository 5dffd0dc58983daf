/*
 * JDecoder picks this type for agentData; it adds nothing to BaseNotification.
 */
namespace EncoderDecoder.Notifications
{
    public class AgentDataNotification : BaseNotification
    {
    }
}
