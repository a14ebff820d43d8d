using System;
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
        /// Throws IOException when the server has gone.
        /// </summary>
        public void SendMessage(string message)
        {
            lock (writer)
            {
                writer.Write(Process.GetCurrentProcess().Id + ":::" + message);
                writer.Flush();
            }
        }
    }
}
