using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using BetBotPro.Models;
using BetBotPro.Models.Betfair;
using BetBotPro.Models.Betfair.Methods;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// The event type the main view's total counts exchange-cleared orders of (IBaseModel.EventTypeId),
    /// learnt by the streaming model from the markets it is given to trade. The model is made
    /// without its constructor (which opens the stream), its market already subscribed.
    /// </summary>
    public class ExchangeProfitTests
    {
        [Fact]
        public void CheckedMarketsGiveTheModelTheirEventType()
        {
            var model = (BetfairStreamingModel)FormatterServices.GetUninitializedObject(typeof(BetfairStreamingModel));
            var market = new MarketCatalogue { MarketId = "1.50", EventType = new EventType { Id = "4339", Name = "Greyhound Racing" }, Event = new Event { Id = "31" } };
            model.MarketCatalogueDict = new ConcurrentDictionary<string, MarketCatalogue> { ["1.50"] = market };
            model.ClosedMarketSnapDict = new ConcurrentDictionary<string, Betfair.ESAClient.Cache.MarketSnap>();
            model.UKMarkets = new ConcurrentDictionary<string, Tuple<MarketCatalogue, bool>> { ["1.50"] = Tuple.Create(market, false) };
            typeof(BetfairStreamingModel).GetProperty("activeEvents", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(model, new ConcurrentDictionary<string, string>());
            typeof(BetfairStreamingModel).GetField("todaysEvents", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(model, new HashSet<string>());

            model.UpdateCheckedMarkets(new ConcurrentDictionary<string, string> { ["1.50"] = "Greyhound Racing|Romford|R1" }, new List<string>());

            Assert.Equal("4339", ((IBaseModel)model).EventTypeId);
        }
    }
}
