// Stand-in for the contact centre's chat server, which can't be had here: it keeps the agents'
// chats in memory for as long as it runs and answers each request with a notification of its method.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace ChatServer
{
    public class ChatServer : WebSocketBehavior
    {
        private Dictionary<long, List<JToken>> _chats;
        private Dictionary<long, string> _openChats;
        private string _agentId;

        public static WebSocketServer Start(int port)
        {
            Dictionary<long, List<JToken>> chats = new Dictionary<long, List<JToken>>();
            Dictionary<long, string> openChats = new Dictionary<long, string>();
            WebSocketServer server = new WebSocketServer(System.Net.IPAddress.Loopback, port, true);
            server.SslConfiguration.ServerCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(
                System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.pfx"), "");
            server.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            server.AddWebSocketService<ChatServer>("/", behavior =>
            {
                behavior._chats = chats;
                behavior._openChats = openChats;
            });
            server.Start();
            return server;
        }

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Chat server stand-in listening on wss://127.0.0.1:" + args[0] + "/ until it is stopped");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            Console.WriteLine(e.Data);
            JObject request = JObject.Parse(e.Data);
            JObject body = (JObject)request["body"];
            string method = (string)body["method"];
            long guid = (long?)body["guid"] ?? 0;
            lock (_chats)
            {
                switch (method)
                {
                    case "agentLogin":
                        _agentId = (string)body["agentId"];
                        Answer(request, new JObject { { "method", method }, { "agentId", _agentId } });
                        AgentData(request);
                        break;
                    case "newMessage":
                        if (!_chats.ContainsKey(guid))
                        {
                            _chats[guid] = new List<JToken>();
                            _openChats[guid] = _agentId;
                        }
                        _chats[guid].Add(new JObject { { "message", body["message"] }, { "messageType", body["messageType"] } });
                        Answer(request, body);
                        break;
                    case "customerHistory":
                        List<JToken> messages = _chats.ContainsKey(guid) ? _chats[guid] : new List<JToken>();
                        int amount = (int)body["amount"];
                        Answer(request, new JObject { { "method", method }, { "guid", guid },
                            { "messages", new JArray(messages.Skip(Math.Max(0, messages.Count - amount))) } });
                        break;
                    case "agentSetClosedReason":
                        _openChats.Remove(guid);
                        Answer(request, body);
                        AgentData(request);
                        break;
                }
            }
        }

        private void AgentData(JObject request)
        {
            Answer(request, new JObject { { "method", "agentData" }, { "agentId", _agentId },
                { "chats", new JArray(_openChats.Where(c => c.Value == _agentId).Select(c => c.Key)) } });
        }

        private void Answer(JObject request, JObject body)
        {
            Send(new JObject { { "apiVersion", request["apiVersion"] }, { "type", "notification" }, { "body", body } }.ToString(Formatting.None));
        }
    }
}
