// Stand-in for Betfair's exchange stream client (stubs/, see README.md), written from the BetBotPro
// callers: a TLS socket (SslStream) to the host and port the caller passes, carrying one JSON message
// a line. Setting Ssl to false makes it speak plain TCP instead: that is for a stream server on this
// machine (127.0.0.1) without a certificate, such as the one in the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Betfair.ESAClient.Auth;
using Betfair.ESAClient.Protocol;
using Betfair.ESASwagger.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Betfair.ESAClient
{
    /// <summary>
    /// Connects and authenticates on the first subscription, then reads the stream on a thread of
    /// its own and hands each change message to the caches (see ClientCache).
    /// </summary>
    public class Client
    {
        internal static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() }
        });

        private readonly string hostName;
        private readonly int port;
        private readonly AppKeyAndSessionProvider sessionProvider;
        private readonly ConcurrentDictionary<int, TaskCompletionSource<JObject>> pending = new ConcurrentDictionary<int, TaskCompletionSource<JObject>>();
        private readonly object writeLock = new object();
        private TcpClient tcpClient;
        private StreamWriter writer;
        private int lastId;
        /// <summary>How long a request waits for the server's status reply.</summary>
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(30);

        public Client(string hostName, int port, AppKeyAndSessionProvider sessionProvider)
        {
            this.hostName = hostName;
            this.port = port;
            this.sessionProvider = sessionProvider;
        }

        /// <summary>TLS when true (the default), plain TCP when false.</summary>
        public bool Ssl { get; set; } = true;
        /// <summary>How often the server sends a heartbeat when it has nothing else to send.</summary>
        public long? HeartbeatMs { get; set; }
        public string ConnectionId { get; private set; }
        public ConnectionStatus Status { get; private set; } = ConnectionStatus.NONE;
        public string DebugConnection => $"{hostName}:{port} {Status}";

        internal event Action<ChangeMessage<MarketChange>> MarketChange;
        internal event Action<ChangeMessage<OrderMarketChange>> OrderMarketChange;

        internal void SubscribeMarkets(MarketSubscriptionMessage message)
        {
            JObject request = JObject.FromObject(message, Json);
            request["op"] = "marketSubscription";
            if (message.HeartbeatMs == null && HeartbeatMs != null)
                request["heartbeatMs"] = HeartbeatMs;
            Subscribe(request);
        }

        internal void SubscribeOrders()
        {
            var request = new JObject { ["op"] = "orderSubscription" };
            if (HeartbeatMs != null)
                request["heartbeatMs"] = HeartbeatMs;
            Subscribe(request);
        }

        internal void Stop()
        {
            Status = ConnectionStatus.DISCONNECTED;
            tcpClient?.Close();
        }

        private void Subscribe(JObject request)
        {
            Start();
            Send(request);
            Status = ConnectionStatus.SUBSCRIBED;
        }

        /// <summary>
        /// Opens the connection and authenticates, unless that is done already.
        /// </summary>
        private void Start()
        {
            if (Status != ConnectionStatus.NONE && Status != ConnectionStatus.DISCONNECTED)
                return;
            tcpClient = new TcpClient();
            tcpClient.Connect(hostName, port);
            Stream stream = tcpClient.GetStream();
            if (Ssl)
            {
                var sslStream = new SslStream(stream);
                sslStream.AuthenticateAsClient(hostName);
                stream = sslStream;
            }
            var reader = new StreamReader(stream, new UTF8Encoding(false));
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n" };
            // The server speaks first, with the connection id.
            Process(reader.ReadLine() ?? throw new IOException("Connection closed by " + hostName));
            Status = ConnectionStatus.CONNECTED;
            TcpClient connection = tcpClient;
            new Thread(() => Read(connection, reader)) { IsBackground = true, Name = "ESA stream " + ConnectionId }.Start();

            Send(new JObject
            {
                ["op"] = "authentication",
                ["appKey"] = sessionProvider.AppKey,
                ["session"] = sessionProvider.GetOrCreateSession()
            });
            Status = ConnectionStatus.AUTHENTICATED;
        }

        /// <summary>
        /// Sends a request and waits for its status reply; throws if it fails or none comes.
        /// </summary>
        private void Send(JObject request)
        {
            int id = Interlocked.Increment(ref lastId);
            request["id"] = id;
            var reply = new TaskCompletionSource<JObject>();
            pending[id] = reply;
            try
            {
                lock (writeLock)
                {
                    writer.WriteLine(request.ToString(Formatting.None));
                    writer.Flush();
                }
                if (!reply.Task.Wait(ReplyTimeout))
                    throw new TimeoutException($"No reply to {request["op"]} from {hostName}:{port}");
                JObject status = reply.Task.Result;
                if ((string)status["statusCode"] != "SUCCESS")
                    throw new InvalidOperationException($"{request["op"]} failed: {status["errorCode"]} {status["errorMessage"]}");
            }
            finally
            {
                pending.TryRemove(id, out _);
            }
        }

        private void Read(TcpClient connection, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        Process(line);
                    }
                    catch (Exception ex) when (!(ex is IOException))
                    {
                        Trace.TraceError("ESA stream message not handled: " + ex);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
            }
            if (connection == tcpClient)
                Status = ConnectionStatus.DISCONNECTED;
            foreach (var request in pending.Values)
                request.TrySetException(new IOException("Connection closed by " + hostName));
        }

        private void Process(string line)
        {
            JObject message = JObject.Parse(line);
            switch ((string)message["op"])
            {
                case "connection":
                    ConnectionId = (string)message["connectionId"];
                    break;
                case "status":
                    int? id = (int?)message["id"];
                    if (id != null && pending.TryGetValue(id.Value, out var request))
                        request.TrySetResult(message);
                    if ((bool?)message["connectionClosed"] == true)
                        Stop();
                    break;
                case "mcm":
                    MarketChange?.Invoke(ToChangeMessage<MarketChange>(message, "mc"));
                    break;
                case "ocm":
                    OrderMarketChange?.Invoke(ToChangeMessage<OrderMarketChange>(message, "oc"));
                    break;
            }
        }

        private static ChangeMessage<T> ToChangeMessage<T>(JObject message, string itemsName)
        {
            Enum.TryParse((string)message["ct"], out ChangeType changeType);
            return new ChangeMessage<T>
            {
                ArrivalTime = DateTime.UtcNow,
                ChangeType = changeType,
                Items = message[itemsName]?.ToObject<List<T>>(Json) ?? new List<T>()
            };
        }
    }
}
