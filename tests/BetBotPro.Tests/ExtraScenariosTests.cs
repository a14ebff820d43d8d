/*
 * Builds a runner filter on a Telerik QueryableCollectionView and saves it as XML with
 * PersistenceManager. It then hands that XML and a market snapshot to BetfairStreamingModel's
 * private ExtraScenariosConditionMet, which must report the condition as met.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using BetBotPro.Models.Betfair;
using BetBotPro.Settings;
using BetBotPro.Views;
using Betfair.ESAClient.Cache;
using Betfair.ESASwagger.Model;
using Telerik.Windows.Data;
using Telerik.Windows.Persistence;
using Telerik.Windows.Persistence.Services;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// Extra Scenarios 1: a saved runner filter, loaded by the streaming model into a view of a
    /// market's active runners, counts the runners that pass it.
    /// </summary>
    public class ExtraScenariosTests
    {
        [Fact]
        public void SavedFilterCountsTheMarketsRunnersThatPass()
        {
            // Rank 2 or better, or a back price above 10.
            ServiceProvider.RegisterPersistenceProvider<ICustomPropertyProvider>(typeof(QueryableCollectionView), new FilterDescriptorCustomPropertyProvider2());
            // The view holds no items, because the test needs only its filter.
            var edited = new QueryableCollectionView(new List<ExtraScenariosSourceItems>());
            // With Or, a runner passes when either descriptor holds.
            edited.FilterDescriptors.LogicalOperator = FilterCompositionLogicalOperator.Or;
            edited.FilterDescriptors.Add(new FilterDescriptor { Member = "Rank", Operator = FilterOperator.IsLessThanOrEqualTo, Value = 2 });
            edited.FilterDescriptors.Add(new FilterDescriptor { Member = "BackPrice", Operator = FilterOperator.IsGreaterThan, Value = 10.0 });
            string filterXml = new StreamReader(new PersistenceManager().Save(edited)).ReadToEnd();

            // Five active runners backed at 2, 4, 8, 12 and 20, and one removed: four pass.
            var snap = new MarketSnap { MarketDefinition = new MarketDefinition() };
            // Among the active runners, 2 and 4, the two lowest prices, pass on Rank, and 12 and
            // 20 pass on BackPrice; 8 fails both. Price 3 is the removed runner.
            foreach (double price in new[] { 12, 2, 20, 8, 4, 3 })
            {
                snap.MarketRunners.Add(new MarketRunnerSnap
                {
                    Definition = new RunnerDefinition { Status = price == 3 ? RunnerDefinition.StatusEnum.Removed : RunnerDefinition.StatusEnum.Active },
                    Prices = new MarketRunnerPrices { BestAvailableToBack = new List<LevelPriceSize> { new LevelPriceSize(0, price, 10) }, BestAvailableToLay = new List<LevelPriceSize>() },
                });
            }
            // GetUninitializedObject makes the model without running any constructor, so none of
            // the fields a constructor would set are set. Reflection is needed because the method
            // is non-public.
            var model = (BetfairStreamingModel)FormatterServices.GetUninitializedObject(typeof(BetfairStreamingModel));
            MethodInfo conditionMet = typeof(BetfairStreamingModel).GetMethod("ExtraScenariosConditionMet", BindingFlags.Instance | BindingFlags.NonPublic);

            // Called with the snapshot, the saved XML, and 4.0 for both numeric arguments, at a
            // point where four runners pass.
            Assert.True((bool)conditionMet.Invoke(model, new object[] { snap, filterXml, 4.0, 4.0 }));
        }
    }
}
