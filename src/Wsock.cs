/*
 * Wraps one shared WebSocket connection. The constructor connects asynchronously, and the open,
 * message, error and close callbacks update static state, decode incoming JSON and pass it on
 * through WsockEvent. The static Send methods log every outgoing message except agentData traffic.
 * A 3-second timer pings the server and is stopped on close or error. After an abnormal close
 * while loggedIn is set, a reconnect is requested unless isReconnecting shows one is already under
 * way.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Sockets;
using WebSocketSharp;

namespace EncoderDecoder
{
    public class Wsock
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The socket is static, so every static Send goes to the socket of the most recently
        /// constructed Wsock.
        /// </summary>
        private static WebSocket ws;
        private JDecoder jdecode;
        public static bool isOpen = false;
        /// <summary>
        /// OnClose reads loggedIn to decide whether an abnormal close should trigger a reconnect.
        /// </summary>
        public static bool loggedIn = false;
        public static bool isReconnecting = false;
        private WsockEvent wsockEvent;
        public static string agentId;
        public delegate void mmConnectionState(bool state);
        public static event mmConnectionState MMConnectionStateChanged;
        private System.Timers.Timer websocketStatusTimer;

        public Wsock(Uri URL)
        {
            jdecode = new JDecoder();
            ws = new WebSocket(URL.ToString());
            ws.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12;
            ws.Log.Level = LogLevel.Info;
            ws.Log.File = @"C:\Logs\ws.log";
            ws.OnOpen += new EventHandler(OnOpen);
            ws.OnMessage += new EventHandler<MessageEventArgs>(OnMessage);
            ws.OnError += new EventHandler<ErrorEventArgs>(OnError);
            ws.OnClose += new EventHandler<CloseEventArgs>(OnClose);
            // The handlers are attached before ConnectAsync, so an early open or failure still
            // reaches OnOpen, OnError or OnClose.
            ws.ConnectAsync();
            ws.WaitTime = new TimeSpan(0, 0, 2);
           
            wsockEvent = new WsockEvent();
        }
        public void OnOpen(Object sender, EventArgs e)
        {
            isOpen = true;
            log.Info("Websocket Connection Opened");
            MMConnectionStateChanged?.Invoke(true);
        }
        public void OnClose(Object sender, CloseEventArgs e)
        {
            isOpen = false;
            MMConnectionStateChanged?.Invoke(false);
            log.Info("Websocket Connection Closed:");
            log.Info(" > Reason: " + e.Reason);
            log.Info(" > Code: " + e.Code);
            log.Info(" > WasClean: " + e.WasClean);
            // The status timer is stopped so it does not keep pinging a closed socket.
            StopWebsocketStatusTimedWork();
            // A close caused by a failed connect attempt is only logged at debug level and never
            // requests another reconnect from here.
            if(e.Reason.Contains("An exception has occurred while connecting"))
            {
                log.Debug("Reconnecting error - An exception has occurred while connecting");
            }
            else
            {
                // Example: the server drops the link with a non-Normal code while loggedIn is true
                // and isReconnecting is false, so TryReconnect runs once. A Normal close, or one
                // after CloseWebSocket, does not reconnect.
                if (e.Code != (ushort)CloseStatusCode.Normal && loggedIn)
                {
                    log.Info("Reconnecting due to non clean close and previously logged in");
                    if (!isReconnecting)
                    {
                        log.Info("Firing reconnecting event");
                        wsockEvent.TryReconnect();
                    }
                    else
                    {
                        log.Info("Not firing event as already reconnecting");
                    }
                }
                if (e.Code != (ushort)CloseStatusCode.Normal && !loggedIn)
                {
                    log.Info("Not reconnecting due to non clean close but previously not logged in");
                }
            }
        }
        public void OnError(Object sender, ErrorEventArgs e)
        {
            StopWebsocketStatusTimedWork();
            if (e.Message.Contains("An exception has occurred while connecting"))
            {
                log.Debug("Reconnecting error - An exception has occurred while connecting");
            }
            else
            {
                log.Info("Websocket Connection Errored:");
                log.Info(" > Message: " + e.Message);
                log.Info(" > Exception: " + e.Exception);
            }
        }
        public void OnMessage(Object sender, MessageEventArgs e)
        {
            // JObject.Parse throws on text that is not a JSON object, so a malformed frame ends
            // the handler before decoding.
            JObject json = JObject.Parse(e.Data);
            String formattedJson = json.ToString(Newtonsoft.Json.Formatting.Indented);
            NotificationEvent notificationEvent = new NotificationEvent();
            notificationEvent.Notification = jdecode.Decode(e.Data);
            // AgentDataNotification messages are not logged but are still passed to CreateEvent.
            if(!notificationEvent.Notification.GetType().Name.Equals("AgentDataNotification"))
            { 
                ws.Log.Info(" <<< WebSocket Message Received >>> " + agentId);
                ws.Log.Info(formattedJson);

                log.Info(" <<< WebSocket Message Received:" + e.Data);
                log.Info(" *** Type is:" + notificationEvent.Notification.GetType().Name);
            }
            wsockEvent.CreateEvent(notificationEvent);
        }
        private static void Send(String msg)
        {
            ws.Send(msg);
            // The message is already sent before it is parsed here for the indented log copy.
            JObject json = JObject.Parse(msg);
            String formattedJson = json.ToString(Newtonsoft.Json.Formatting.Indented);
            if(!msg.Contains("agentData"))
            { 
                ws.Log.Info(" <<< WebSocket Message Sent >>> " + agentId);
                ws.Log.Info(formattedJson);
                log.Info(" >>> WebSocket Message Sent:" + msg);
            }
        }

        public static void Send(Requests.IBaseRequest requestObject)
        {
            JEncoder jenc = new JEncoder();
            String msg = jenc.Encode(requestObject);
            Send(msg);
        }

        /// <summary>
        /// msg is sent as given, and only the log copy is rebuilt. For an AgentLoginRequest, the
        /// password on the passed object is overwritten with replaceWith, so the caller's object no
        /// longer holds it afterwards. For other request types the logged text is empty.
        /// </summary>
        public static void SendSensitiveData(String msg, Requests.IBaseRequest objectToClean, String replaceWith)
        {
            ws.Send(msg);
            String logObject = "";

            Requests.AgentLoginRequest alr = objectToClean as Requests.AgentLoginRequest;
            if(alr != null)
            {
                alr.body.password = replaceWith;
                JEncoder jenc = new JEncoder();
                logObject = jenc.Encode(objectToClean);
            }

            log.Info(" >>> WebSocket Message Sent:" + logObject);
        }

        public static void CloseWebSocket(CloseStatusCode code, String reason)
        {
            isOpen = false;
            // loggedIn is cleared before Close so the resulting OnClose does not treat this close
            // as needing a reconnect.
            loggedIn = false;
            ws.Close(code, reason);
            log.Info("Websocket Connection Closed Expicitly:");
            log.Info(" > Reason: " + reason);
            log.Info(" > Code: " + code);
        }


        public static bool CheckConnectionAlive()
        {
            // Ping returns whether the server answered, but the timer tick ignores this result.
            return ws.Ping();
        }

        public void StartWebsocketStatusTimedWork()
        {
            log.Info("Starting subscription to websocket status check");
            try
            {
                websocketStatusTimer = new System.Timers.Timer(3000);
                websocketStatusTimer.Enabled = true;
                websocketStatusTimer.Elapsed += WebsocketStatusTimerTick;//Elapsed event is raised at a multiple of Interval on System.Timers.Timer.
                websocketStatusTimer.Start();
                log.Info("Finished subscription to websocket status check");
            }
            catch (Exception exc)
            {
                log.Error("Exception in StartWebsocketStatusTimedWork", exc);
            }
        }

        public void StopWebsocketStatusTimedWork()
        {
            if (websocketStatusTimer != null)
            {
                if (websocketStatusTimer.Enabled)
                {
                    log.Info("Stopping subscription to websocket status check");
                    websocketStatusTimer.Stop();
                }
            }
        }

        /// <summary>
        /// The tick stops the timer while pinging and restarts it afterwards, so a slow ping cannot
        /// overlap the next tick. The lock keeps two ticks from pinging at once, and the Enabled
        /// check skips a tick that fires after the timer was stopped.
        /// </summary>
        private void WebsocketStatusTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                lock (websocketStatusTimer)
                {
                    if (websocketStatusTimer.Enabled)
                    {
                        websocketStatusTimer.Stop();
                        CheckConnectionAlive();
                        websocketStatusTimer.Start();
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error("An exception occured in WebsocketStatusTimerTick", exc);
            }
        }
    }
}
