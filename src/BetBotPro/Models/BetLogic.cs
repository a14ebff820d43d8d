/*
 * Bundles the selected runner ids, the bets waiting to be placed and a system-conditions monitor.
 * The constructor creates empty lists and a new monitor, so none of them starts null.
 */
using System.Collections.Generic;

namespace BetBotPro.Models
{
    public class BetLogic
    {
        public List<long> RunnersCurrentlySelected { get; set; }
        public List<BetToPlace> BetsToPlaceList { get; set; }
        public SystemConditionsMonitor SysCond { get; set; }


        public BetLogic()
        {
            RunnersCurrentlySelected = new List<long>();
            BetsToPlaceList = new List<BetToPlace>();
            SysCond = new SystemConditionsMonitor();
        }
    }
}
