using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CSharpAPI5.Utils;

namespace CSharpAPI5
{
    /// <summary>
    /// A request that a linked client instance has sent to the server instance.
    /// </summary>
    public interface IClientRequests
    {
    }

    /// <summary>
    /// A request for the result of one market from one result source. Clients send it to the
    /// server over the pipe as XML (ToString/FromString); the server keeps it in
    /// ResultsManager.ClientRequests until it has an answer.
    /// </summary>
    public class RequestResult : IClientRequests
    {
        public string EventType { get; set; }
        public int MarketId { get; set; }
        public string MarketName { get; set; }
        public DateTime RaceTime { get; set; }
        public int Source { get; set; }

        /// <summary>
        /// Server side only, never sent: null while the request is pending, true when Betfair's own
        /// results answered it, or the Result found for it.
        /// </summary>
        [XmlIgnore]
        public object ServerResult { get; set; }

        /// <summary>
        /// XML without a declaration, so several requests can travel in one pipe message.
        /// </summary>
        public override string ToString()
        {
            XmlSerializer xser = new XmlSerializer(typeof(RequestResult));
            StringBuilder sb = new StringBuilder();
            XmlFragmentWriter xmlWriter = new XmlFragmentWriter(new StringWriter(sb));
            xmlWriter.Formatting = Formatting.Indented;
            xser.Serialize(xmlWriter, this);
            return sb.ToString();
        }

        public static RequestResult FromString(string s)
        {
            XmlSerializer xser = new XmlSerializer(typeof(RequestResult));
            return (RequestResult)xser.Deserialize(new StringReader(s));
        }
    }
}
