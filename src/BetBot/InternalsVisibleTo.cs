// The stake plans (Stake_Plans/*) are internal classes; their tests reach them from BetBot.Tests.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BetBot.Tests")]
