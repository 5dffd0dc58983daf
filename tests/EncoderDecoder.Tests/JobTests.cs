/*
 * Runs the library end to end over TLS against ChatServer, with a fresh server on a free loopback
 * port and a fresh connection for each test. Wsock and WsockEvent keep static state, so the
 * constructor subscribes handlers and connects, Dispose unsubscribes, closes and resets loggedIn,
 * and the assembly attribute turns off parallel tests. Notification bodies are handed to the test
 * thread through a blocking collection.
 */
using EncoderDecoder.Requests;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EncoderDecoder.Tests
{
    // Each job through Wsock, as a caller joins it, against the chat server's stand-in.
    public class JobTests : IDisposable
    {
        /// <summary>
        /// One static appender collects the log of every test in the run, not only the current one.
        /// </summary>
        private static readonly log4net.Appender.MemoryAppender appender = new log4net.Appender.MemoryAppender();
        /// <summary>
        /// The notification handler adds to this, and Answer takes from it in arrival order.
        /// </summary>
        private readonly BlockingCollection<JObject> bodies = new BlockingCollection<JObject>();
        private readonly ConcurrentQueue<bool> states = new ConcurrentQueue<bool>();
        private WebSocketServer server;
        /// <summary>
        /// Incremented with Interlocked because Reconnecting runs on whichever thread calls
        /// TryReconnect.
        /// </summary>
        private int reconnects;

        static JobTests()
        {
            log4net.Config.BasicConfigurator.Configure(appender);
        }

        public JobTests()
        {
            WsockEvent.NotificationReceived += OnNotification;
            WsockEvent.Reconnecting += OnReconnecting;
            // Subscribed before Connect, so this test's opening is the first value recorded.
            Wsock.MMConnectionStateChanged += states.Enqueue;
            Connect();
        }

        public void Dispose()
        {
            WsockEvent.NotificationReceived -= OnNotification;
            WsockEvent.Reconnecting -= OnReconnecting;
            Wsock.MMConnectionStateChanged -= states.Enqueue;
            // A test may already have closed or dropped the connection, and then no close is sent.
            if (Wsock.isOpen)
            {
                Wsock.CloseWebSocket(CloseStatusCode.Normal, "Test over");
            }
            // loggedIn is static; without this reset, a login in one test would make the next
            // test's dropped connection raise Reconnecting.
            Wsock.loggedIn = false;
            server.Stop();
        }

        [Fact]
        public void LogInHandsTheAnswerOnAndLogsOnlyTheMask()
        {
            LogIn("agent7");
            string log = string.Join("\n", appender.GetEvents().Select(e => e.RenderedMessage));
            // The log must hold the mask given to SendSensitiveData in place of the password and
            // must never hold the password itself.
            Assert.Contains("\"password\":\"*****\"", log);
            Assert.DoesNotContain("s3cret", log);
        }

        [Fact]
        public void HistoryHoldsTheLastAmountOfMessagesSent()
        {
            LogIn("agent1");
            foreach (string text in new[] { "one", "two", "three" })
            {
                NewMessageRequest message = new NewMessageRequest();
                message.body.guid = 11;
                message.body.message = text;
                Wsock.Send(message);
                Assert.Equal(text, (string)Answer("newMessage")["message"]);
            }
            ReadCustomerHistoryRequest history = new ReadCustomerHistoryRequest();
            history.body.guid = 11;
            history.body.amount = 2;
            Wsock.Send(history);
            // With three messages stored and amount 2, ChatServer skips 3 − 2 = 1 message and
            // returns the last two.
            Assert.Equal(new[] { "two", "three" }, Answer("customerHistory")["messages"].Select(m => (string)m["message"]));
        }

        [Fact]
        public void ClosingAChatAnswersTheReasonAndDropsItFromAgentData()
        {
            LogIn("agent2");
            foreach (long guid in new long[] { 21, 22 })
            {
                NewMessageRequest message = new NewMessageRequest();
                message.body.guid = guid;
                // The answers to these two messages are not awaited; Answer skips over them later.
                Wsock.Send(message);
            }
            AgentSetClosedReasonRequest close = new AgentSetClosedReasonRequest();
            close.body.guid = 21;
            close.body.closedReasonCode = 3;
            close.body.agentNote = "resolved";
            Wsock.Send(close);
            JObject answer = Answer("agentSetClosedReason");
            Assert.Equal(3, (long)answer["closedReasonCode"]);
            Assert.Equal("resolved", (string)answer["agentNote"]);
            // Looking for the close answer, Answer dropped the login's agentData (no chats) and
            // both newMessage answers. This agentData is therefore the one sent after the close:
            // 21 is removed and 22 is left.
            Assert.Equal(new long[] { 22 }, Answer("agentData")["chats"].Select(c => (long)c));
        }

        [Fact]
        public void ADroppedConnectionRaisesReconnectOnlyWhenLoggedIn()
        {
            server.Stop();
            Until(() => !Wsock.isOpen);
            // The pause gives a late Reconnecting time to show up before the count is checked.
            Thread.Sleep(500);
            Assert.Equal(0, reconnects);

            // Connect replaces server, so Dispose stops this second one. loggedIn is set by hand
            // rather than through a login.
            Connect();
            Wsock.loggedIn = true;
            server.Stop();
            Until(() => reconnects == 1);
        }

        [Fact]
        public void ConnectionStateIsTrueOnceOpenAndFalseAfterClose()
        {
            // The constructor's connection has already reported true, once.
            Assert.Equal(new[] { true }, states);
            Wsock.CloseWebSocket(CloseStatusCode.Normal, "Agent signed out");
            // The close is reported asynchronously, so the test polls for the second value.
            Until(() => states.Count == 2);
            Assert.Equal(new[] { true, false }, states);
        }

        private void Connect()
        {
            // Port 0 lets the system pick a free port, which is read and then released for
            // ChatServer.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = ChatServer.ChatServer.Start(port);
            // The new Wsock is not kept; the tests reach the connection only through Wsock's
            // static members.
            new Wsock(new Uri("wss://127.0.0.1:" + port + "/"));
            Until(() => Wsock.isOpen);
        }

        private void LogIn(string agentId)
        {
            AgentLoginRequest login = new AgentLoginRequest();
            login.body.agentId = agentId;
            login.body.password = "s3cret";
            Wsock.SendSensitiveData(new JEncoder().Encode(login), login, "*****");
            // ChatServer's agentLogin answer echoes the agentId that was sent.
            Assert.Equal(agentId, (string)Answer("agentLogin")["agentId"]);
        }

        private JObject Answer(string method)
        {
            JObject body;
            // Each take waits up to 5000 ms. Bodies of other methods are taken and dropped, so a
            // later call cannot see them.
            while (bodies.TryTake(out body, 5000))
            {
                if ((string)body["method"] == method)
                {
                    return body;
                }
            }
            // Reached only after 5 s with no body at all; a steady stream of other methods keeps
            // the loop going.
            throw new TimeoutException("No " + method + " answer");
        }

        private void OnNotification(NotificationEvent notificationEvent)
        {
            bodies.Add(notificationEvent.Notification.body);
        }

        private void OnReconnecting()
        {
            Interlocked.Increment(ref reconnects);
        }

        /// <summary>
        /// Polls up to 100 times, 50 ms apart, then asserts, so a condition still false after about
        /// 5 s fails the test.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}
