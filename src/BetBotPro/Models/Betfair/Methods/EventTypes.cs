/*
 * Maps sport and exchange identifiers to enum members so code can work with named values instead
 * of raw ids. Each event type carries a System.ComponentModel Description attribute holding
 * readable text for display, while the member's numeric value is the id itself. Casting an integer
 * id gives the matching member, and converting a member to int gives the id back.
 */
using System.ComponentModel;


namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// Values are set explicitly to 1 and 2 with no zero member, so default(ExchangeIdEnum) is 0,
    /// which names no member.
    /// </summary>
    public enum ExchangeIdEnum
    {
        UK = 1,
        AUS = 2
    }

    /// <summary>
    /// Every value is assigned explicitly, so the numbers are ids and not positions; they have gaps
    /// and are not declared in numeric order (Netball, Yachting and Swimming sit among larger
    /// values). Enum.GetValues returns members sorted by value, not in this declaration order.
    /// Casting an id that has no member, such as 9, does not throw; it yields an unnamed enum
    /// value, so Enum.IsDefined is needed to tell known ids apart. Adding a member with an existing
    /// value would make two names share one id.
    /// </summary>
    public enum EventTypeIdEnum
    {
        [Description("Soccer")]
        Soccer = 1,
        [Description("Tennis")]
        Tennis = 2,
        [Description("Golf")]
        Golf = 3,
        [Description("Cricket")]
        Cricket = 4,
        [Description("Rugby Union")]
        RugbyUnion = 5,
        [Description("Boxing")]
        Boxing = 6,
        [Description("Horse Racing")]
        HorseRacing = 7,
        [Description("Motor Sport")]
        MotorSport = 8,
        [Description("Special Bets")]
        SpecialBets = 10,
        [Description("Cycling")]
        Cycling = 11,
        [Description("Rowing")]
        Rowing = 12,
        /// <summary>
        /// The description keeps "HorseRacing" joined, unlike the spaced "Horse Racing" above, so
        /// text built from descriptions differs between the two members.
        /// </summary>
        [Description("HorseRacing Todays Card")]
        HorseRacingTodaysCard = 13,
        [Description("Soccer Fixtures")]
        SoccerFixtures = 14,
        [Description("Greyhound Todays Card")]
        GreyhoundTodaysCard = 15,
        [Description("Rugby League")]
        RugbyLeague = 1477,
        [Description("Darts")]
        Darts = 3503,
        [Description("Athletics")]
        Athletics = 3988,
        [Description("Greyhound Racing")]
        GreyhoundRacing = 4339,
        [Description("Financial Bets")]
        FinancialBets = 6231,
        [Description("Snooker")]
        Snooker = 6422,
        [Description("American Football")]
        AmericanFootball = 6423,
        [Description("Baseball")]
        Baseball = 7511,
        [Description("Basketball")]
        Basketball = 7522,
        [Description("Hockey")]
        Hockey = 7523,
        [Description("Ice Hockey")]
        IceHockey = 7524,
        [Description("Sumo Wrestling")]
        SumoWrestling = 7525,
        [Description("Australian Rules")]
        AustralianRules = 61420,
        [Description("Gaelic Football")]
        GaelicFootball = 66598,
        [Description("Hurling")]
        Hurling = 66599,
        [Description("Pool")]
        Pool = 72382,
        [Description("Chess")]
        Chess = 136332,
        [Description("Trotting")]
        Trotting = 256284,
        [Description("Commonwealth Games")]
        CommonwealthGames = 300000,
        [Description("Poker")]
        Poker = 315220,
        [Description("Winter Sports")]
        WinterSports = 451485,
        [Description("Handball")]
        Handball = 468328,
        [Description("Badminton")]
        Badminton = 627555,
        [Description("International Rules")]
        InternationalRules = 678378,
        [Description("Bridge")]
        Bridge = 982477,
        [Description("Volleyball")]
        Volleyball = 998917,
        [Description("Bowls")]
        Bowls = 998919,
        [Description("Floorball")]
        Floorball = 998920,
        [Description("Netball")]
        Netball = 606611,
        [Description("Yachting")]
        Yachting = 998916,
        [Description("Swimming")]
        Swimming = 620576,
        [Description("Exchange Poker")]
        ExchangePoker = 1444073,
        [Description("Backgammon")]
        Backgammon = 1938544,
        [Description("GAA Sports")]
        GAASports = 2030972,
        [Description("Gaelic Games")]
        GaelicGames = 2152880,
        [Description("International Markets")]
        InternationalMarkets = 2264869,
        [Description("Politics")]
        Politics = 2378961,
    }
}
