/*
 * Runs the named-pipe server and clients inside one process. Each test takes a fresh pipe name, so
 * no test can reach another's pipe. What the MessageReceived handlers get is pushed into
 * BlockingCollections, since messages arrive on other threads. Every read waits at most 5 seconds
 * through TryTake, and each received message has a sender field in front of its ":::" separated
 * parts.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Xml;
using CSharpAPI5;
using Xunit;

namespace BetBot.Tests
{
    public class PipeTests
    {
        private static string NewPipeName()
        {
            // A GUID in "N" form is 32 hex digits with no dashes, so every call gives a name no
            // other test uses.
            return @"\\.\pipe\BBP_Test_" + Guid.NewGuid().ToString("N");
        }

        private static string[] Segments(string message)
        {
            // StringSplitOptions.None keeps empty fields, so "P:::" splits into "P" and an empty
            // string.
            return message.Split(new string[] { ":::" }, StringSplitOptions.None);
        }

        [Fact]
        public void ClientSendsAResultRequestAndGetsTheServersReply()
        {
            string name = NewPipeName();
            var atServer = new BlockingCollection<string>();
            var atClient = new BlockingCollection<string>();
            var server = new PipeServer.Server { PipeName = name };
            server.MessageReceived += (client, message) => atServer.Add(message);
            server.Start();
            var pipeClient = new PipeClient.Client { PipeName = name };
            pipeClient.MessageReceived += message => atClient.Add(message);
            pipeClient.Connect();
            Assert.True(server.Running);
            Assert.True(pipeClient.Connected);

            var request = new RequestResult { EventType = "G", MarketId = 123456, MarketName = "Romford R3", RaceTime = new DateTime(2024, 5, 1, 14, 30, 0), Source = 1 };
            // The client sends "R:::" and the serialized request; the server receives it with the
            // sending process's id in front.
            pipeClient.SendMessage("R:::" + request.ToString());

            // Read as Pipe's server handler reads it: "sender:::R:::<xml>", the XML wrapped in one root.
            Assert.True(atServer.TryTake(out string received, 5000));
            string[] segment = Segments(received);
            Assert.Equal(Process.GetCurrentProcess().Id.ToString(), segment[0]);
            Assert.Equal("R", segment[1]);
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(@"<?xml version=""1.0"" encoding=""utf-16""?><wrapper>" + segment[2] + "</wrapper>");
            // ChildNodes[0] of the document is the XML declaration, so [1] is the wrapper and its
            // first child is the request element.
            RequestResult back = RequestResult.FromString(xd.ChildNodes[1].ChildNodes[0].OuterXml);
            Assert.Equal(request.MarketId, back.MarketId);
            Assert.Equal(request.MarketName, back.MarketName);
            Assert.Equal(request.EventType, back.EventType);
            Assert.Equal(request.RaceTime, back.RaceTime);
            Assert.Equal(request.Source, back.Source);

            server.SendMessage("RES:::<Result />");
            Assert.True(atClient.TryTake(out string reply, 5000));
            // Only the end is fixed, because a sender field precedes it.
            Assert.EndsWith(":::RES:::<Result />", reply);
        }

        [Fact]
        public void ServerMessagesReachEveryConnectedClient()
        {
            string name = NewPipeName();
            var atServer = new BlockingCollection<string>();
            var server = new PipeServer.Server { PipeName = name };
            server.MessageReceived += (client, message) => atServer.Add(message);
            server.Start();
            var first = new BlockingCollection<string>();
            var second = new BlockingCollection<string>();
            var client1 = new PipeClient.Client { PipeName = name };
            client1.MessageReceived += first.Add;
            client1.Connect();
            var client2 = new PipeClient.Client { PipeName = name };
            client2.MessageReceived += second.Add;
            client2.Connect();
            // The server has taken a client in once it has read from it.
            client1.SendMessage("P:::");
            client2.SendMessage("P:::");
            Assert.True(atServer.TryTake(out _, 5000));
            Assert.True(atServer.TryTake(out _, 5000));

            // One SendMessage on the server goes to both connected clients.
            server.SendMessage("RESBF:::results");

            Assert.True(first.TryTake(out string m1, 5000));
            Assert.True(second.TryTake(out string m2, 5000));
            Assert.EndsWith(":::RESBF:::results", m1);
            Assert.EndsWith(":::RESBF:::results", m2);
        }

        [Fact]
        public void ClientWithoutAServerStaysUnconnected()
        {
            var client = new PipeClient.Client { PipeName = NewPipeName() };

            // With nothing listening on the name, Connect returns without throwing and leaves the
            // client unconnected.
            client.Connect();

            Assert.False(client.Connected);
        }
    }
}
