using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace BetBot.Tests
{
    /// <summary>
    /// An HTTP responder on 127.0.0.1 for the task tests. A request is answered with the next reply
    /// queued under its SOAP action (the part after the last '/') or, without one, its path; the
    /// last reply of a queue is repeated. HEAD requests get the next reply's length. Every request body is kept
    /// in Sent under its key.
    /// </summary>
    internal sealed class TaskResponder : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Queue<string>> replies = new Dictionary<string, Queue<string>>();
        public readonly List<KeyValuePair<string, string>> Sent = new List<KeyValuePair<string, string>>();
        public readonly string Url;

        public TaskResponder()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Queues a SOAP reply whose body is the given response element.</summary>
        public void Soap(string action, string body)
        {
            Page(action, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + body + "</soap:Body></soap:Envelope>");
        }

        public void Page(string key, string content)
        {
            lock (replies)
            {
                if (!replies.ContainsKey(key)) replies[key] = new Queue<string>();
                replies[key].Enqueue(content);
            }
        }

        /// <summary>The bodies sent under one key, in order.</summary>
        public List<string> To(string key)
        {
            lock (Sent) return Sent.Where(s => s.Key == key).Select(s => s.Value).ToList();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string action = context.Request.Headers["SOAPAction"];
                string key = action != null ? action.Trim('"').Split('/').Last() : context.Request.Url.AbsolutePath;
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                bool head = context.Request.HttpMethod == "HEAD";
                string reply = "";
                if (!head) lock (Sent) Sent.Add(new KeyValuePair<string, string>(key, body));
                lock (replies)
                {
                    Queue<string> queue;
                    if (replies.TryGetValue(key, out queue) && queue.Count > 0) reply = queue.Count > 1 && !head ? queue.Dequeue() : queue.Peek();
                    else context.Response.StatusCode = 404;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = action != null ? "text/xml; charset=utf-8" : "text/html; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                if (!head) context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
