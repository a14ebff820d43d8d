using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Media;
using BetBot.betfair.UK.exchange;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The Utilities members that work on the Betfair exchange types.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// Reads a getMarketPricesCompressed reply. Records are separated by ':' and fields by
        /// '~' (a '\' escapes either inside a text field). The first record is the market:
        /// marketId~currency~marketStatus~delay~numberOfWinners~marketInfo~discountAllowed~
        /// marketBaseRate~lastRefresh~removedRunners~bspMarket. Each further record is a runner,
        /// selectionId~sortOrder~totalAmountMatched~lastPriceMatched~handicap~reductionFactor~
        /// vacant~farBSP~nearBSP~actualBSP, then '|' and its prices to back, then '|' and its
        /// prices to lay, each price as price~amountAvailable~type~depth.
        /// </summary>
        public static MarketPrices ParseMarketPrices(string compressed)
        {
            List<string> records = SplitEscaped(compressed, ':', false).Where(r => r != "").ToList();
            List<string> market = SplitEscaped(records[0], '~', true);
            MarketPrices prices = new MarketPrices()
            {
                marketId = int.Parse(market[0]),
                marketStatus = (MarketStatusEnum)Enum.Parse(typeof(MarketStatusEnum), market[2]),
                delay = int.Parse(market[3]),
            };
            List<RunnerPrices> runners = new List<RunnerPrices>();
            foreach (string record in records.Skip(1))
            {
                string[] parts = record.Split('|');
                List<string> runner = SplitEscaped(parts[0], '~', true);
                runners.Add(new RunnerPrices()
                {
                    selectionId = int.Parse(runner[0]),
                    totalAmountMatched = ParseNumber(runner[2]),
                    bestPricesToBack = ParsePrices(parts.Length > 1 ? parts[1] : "", BetTypeEnum.B),
                    bestPricesToLay = ParsePrices(parts.Length > 2 ? parts[2] : "", BetTypeEnum.L),
                });
            }
            prices.runnerPrices = runners.ToArray();
            return prices;
        }

        /// <summary>
        /// Reads the market list of getAllMarkets or getInPlayMarkets: records separated by ':',
        /// fields by '~': marketId, name, marketType, marketStatus, start (milliseconds since
        /// 1970, UTC), menuPath, eventHierarchy ("/7/298251/.../"), betDelay, exchangeId,
        /// countryISO3, lastRefresh, numberOfRunners, numberOfWinners, totalAmountMatched,
        /// bspMarket (Y/N), turningInPlay (Y/N).
        /// </summary>
        public static Market[] ParseMarketData(string marketData)
        {
            return MarketRecords(marketData).Select(f =>
            {
                int?[] hierarchy = f[6].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(id => (int?)int.Parse(id)).ToArray();
                return new Market()
                {
                    marketId = int.Parse(f[0]),
                    name = f[1],
                    marketTime = FromUnixMilliseconds(f[4]),
                    menuPath = f[5],
                    eventHierarchy = hierarchy,
                    eventTypeId = hierarchy.Length > 0 ? hierarchy[0].Value : 0,
                    bspMarket = f[14] == "Y",
                };
            }).ToArray();
        }

        /// <summary>
        /// The runners' prices for the given selections, in their order; selections the market
        /// does not hold are left out.
        /// </summary>
        public static RunnerPrices[] GetRunnerPricesOfSelections(MarketPrices prices, int[] selectionIds)
        {
            if (prices == null || prices.runnerPrices == null) return new RunnerPrices[0];
            return selectionIds.Select(id => prices.runnerPrices.FirstOrDefault(r => r != null && r.selectionId == id)).Where(r => r != null).ToArray();
        }

        private static readonly Dictionary<string, Image> statusImages = new Dictionary<string, Image>();

        /// <summary>
        /// The marker shown beside a market for its status (green active, blue in running,
        /// orange suspended, grey closed, white inactive) with the status as value and tooltip;
        /// playSounds also gives a sound.
        /// </summary>
        public static Form1.plcell OutputMarketStatusWithImages(MarketStatusEnum status, bool inrunning = false, bool playSounds = false)
        {
            string text = status == MarketStatusEnum.ACTIVE && inrunning ? "IN RUNNING" : status.ToString();
            Color color = text == "IN RUNNING" ? Color.DodgerBlue : status == MarketStatusEnum.ACTIVE ? Color.LimeGreen : status == MarketStatusEnum.SUSPENDED ? Color.Orange : status == MarketStatusEnum.CLOSED ? Color.Gray : Color.White;
            lock (statusImages)
            {
                if (!statusImages.ContainsKey(text)) statusImages.Add(text, Marker(new[] { color }));
            }
            if (playSounds) SystemSounds.Asterisk.Play();
            return new Form1.plcell() { value = text, image = statusImages[text], tooltip = text };
        }

        /// <summary>
        /// A 12x12 marker of one or more coloured stripes.
        /// </summary>
        private static Image Marker(Color[] colors)
        {
            Bitmap marker = new Bitmap(12, 12);
            using (Graphics g = Graphics.FromImage(marker))
            {
                for (int i = 0; i < colors.Length; i++)
                {
                    using (Brush brush = new SolidBrush(colors[i])) g.FillRectangle(brush, 12 * i / colors.Length, 0, 12 / colors.Length + 1, 12);
                }
                g.DrawRectangle(Pens.DimGray, 0, 0, 11, 11);
            }
            return marker;
        }

        private static Price[] ParsePrices(string prices, BetTypeEnum type)
        {
            List<string> fields = SplitEscaped(prices, '~', true);
            List<Price> list = new List<Price>();
            for (int i = 0; i + 3 < fields.Count; i += 4)
            {
                list.Add(new Price() { price = ParseNumber(fields[i]), amountAvailable = ParseNumber(fields[i + 1]), betType = type });
            }
            return list.ToArray();
        }

        private static double ParseNumber(string number)
        {
            return number == "" ? 0 : double.Parse(number, CultureInfo.InvariantCulture);
        }

        private static DateTime FromUnixMilliseconds(string milliseconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(milliseconds));
        }
    }
}
