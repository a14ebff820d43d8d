using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace PipeServer
{
    /// <summary>
    /// The server end of the named pipe between BetBot instances (BetBot.Utils.Pipe.Pipe). Any
    /// number of clients connect to PipeName; each message is a length-prefixed string sent as
    /// "sender:::message", the sender being this process id.
    /// </summary>
    public class Server
    {
        public delegate void MessageReceivedHandler(Client client, string message);
        public event MessageReceivedHandler MessageReceived;

        /// <summary>
        /// Either the plain name or the Win32 form \\.\pipe\name.
        /// </summary>
        public string PipeName { get; set; }
        public bool Running { get; private set; }

        private readonly List<Client> clients = new List<Client>();
        private readonly BlockingCollection<string> outbox = new BlockingCollection<string>();

        /// <summary>
        /// One connected client.
        /// </summary>
        public class Client
        {
            internal NamedPipeServerStream Stream;
            internal BinaryWriter Writer;
        }

        /// <summary>
        /// Opens the pipe and accepts clients on a background thread. Throws if the pipe cannot be
        /// opened, and Running stays false.
        /// </summary>
        public void Start()
        {
            NamedPipeServerStream stream = NewStream();
            Running = true;
            new Thread(() => ListenForClients(stream)) { IsBackground = true }.Start();
            new Thread(Write) { IsBackground = true }.Start();
        }

        private NamedPipeServerStream NewStream()
        {
            return new NamedPipeServerStream(PipeName.Replace(@"\\.\pipe\", ""), PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private void ListenForClients(NamedPipeServerStream stream)
        {
            while (true)
            {
                stream.WaitForConnection();
                Client client = new Client { Stream = stream, Writer = new BinaryWriter(stream) };
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => Read(client)) { IsBackground = true }.Start();
                stream = NewStream();
            }
        }

        private void Read(Client client)
        {
            BinaryReader reader = new BinaryReader(client.Stream);
            try
            {
                while (true)
                {
                    string message = reader.ReadString();
                    if (MessageReceived != null)
                    {
                        MessageReceived(client, message);
                    }
                }
            }
            catch (IOException)
            {
                // EndOfStreamException included: the client has gone.
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Stream.Dispose();
        }

        /// <summary>
        /// Writes each queued message to the clients connected when it is taken; a client that
        /// stops reading holds up this thread only.
        /// </summary>
        private void Write()
        {
            foreach (string message in outbox.GetConsumingEnumerable())
            {
                Client[] receivers;
                lock (clients)
                {
                    receivers = clients.ToArray();
                }
                foreach (Client client in receivers)
                {
                    try
                    {
                        client.Writer.Write(message);
                        client.Writer.Flush();
                    }
                    catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                    {
                        // A client that has gone is dropped by its reading thread.
                    }
                }
            }
        }

        /// <summary>
        /// Queues the message for every connected client, so a sender never waits on the other
        /// instances.
        /// </summary>
        public void SendMessage(string message)
        {
            outbox.Add(Process.GetCurrentProcess().Id + ":::" + message);
        }
    }
}
