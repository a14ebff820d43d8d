// Stand-in exchange server (stubs/ExchangeServer), not the real Betfair or Betdaq: the HTTP side.
// It answers SOAP 1.1 calls in the wire format of the program's own proxies by reading each
// request into, and writing each reply from, the same XmlSerializer types the proxies use
// (BetBot.betfair.* from the BetBot project, GBE_Data.GBE_API from GBE_Data), and serves the
// results feeds. Paths: /betfair/global, /betfair/uk, /betfair/au; Betdaq calls are told apart by
// their SOAPAction, so any path under the Betdaq base URL does; /rss/greyhounds, /rss/horses-uk,
// /rss/horses-us, /rss/horses-other, /rss/aus.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace ExchangeServer
{
    public class Server : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string BetdaqNs = "http://www.GlobalBettingExchange.com/ExternalAPI/";
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, object> services = new Dictionary<string, object>();
        private readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();
        private readonly BetdaqService betdaq;
        public readonly Exchange Exchange;
        public readonly string Url;

        public Server(int port, string racesFile, double minutesToResult)
        {
            Exchange = new Exchange(racesFile, minutesToResult);
            var sessions = new Dictionary<string, string>();
            services["/betfair/global"] = new BetfairGlobalService(Exchange, sessions);
            services["/betfair/uk"] = new BetfairExchangeService(Exchange, sessions, 1);
            services["/betfair/au"] = new BetfairExchangeService(Exchange, sessions, 2);
            betdaq = new BetdaqService(Exchange);
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            byte[] reply;
            try
            {
                if (path.StartsWith("/rss/"))
                {
                    lock (Exchange)
                    {
                        Exchange.Advance();
                        reply = Encoding.UTF8.GetBytes(ResultsFeed.Write(Exchange, path.Substring(5)));
                    }
                    context.Response.ContentType = "application/rss+xml; charset=utf-8";
                }
                else
                {
                    reply = Soap(context.Request, path);
                    context.Response.ContentType = "text/xml; charset=utf-8";
                }
            }
            catch (Exception e)
            {
                Exception cause = e is TargetInvocationException ? e.InnerException : e;
                reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNs + "\"><soap:Body><soap:Fault>"
                    + "<faultcode>soap:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape(cause.Message) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>");
                context.Response.StatusCode = 500;
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            context.Response.ContentLength64 = reply.Length;
            if (context.Request.HttpMethod != "HEAD")
                context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Reads the call's wrapper element (the operation) and its parameter, runs the service method
        /// of the same name on the exchange's state, and wraps its answer the way the proxy expects:
        /// "opResponse" holding "Result" (Betfair) or "opResult" (Betdaq).
        /// </summary>
        private byte[] Soap(HttpListenerRequest request, string path)
        {
            var envelope = new XmlDocument();
            envelope.Load(request.InputStream);
            var ns = new XmlNamespaceManager(envelope.NameTable);
            ns.AddNamespace("soap", SoapNs);
            XmlElement call = (XmlElement)envelope.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
            bool isBetdaq = (request.Headers["SOAPAction"] ?? "").Trim('"').StartsWith(BetdaqNs);
            object service = isBetdaq ? betdaq : services.TryGetValue(path, out object s) ? s : null;
            MethodInfo method = service?.GetType().GetMethod(call.LocalName);
            if (method == null)
                throw new InvalidOperationException("No operation " + call.LocalName + " at " + path);

            ParameterInfo[] parameters = method.GetParameters();
            XmlElement parameter = call.ChildNodes.Count > 0 ? call.FirstChild as XmlElement : null;
            object[] arguments = new object[parameters.Length];
            arguments[0] = parameter == null ? Activator.CreateInstance(parameters[0].ParameterType)
                : Serializer(parameters[0].ParameterType, parameter.LocalName, parameter.NamespaceURI).Deserialize(new XmlNodeReader(parameter));
            if (parameters.Length > 1)
            {
                // Betdaq: the signed-in username from the ExternalApiHeader, empty when there is none.
                XmlElement header = (XmlElement)envelope.SelectSingleNode("/soap:Envelope/soap:Header/*", ns);
                arguments[1] = header?.GetAttribute("username") ?? "";
            }

            object result;
            lock (Exchange)
            {
                Exchange.Advance();
                result = method.Invoke(service, arguments);
            }

            var stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("soap", "Envelope", SoapNs);
                writer.WriteStartElement("soap", "Body", SoapNs);
                writer.WriteStartElement(call.LocalName + "Response", call.NamespaceURI);
                Serializer(method.ReturnType, isBetdaq ? call.LocalName + "Result" : "Result", call.NamespaceURI).Serialize(writer, result);
                writer.WriteEndDocument();
            }
            return stream.ToArray();
        }

        private XmlSerializer Serializer(Type type, string element, string ns)
        {
            string key = type.FullName + " " + element + " " + ns;
            lock (serializers)
            {
                if (!serializers.ContainsKey(key))
                    serializers[key] = new XmlSerializer(type, new XmlRootAttribute(element) { Namespace = ns });
                return serializers[key];
            }
        }
    }
}
