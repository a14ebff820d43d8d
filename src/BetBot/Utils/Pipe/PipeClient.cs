using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace PipeClient
{
    /// <summary>
    /// The client end of the named pipe between BetBot instances (BetBot.Utils.Pipe.Pipe), speaking
    /// the same framing as PipeServer.Server: length-prefixed strings "sender:::message", the sender
    /// being this process id.
    /// </summary>
    public class Client
    {
        public delegate void MessageReceivedHandler(string message);
        public event MessageReceivedHandler MessageReceived;

        /// <summary>
        /// Either the plain name or the Win32 form \\.\pipe\name.
        /// </summary>
        public string PipeName { get; set; }
        public bool Connected { get; private set; }

        private NamedPipeClientStream stream;
        private BinaryWriter writer;
        private readonly BlockingCollection<string> outbox = new BlockingCollection<string>();

        /// <summary>
        /// Connects to a server on PipeName, waiting at most a second; without one, Connected
        /// stays false.
        /// </summary>
        public void Connect()
        {
            stream = new NamedPipeClientStream(".", PipeName.Replace(@"\\.\pipe\", ""), PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                stream.Connect(1000);
            }
            catch (TimeoutException)
            {
                return;
            }
            writer = new BinaryWriter(stream);
            Connected = true;
            new Thread(Read) { IsBackground = true }.Start();
            new Thread(Write) { IsBackground = true }.Start();
        }

        private void Read()
        {
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                while (true)
                {
                    string message = reader.ReadString();
                    if (MessageReceived != null)
                    {
                        MessageReceived(message);
                    }
                }
            }
            catch (IOException)
            {
                // EndOfStreamException included: the server has gone.
            }
            Connected = false;
        }

        /// <summary>
        /// Writes the queued messages in turn; a server that stops reading holds up this thread
        /// only.
        /// </summary>
        private void Write()
        {
            try
            {
                foreach (string message in outbox.GetConsumingEnumerable())
                {
                    writer.Write(message);
                    writer.Flush();
                }
            }
            catch (IOException)
            {
                // The server has gone.
            }
            Connected = false;
        }

        /// <summary>
        /// Queues the message for the writing thread, so a sender never waits on the other
        /// instance. Throws IOException once the server has gone.
        /// </summary>
        public void SendMessage(string message)
        {
            if (!Connected)
                throw new IOException("The pipe's server has gone.");
            outbox.Add(Process.GetCurrentProcess().Id + ":::" + message);
        }
    }
}
