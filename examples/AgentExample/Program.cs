// The library's short example: an agent's part of the chat desktop, one request a line from standard input.
using EncoderDecoder;
using EncoderDecoder.Requests;
using System;
using WebSocketSharp;

namespace AgentExample
{
    public class Program
    {
        /// <summary>
        /// Logger named after Program's type, found by reflection from the running method.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// url and password are kept so that Connect can run again from OnReconnecting with the
        /// same address and credentials.
        /// </summary>
        private static Uri url;
        private static string password;

        public static void Main(string[] args)
        {
            log4net.Config.BasicConfigurator.Configure();
            url = new Uri(args[0]);
            // agentId lives statically on Wsock, and every login that Connect builds copies it
            // from there.
            Wsock.agentId = args[1];
            password = args[2];
            // Handlers are attached before the first connect, so the login answer and any
            // reconnect request are not missed.
            WsockEvent.NotificationReceived += OnNotification;
            WsockEvent.Reconnecting += OnReconnecting;
            Connect();
            string line;
            // Reads until end of input and sends each line on its own; a bad line only logs the
            // usage and the exception.
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    Wsock.Send(Parse(line));
                }
                catch (Exception exc)
                {
                    log.Error("Lines: message <guid> <messageType> <text> | history <guid> <amount> | close <guid> [<code>|-] [<sendTranscript>] [<note>]", exc);
                }
            }
            Wsock.CloseWebSocket(CloseStatusCode.Normal, "End of input");
        }

        private static bool Connect()
        {
            Wsock wsock = new Wsock(url);
            // Waits up to 50 × 100 ms, about 5 s, for the socket to open; returning false tells
            // OnReconnecting to try again.
            for (int i = 0; i < 50 && !Wsock.isOpen; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            if (!Wsock.isOpen)
            {
                return false;
            }
            wsock.StartWebsocketStatusTimedWork();
            AgentLoginRequest login = new AgentLoginRequest();
            login.body.agentId = Wsock.agentId;
            login.body.password = password;
            // The mask goes along with the request; JobTests expects the log to show ***** and
            // never the password.
            Wsock.SendSensitiveData(new JEncoder().Encode(login), login, "*****");
            return true;
        }

        private static void OnNotification(NotificationEvent notificationEvent)
        {
            // Login counts as done only when the server's agentLogin notification arrives, not
            // when the request is sent.
            if ((string)notificationEvent.Notification.body["method"] == JSmethod.agentLogin.ToString())
            {
                Wsock.loggedIn = true;
            }
        }

        private static void OnReconnecting()
        {
            Wsock.isReconnecting = true;
            // Each failed try costs up to 5 s in Connect plus 3 s here, so attempts come about
            // every 8 s; isReconnecting stays true throughout.
            while (!Connect())
            {
                System.Threading.Thread.Sleep(3000);
            }
            Wsock.isReconnecting = false;
        }

        private static IBaseRequest Parse(string line)
        {
            // At most five fields, so the close note keeps its spaces. Every command needs a
            // numeric f[1], so a short line throws and Main logs it.
            string[] f = line.Split(new[] { ' ' }, 5);
            long guid = long.Parse(f[1]);
            if (f[0] == "message")
            {
                NewMessageRequest request = new NewMessageRequest();
                request.body.guid = guid;
                request.body.messageType = (JSmessageType)Enum.Parse(typeof(JSmessageType), f[2]);
                // Splitting again into four keeps everything after the type: "message 42 text hi
                // there" gives "hi there".
                request.body.message = line.Split(new[] { ' ' }, 4)[3];
                return request;
            }
            if (f[0] == "history")
            {
                ReadCustomerHistoryRequest request = new ReadCustomerHistoryRequest();
                request.body.guid = guid;
                request.body.amount = int.Parse(f[2]);
                return request;
            }
            if (f[0] != "close")
            {
                throw new FormatException(line);
            }
            AgentSetClosedReasonRequest close = new AgentSetClosedReasonRequest();
            close.body.guid = guid;
            // A "-" or a missing third field leaves the code null. For example, "close 42 - true
            // left early" gives no code, sendTranscript true and the note "left early".
            close.body.closedReasonCode = f.Length > 2 && f[2] != "-" ? long.Parse(f[2]) : (long?)null;
            close.body.sendTranscript = f.Length > 3 && bool.Parse(f[3]);
            close.body.agentNote = f.Length > 4 ? f[4] : null;
            return close;
        }
    }
}
