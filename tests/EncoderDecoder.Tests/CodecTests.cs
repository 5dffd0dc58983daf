/*
 * Checks both directions of the codec without a socket: each request's exact JSON text, and which
 * notification class JDecoder picks from the body's method.
 */
using EncoderDecoder.Notifications;
using EncoderDecoder.Requests;
using Xunit;

namespace EncoderDecoder.Tests
{
    public class CodecTests
    {
        [Fact]
        public void EachRequestEncodesToItsJson()
        {
            NewMessageRequest message = new NewMessageRequest();
            message.body.guid = 42;
            message.body.message = "hi";
            // messageType and apiVersion are never set here, yet they encode as text and v1, each
            // enum's first and only member.
            Assert.Equal("{\"apiVersion\":\"v1\",\"type\":\"request\",\"body\":{\"method\":\"newMessage\",\"guid\":42,\"message\":\"hi\",\"messageType\":\"text\"}}", new JEncoder().Encode(message));

            ReadCustomerHistoryRequest history = new ReadCustomerHistoryRequest();
            history.body.guid = 42;
            history.body.amount = 5;
            Assert.Equal("{\"apiVersion\":\"v1\",\"type\":\"request\",\"body\":{\"method\":\"customerHistory\",\"guid\":42,\"amount\":5}}", new JEncoder().Encode(history));

            AgentLoginRequest login = new AgentLoginRequest();
            login.body.agentId = "a1";
            login.body.password = "pw";
            Assert.Equal("{\"apiVersion\":\"v1\",\"type\":\"request\",\"body\":{\"method\":\"agentLogin\",\"agentId\":\"a1\",\"password\":\"pw\"}}", new JEncoder().Encode(login));

            AgentSetClosedReasonRequest close = new AgentSetClosedReasonRequest();
            close.body.guid = 42;
            // With only guid set, the expected text leaves out the null closedReasonCode and
            // agentNote but writes the bool sendTranscript as false.
            Assert.Equal("{\"apiVersion\":\"v1\",\"type\":\"request\",\"body\":{\"method\":\"agentSetClosedReason\",\"guid\":42,\"sendTranscript\":false}}", new JEncoder().Encode(close));
            close.body.closedReasonCode = 3;
            close.body.agentNote = "done";
            close.body.sendTranscript = true;
            // The set values sit between guid and sendTranscript whatever order they were assigned
            // in, so the class fixes the JSON order.
            Assert.Equal("{\"apiVersion\":\"v1\",\"type\":\"request\",\"body\":{\"method\":\"agentSetClosedReason\",\"guid\":42,\"closedReasonCode\":3,\"agentNote\":\"done\",\"sendTranscript\":true}}", new JEncoder().Encode(close));
        }

        [Fact]
        public void AgentDataDecodesToItsOwnClassAndOtherMethodsToThePlainOne()
        {
            // Only body.method decides the class; the chats array stays inside the body JObject.
            BaseNotification data = new JDecoder().Decode("{\"apiVersion\":\"v1\",\"type\":\"notification\",\"body\":{\"method\":\"agentData\",\"chats\":[1]}}");
            Assert.IsType<AgentDataNotification>(data);

            BaseNotification message = new JDecoder().Decode("{\"apiVersion\":\"v1\",\"type\":\"notification\",\"body\":{\"method\":\"newMessage\",\"guid\":42,\"message\":\"hi\"}}");
            Assert.IsType<BaseNotification>(message);
            Assert.Equal(JStype.notification, message.type);
            // The body stays a JObject, so its values are read by casting its tokens.
            Assert.Equal(42, (long)message.body["guid"]);
            Assert.Equal("hi", (string)message.body["message"]);
        }
    }
}
