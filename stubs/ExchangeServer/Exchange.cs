// Stand-in exchange server (stubs/ExchangeServer), not the real Betfair or Betdaq: the state that
// both exchanges' services share. Races, runners and their prices come from the races file (Betdaq
// shows the UK races again under its own ids and names, with its own offers); bets
// are matched against the prices shown, lapse or wait at the off, and are settled, with the
// wallets moved, once the race is resulted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ExchangeServer
{
    public class Runner
    {
        public int Id;
        public string Name;
        public int Cloth;
        /// <summary>Starting price: the best price to back when the market opens.</summary>
        public double Price;
        public double LastPrice;
        /// <summary>Offers to back at (best is the highest) and to lay at (best is the lowest).</summary>
        public SortedDictionary<double, double> ToBack = new SortedDictionary<double, double>();
        public SortedDictionary<double, double> ToLay = new SortedDictionary<double, double>();
        public SortedDictionary<double, double> Traded = new SortedDictionary<double, double>();

        public double TotalMatched => Traded.Values.Sum();
    }

    public class Market
    {
        public int Id;
        /// <summary>1 for the UK exchange, 2 for the AU exchange.</summary>
        public int ExchangeId;
        public int EventTypeId;
        public string Country;
        public string Meeting;
        /// <summary>The meeting's full venue name, as the AU results feed gives it.</summary>
        public string Venue;
        public string Name;
        public int CountryEventId;
        public int MeetingEventId;
        public DateTime Start;
        public DateTime Finish;
        public DateTime Result;
        public List<Runner> Runners = new List<Runner>();
        public Runner Winner;
        public bool Off, Finished, Settled;

        public string Status(DateTime now) => now >= Result ? "CLOSED" : now >= Finish ? "SUSPENDED" : "ACTIVE";
        public bool InPlay(DateTime now) => now >= Start && now < Finish;
        public string CountryTag => Country == "GBR" ? "GB" : Country == "IRL" ? "IRE" : Country == "AUS" ? "AUS" : Country;
        public string MenuPath => "\\" + (EventTypeId == 7 ? "Horse Racing" : "Greyhound Racing") + "\\" + CountryTag + "\\" + Meeting;
    }

    public class Bet
    {
        public long Id;
        public string Wallet;
        public Market Market;
        public Runner Runner;
        public bool Lay;
        /// <summary>Betfair category E (exchange), L or M (starting price, matched at the off).</summary>
        public string Category = "E";
        public bool KeepInPlay;
        public double Price, Size, Matched, MatchedValue, Unmatched;
        public DateTime Placed;
        public DateTime? MatchedAt;
        /// <summary>"C" once cancelled, "L" once lapsed, with nothing matched.</summary>
        public string Closed;
        public double? Profit;
        public long Sequence;

        public double AveragePrice => Matched > 0 ? Math.Round(MatchedValue / Matched, 2) : Price;
        public string Status => Profit.HasValue ? "S" : Unmatched > 0 ? "U" : Matched > 0 ? "M" : Closed;
        /// <summary>What the bet wins (or, negative, loses) if the runner wins, and if it loses.</summary>
        public double IfWins => Lay ? -Matched * (AveragePrice - 1) : Matched * (AveragePrice - 1);
        public double IfLoses => Lay ? Matched : -Matched;
        public double UnmatchedLiability => Lay ? Unmatched * (Price - 1) : Unmatched;
    }

    /// <summary>A movement of a wallet: a settled bet's profit or loss, or the commission on a market.</summary>
    public class Posting
    {
        public string Wallet;
        public DateTime Time;
        public long? BetId;
        public double Amount;
    }

    public class Exchange
    {
        public const double StartingBalance = 1000;
        public const double MinimumStake = 2;
        /// <summary>Betdaq's ids are its own: the Betfair id of the race or runner plus this.</summary>
        public const int BetdaqIds = 7000000;
        /// <summary>Betfair's markets, UK and AU.</summary>
        public readonly List<Market> Markets = new List<Market>();
        /// <summary>Betdaq's markets: the UK races again, as Betdaq shows them.</summary>
        public readonly List<Market> Betdaq = new List<Market>();
        public readonly List<Bet> Bets = new List<Bet>();
        public readonly List<Posting> Postings = new List<Posting>();
        private readonly Dictionary<string, double> balances = new Dictionary<string, double>();
        private long nextBetId = 100000;
        private long sequence;

        /// <summary>
        /// Loads the races file: one race a line, "market id;UK or AU;event type id;country;meeting;
        /// venue;market name;minutes from now to the off;runners", runners "selection id=name@price"
        /// joined by '|'. A race finishes halfway between its off and its result, minutesToResult after the off.
        /// </summary>
        public Exchange(string racesFile, double minutesToResult)
        {
            DateTime now = DateTime.UtcNow;
            var countries = new Dictionary<string, int>();
            var meetings = new Dictionary<string, int>();
            foreach (string line in File.ReadAllLines(racesFile))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                string[] f = line.Split(';');
                var market = new Market
                {
                    Id = int.Parse(f[0]),
                    ExchangeId = f[1] == "AU" ? 2 : 1,
                    EventTypeId = int.Parse(f[2]),
                    Country = f[3],
                    Meeting = f[4],
                    Venue = f[5],
                    Name = f[6],
                    Start = now.AddMinutes(double.Parse(f[7], CultureInfo.InvariantCulture))
                };
                // A whole number of minutes puts the off on the minute, as on a race card.
                if (!f[7].Contains("."))
                    market.Start = new DateTime(market.Start.Ticks - market.Start.Ticks % TimeSpan.TicksPerMinute, DateTimeKind.Utc).AddMinutes(1);
                market.Finish = market.Start.AddMinutes(minutesToResult / 2);
                market.Result = market.Start.AddMinutes(minutesToResult);
                market.CountryEventId = Id(countries, market.EventTypeId + market.Country, 1000);
                market.MeetingEventId = Id(meetings, market.EventTypeId + market.Country + market.Meeting, 2000);
                foreach (string r in f[8].Split('|'))
                {
                    string[] idRest = r.Split(new[] { '=' }, 2), namePrice = idRest[1].Split('@');
                    market.Runners.Add(NewRunner(int.Parse(idRest[0]), namePrice[0], market.Runners.Count + 1, double.Parse(namePrice[1], CultureInfo.InvariantCulture)));
                }
                market.Winner = DrawWinner(market);
                Markets.Add(market);
                if (market.ExchangeId == 1)
                    Betdaq.Add(BetdaqMarket(market));
            }
        }

        /// <summary>A runner with its offers: three levels each side of its starting price.</summary>
        private static Runner NewRunner(int id, string name, int cloth, double price)
        {
            var runner = new Runner { Id = id, Name = name, Cloth = cloth, Price = price, LastPrice = price };
            double back = price, lay = price;
            for (int level = 1; level <= 3; level++)
            {
                lay = Ladder.Up(lay);
                runner.ToBack[back] = 100 * level;
                runner.ToLay[lay] = 100 * level;
                back = Ladder.Down(back);
            }
            runner.Traded[price] = Math.Round(3000 / price);
            return runner;
        }

        /// <summary>
        /// The race as Betdaq shows it: its own market and selection ids (BetdaqIds + the Betfair
        /// ones), greyhounds named by their trap ("Trap 1"), offers of its own, the same winner.
        /// </summary>
        private static Market BetdaqMarket(Market race)
        {
            var market = new Market
            {
                Id = BetdaqIds + race.Id, ExchangeId = race.ExchangeId, EventTypeId = race.EventTypeId, Country = race.Country, Meeting = race.Meeting, Venue = race.Venue,
                Name = race.Name, CountryEventId = race.CountryEventId, MeetingEventId = race.MeetingEventId, Start = race.Start, Finish = race.Finish, Result = race.Result
            };
            foreach (Runner r in race.Runners)
                market.Runners.Add(NewRunner(BetdaqIds + r.Id, race.EventTypeId == 4339 ? "Trap " + r.Cloth : r.Name, r.Cloth, r.Price));
            market.Winner = market.Runners[race.Runners.IndexOf(race.Winner)];
            return market;
        }

        private static int Id(Dictionary<string, int> ids, string key, int first)
        {
            if (!ids.ContainsKey(key))
                ids[key] = first + ids.Count;
            return ids[key];
        }

        /// <summary>The winner, drawn once per market with the chances its prices give.</summary>
        private static Runner DrawWinner(Market market)
        {
            double draw = new Random(market.Id).NextDouble() * market.Runners.Sum(r => 1 / r.Price);
            foreach (Runner runner in market.Runners)
            {
                draw -= 1 / runner.Price;
                if (draw <= 0)
                    return runner;
            }
            return market.Runners.Last();
        }

        public static double CommissionRate(string wallet) => wallet.StartsWith("BQ:") ? 0.02 : 0.05;

        public Market Market(int id, int exchangeId) => Markets.FirstOrDefault(m => m.Id == id && m.ExchangeId == exchangeId);

        public double Balance(string wallet) => balances.TryGetValue(wallet, out double b) ? b : StartingBalance;

        /// <summary>The worst a wallet can lose on its open markets: matched bets at their worst outcome, unmatched ones in full.</summary>
        public double Exposure(string wallet)
        {
            double exposure = 0;
            foreach (var market in Bets.Where(b => b.Wallet == wallet && !b.Profit.HasValue).GroupBy(b => b.Market))
            {
                double worst = market.Key.Runners.Min(w => market.Sum(b => b.Runner == w ? b.IfWins : b.IfLoses));
                exposure += Math.Max(0, -worst) + market.Sum(b => b.UnmatchedLiability);
            }
            return Math.Round(exposure, 2);
        }

        public double Available(string wallet) => Math.Round(Balance(wallet) - Exposure(wallet), 2);

        /// <summary>
        /// Places a bet and matches what it can against the offers shown. Returns the bet, or null
        /// with the reason: "MARKET_NOT_ACTIVE", "INVALID_SIZE" or "INSUFFICIENT_BALANCE".
        /// </summary>
        public Bet Place(string wallet, Market market, Runner runner, bool lay, double price, double size, string category, bool keepInPlay, double minimumStake, out string error)
        {
            DateTime now = DateTime.UtcNow;
            error = market == null || runner == null || market.Status(now) != "ACTIVE" || category != "E" && market.Off ? "MARKET_NOT_ACTIVE"
                : size < minimumStake || price < 1.01 || price > 1000 ? "INVALID_SIZE"
                : (lay ? size * (price - 1) : size) > Available(wallet) ? "INSUFFICIENT_BALANCE" : null;
            if (error != null)
                return null;
            var bet = new Bet { Id = ++nextBetId, Wallet = wallet, Market = market, Runner = runner, Lay = lay, Price = price, Size = size, Unmatched = size, Category = category, KeepInPlay = keepInPlay, Placed = now };
            Bets.Add(bet);
            if (category == "E")
                Match(bet, now);
            Touch(bet);
            return bet;
        }

        private static void Match(Bet bet, DateTime now)
        {
            SortedDictionary<double, double> offers = bet.Lay ? bet.Runner.ToLay : bet.Runner.ToBack;
            while (bet.Unmatched > 0)
            {
                var best = bet.Lay ? offers.FirstOrDefault(o => o.Value > 0 && o.Key <= bet.Price) : offers.LastOrDefault(o => o.Value > 0 && o.Key >= bet.Price);
                if (best.Value <= 0)
                    break;
                double amount = Math.Min(bet.Unmatched, best.Value);
                offers[best.Key] = Math.Round(best.Value - amount, 2);
                bet.Runner.Traded[best.Key] = (bet.Runner.Traded.TryGetValue(best.Key, out double t) ? t : 0) + amount;
                bet.Runner.LastPrice = best.Key;
                bet.Matched = Math.Round(bet.Matched + amount, 2);
                bet.MatchedValue += amount * best.Key;
                bet.Unmatched = Math.Round(bet.Unmatched - amount, 2);
                bet.MatchedAt = now;
            }
        }

        /// <summary>Takes back what is unmatched of a bet: cancelled ("C") or lapsed ("L").</summary>
        public void Close(Bet bet, string how)
        {
            bet.Unmatched = 0;
            if (bet.Matched == 0)
                bet.Closed = how;
            Touch(bet);
        }

        private void Touch(Bet bet) => bet.Sequence = ++sequence;

        /// <summary>
        /// Brings every race up to the clock: at the off, starting-price bets are matched at the
        /// runner's price and other unmatched bets lapse unless kept in play; when the race finishes
        /// its winner is traded at 1.01; at the result, bets are settled and each wallet gets its
        /// net profit or loss less commission on a net win.
        /// </summary>
        public void Advance()
        {
            DateTime now = DateTime.UtcNow;
            foreach (Market market in Markets.Concat(Betdaq))
            {
                List<Bet> open = Bets.Where(b => b.Market == market && !b.Profit.HasValue && b.Closed == null).ToList();
                if (!market.Off && now >= market.Start)
                {
                    market.Off = true;
                    foreach (Bet bet in open.Where(b => b.Unmatched > 0))
                    {
                        if (bet.Category != "E" && (bet.Lay ? bet.Runner.Price <= bet.Price : bet.Runner.Price >= bet.Price))
                        {
                            bet.Matched = bet.Size;
                            bet.MatchedValue = bet.Size * bet.Runner.Price;
                            bet.Unmatched = 0;
                            bet.MatchedAt = now;
                            Touch(bet);
                        }
                        else if (bet.Category != "E" || !bet.KeepInPlay)
                            Close(bet, "L");
                    }
                }
                if (!market.Finished && now >= market.Finish)
                {
                    market.Finished = true;
                    market.Winner.Traded[1.01] = (market.Winner.Traded.TryGetValue(1.01, out double t) ? t : 0) + 500;
                }
                if (!market.Settled && now >= market.Result)
                {
                    market.Settled = true;
                    foreach (Bet bet in open.Where(b => b.Unmatched > 0))
                        Close(bet, "L");
                    foreach (var wallet in open.Where(b => b.Matched > 0).GroupBy(b => b.Wallet))
                    {
                        foreach (Bet bet in wallet)
                        {
                            bet.Profit = Math.Round(bet.Runner == market.Winner ? bet.IfWins : bet.IfLoses, 2);
                            Touch(bet);
                            Postings.Add(new Posting { Wallet = wallet.Key, Time = now, BetId = bet.Id, Amount = bet.Profit.Value });
                        }
                        double net = wallet.Sum(b => b.Profit.Value);
                        double commission = Math.Round(Math.Max(0, net) * CommissionRate(wallet.Key), 2);
                        if (commission > 0)
                            Postings.Add(new Posting { Wallet = wallet.Key, Time = now, Amount = -commission });
                        balances[wallet.Key] = Math.Round(Balance(wallet.Key) + net - commission, 2);
                    }
                }
            }
        }

        public long LastSequence(string wallet) => Bets.Where(b => b.Wallet == wallet).Select(b => b.Sequence).DefaultIfEmpty(0).Max();
    }

    /// <summary>The exchanges' price ladder: 1.01 to 1000 in steps that grow with the price.</summary>
    public static class Ladder
    {
        private static double Step(double p) => p < 2 ? 0.01 : p < 3 ? 0.02 : p < 4 ? 0.05 : p < 6 ? 0.1 : p < 10 ? 0.2 : p < 20 ? 0.5 : p < 30 ? 1 : p < 50 ? 2 : p < 100 ? 5 : 10;

        public static double Up(double p) => Math.Min(1000, Math.Round(p + Step(p), 2));

        public static double Down(double p) => Math.Max(1.01, Math.Round(p - Step(p - 0.001), 2));

        public static IEnumerable<double> All()
        {
            for (double p = 1.01; p < 1000; p = Up(p))
                yield return p;
            yield return 1000;
        }
    }
}
