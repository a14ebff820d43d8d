/*
 * Checks that ProcessPerformanceCounter.GetInstanceName gives a name ending in the current process
 * id in square brackets, with no round brackets anywhere.
 */
using System.Diagnostics;
using BetBot.Utils;
using Xunit;

namespace BetBot.Tests
{
    public class ProcessCounterTests
    {
        [Fact]
        public void InstanceNameEndsWithThePidInBrackets()
        {
            string name = ProcessPerformanceCounter.GetInstanceName();

            Assert.EndsWith("[" + Process.GetCurrentProcess().Id + "]", name);
            Assert.DoesNotContain("(", name);
        }
    }
}
