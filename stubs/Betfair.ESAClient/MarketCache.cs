// Stand-in for Betfair's exchange stream client (stubs/, see README.md): the market cache, built from
// the market change messages (initial images, then deltas), and the snapshots it hands to the
// program; written from the BetBotPro callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Betfair.ESAClient.Protocol;
using Betfair.ESASwagger.Model;

namespace Betfair.ESAClient.Cache
{
    public class MarketCache
    {
        private readonly Dictionary<string, Market> markets = new Dictionary<string, Market>();

        /// <summary>Raised with a new snapshot of each market a change message touches.</summary>
        public event EventHandler<MarketChangedEventArgs> MarketChanged;
        /// <summary>Raised on each heartbeat of the market stream.</summary>
        public event EventHandler<MarketHeartBeatEventArgs> MarketHeartBeat;

        /// <summary>True while the subscription asks for the virtual (display) best offers.</summary>
        internal bool VirtualPrices { get; set; }

        internal void OnMarketChange(ChangeMessage<MarketChange> message)
        {
            if (message.ChangeType == ChangeType.HEARTBEAT)
            {
                MarketHeartBeat?.Invoke(this, new MarketHeartBeatEventArgs { changeMessage = message });
                return;
            }
            foreach (MarketChange change in message.Items)
            {
                if (change.Img == true || !markets.TryGetValue(change.Id, out Market market))
                    markets[change.Id] = market = new Market { MarketId = change.Id };
                market.Apply(change);
                MarketChanged?.Invoke(this, new MarketChangedEventArgs { Snap = market.Snap(VirtualPrices, message.ArrivalTime) });
            }
        }

        private class Market
        {
            public string MarketId;
            public MarketDefinition Definition;
            public double TradedVolume;
            public readonly Dictionary<RunnerId, Runner> Runners = new Dictionary<RunnerId, Runner>();

            public void Apply(MarketChange change)
            {
                if (change.MarketDefinition != null)
                {
                    Definition = change.MarketDefinition;
                    foreach (RunnerDefinition definition in Definition.Runners ?? new List<RunnerDefinition>())
                        GetRunner(new RunnerId(definition.Id.GetValueOrDefault(), definition.Hc)).Definition = definition;
                }
                TradedVolume = change.Tv ?? TradedVolume;
                foreach (RunnerChange runnerChange in change.Rc ?? new List<RunnerChange>())
                    GetRunner(new RunnerId(runnerChange.Id, runnerChange.Hc)).Apply(runnerChange);
            }

            private Runner GetRunner(RunnerId id)
            {
                if (!Runners.TryGetValue(id, out Runner runner))
                    Runners[id] = runner = new Runner { Id = id };
                return runner;
            }

            public MarketSnap Snap(bool virtualPrices, DateTime arrivalTime)
            {
                var snap = new MarketSnap
                {
                    MarketId = MarketId,
                    MarketDefinition = Definition?.Clone(),
                    TradedVolume = TradedVolume,
                    VirtualPrices = virtualPrices,
                    Updated = arrivalTime,
                    MarketRunners = Runners.Values
                        .OrderBy(runner => runner.Definition?.SortPriority ?? int.MaxValue)
                        .Select(runner => runner.Snap(TradedVolume)).ToList()
                };
                foreach (MarketRunnerSnap runner in snap.MarketRunners.Where(r => r.Definition?.Status == null || r.Definition.Status == RunnerDefinition.StatusEnum.Active))
                {
                    var back = virtualPrices ? runner.Prices.BestDisplayAvailableToBack : runner.Prices.BestAvailableToBack;
                    var lay = virtualPrices ? runner.Prices.BestDisplayAvailableToLay : runner.Prices.BestAvailableToLay;
                    if (back.Count > 0 && back[0].Price > 0)
                        snap.BackBook += 100 / back[0].Price;
                    if (lay.Count > 0 && lay[0].Price > 0)
                        snap.LayBook += 100 / lay[0].Price;
                }
                return snap;
            }
        }

        private class Runner
        {
            public RunnerId Id;
            public RunnerDefinition Definition;
            public double LastTradedPrice;
            public double TradedVolume;
            public double StartingPriceNear;
            public readonly SortedDictionary<int, LevelPriceSize> BestAvailableToBack = new SortedDictionary<int, LevelPriceSize>();
            public readonly SortedDictionary<int, LevelPriceSize> BestAvailableToLay = new SortedDictionary<int, LevelPriceSize>();
            public readonly SortedDictionary<int, LevelPriceSize> BestDisplayAvailableToBack = new SortedDictionary<int, LevelPriceSize>();
            public readonly SortedDictionary<int, LevelPriceSize> BestDisplayAvailableToLay = new SortedDictionary<int, LevelPriceSize>();
            public readonly SortedDictionary<double, double> StartingPriceBack = new SortedDictionary<double, double>();

            /// <summary>
            /// Only last traded price, traded volume, near starting price, the four best-price
            /// ladders and the starting price back ladder are taken from the change. The real ESA
            /// client cache also keeps the full available-to-back and available-to-lay ladders, the
            /// traded ladder and the starting price lay and far values, so those fields of a
            /// RunnerChange are dropped in this stub.
            /// </summary>
            public void Apply(RunnerChange change)
            {
                LastTradedPrice = change.Ltp ?? LastTradedPrice;
                TradedVolume = change.Tv ?? TradedVolume;
                StartingPriceNear = change.Spn ?? StartingPriceNear;
                ApplyLevels(BestAvailableToBack, change.Batb);
                ApplyLevels(BestAvailableToLay, change.Batl);
                ApplyLevels(BestDisplayAvailableToBack, change.Bdatb);
                ApplyLevels(BestDisplayAvailableToLay, change.Bdatl);
                foreach (List<double> priceSize in change.Spb ?? new List<List<double>>())
                {
                    // [price, size]; size 0 takes the price off the ladder.
                    if (priceSize[1] == 0)
                        StartingPriceBack.Remove(priceSize[0]);
                    else
                        StartingPriceBack[priceSize[0]] = priceSize[1];
                }
            }

            private static void ApplyLevels(SortedDictionary<int, LevelPriceSize> ladder, List<List<double>> levels)
            {
                foreach (List<double> level in levels ?? new List<List<double>>())
                {
                    // [level, price, size]; size 0 empties the level.
                    if (level[2] == 0)
                        ladder.Remove((int)level[0]);
                    else
                        ladder[(int)level[0]] = new LevelPriceSize((int)level[0], level[1], level[2]);
                }
            }

            public MarketRunnerSnap Snap(double marketTradedVolume) => new MarketRunnerSnap
            {
                RunnerId = Id,
                Definition = Definition?.Clone(),
                PercentageMoney = marketTradedVolume > 0 ? 100 * TradedVolume / marketTradedVolume : 0,
                Prices = new MarketRunnerPrices
                {
                    LastTradedPrice = LastTradedPrice,
                    TradedVolume = TradedVolume,
                    StartingPriceNear = StartingPriceNear,
                    BestAvailableToBack = BestAvailableToBack.Values.ToList(),
                    BestAvailableToLay = BestAvailableToLay.Values.ToList(),
                    BestDisplayAvailableToBack = BestDisplayAvailableToBack.Values.ToList(),
                    BestDisplayAvailableToLay = BestDisplayAvailableToLay.Values.ToList(),
                    StartingPriceBack = StartingPriceBack.Reverse().Select(p => new PriceSize(p.Key, p.Value)).ToList()
                }
            };
        }
    }

    /// <summary>
    /// A market as it stood after one change. Each change gives a new snapshot, which the program
    /// may change and keep; Updated, Winners, MarketClosed and the runners' selection fields are
    /// the program's own.
    /// </summary>
    public class MarketSnap
    {
        public string MarketId { get; set; }
        public MarketDefinition MarketDefinition { get; set; }
        public List<MarketRunnerSnap> MarketRunners { get; set; } = new List<MarketRunnerSnap>();
        /// <summary>Traded volume of the whole market.</summary>
        public double TradedVolume { get; set; }
        /// <summary>True when the display ladders (BestDisplay...) hold the prices, false for BestAvailable...</summary>
        public bool VirtualPrices { get; set; }
        /// <summary>Book percentages: the sums of 100 / best price over the active runners.</summary>
        public double BackBook { get; set; }
        public double LayBook { get; set; }
        public MarketDefinition.StatusEnum? Status => MarketDefinition?.Status;
        public DateTime Updated { get; set; }
        public string Winners { get; set; }
        public DateTime? MarketClosed { get; set; }
    }

    public class MarketRunnerSnap
    {
        public RunnerId RunnerId { get; set; }
        public RunnerDefinition Definition { get; set; }
        public MarketRunnerPrices Prices { get; set; }
        /// <summary>This runner's share of the market's traded volume, in percent.</summary>
        public double PercentageMoney { get; set; }
        public bool PotentialSelection { get; set; }
        public string SelectionInSystems { get; set; }
        public int ManualSelection { get; set; }
    }

    public class MarketRunnerPrices
    {
        public double LastTradedPrice { get; set; }
        public double TradedVolume { get; set; }
        public double StartingPriceNear { get; set; }
        public List<LevelPriceSize> BestAvailableToBack { get; set; }
        public List<LevelPriceSize> BestAvailableToLay { get; set; }
        public List<LevelPriceSize> BestDisplayAvailableToBack { get; set; }
        public List<LevelPriceSize> BestDisplayAvailableToLay { get; set; }
        public List<PriceSize> StartingPriceBack { get; set; }
    }

    public class LevelPriceSize
    {
        public LevelPriceSize(int level, double price, double size)
        {
            Level = level;
            Price = price;
            Size = size;
        }

        public int Level { get; }
        public double Price { get; }
        public double Size { get; }
    }

    public class PriceSize
    {
        public PriceSize(double price, double size)
        {
            Price = price;
            Size = size;
        }

        public double Price { get; }
        public double Size { get; }
    }

    /// <summary>A runner of a market: its selection id and handicap.</summary>
    public struct RunnerId
    {
        public RunnerId(long selectionId, double? handicap)
        {
            SelectionId = selectionId;
            Handicap = handicap;
        }

        public long SelectionId { get; }
        public double? Handicap { get; }
    }

    public class MarketChangedEventArgs : EventArgs
    {
        public MarketSnap Snap { get; set; }
    }

    public class MarketHeartBeatEventArgs : EventArgs
    {
        public ChangeMessage<MarketChange> changeMessage;
    }
}
