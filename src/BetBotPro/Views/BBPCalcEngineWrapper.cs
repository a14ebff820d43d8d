/*
 * Evaluates one formula once for each runner in a list and returns a copy of every runner, tagged
 * with the formula's result as text and a Selection flag. A CalcEngine instance is set up in the
 * constructor, and Calculate depends on that setup: the culture, a "this" variable and two lookup
 * functions. The engine's "this" variable holds the position of the runner being evaluated. The
 * two functions, MatchIndex and FilterIndex, let a formula find another runner in the same list.
 * Each builds a LINQ Where predicate from a property name and a value, runs it over the wrapped
 * list, and returns that runner's Index or -1.
 */
using BetBotPro.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading;

namespace BetBotPro.Views
{

    /// <summary>
    /// Each instance owns its own engine and runner list, so formulas evaluated through one wrapper
    /// never see another wrapper's runners.
    /// </summary>
    public class BBPCalcEngineWrapper
    {
        /// <summary>
        /// Parses and evaluates formulas and calls back into MatchIndex and FilterIndex; Calculate
        /// changes its "this" variable before each evaluation.
        /// </summary>
        private CalcEngine.CalcEngine _ce = new CalcEngine.CalcEngine();
        /// <summary>
        /// Read by the MatchIndex and FilterIndex callbacks. Each wrapper holds its own, so every
        /// instance queries the runners it was constructed with.
        /// </summary>
        private ExtraScenarios2Market _dataContext;
        /// <summary>
        /// Used both as the engine's parsing culture and as the thread culture, so numbers in
        /// formulas and the text made from results use "." as the decimal separator, for example
        /// 1.5 rather than 1,5.
        /// </summary>
        private CultureInfo _cultureInfo = new CultureInfo("en-gb");

        public BBPCalcEngineWrapper(List<Runners> runners)
        {
            _dataContext = new ExtraScenarios2Market(runners);

            // The two Default settings apply to threads created later anywhere in the application
            // domain, while the two Thread.CurrentThread settings change only the thread running
            // this constructor.
            CultureInfo.DefaultThreadCurrentCulture = _cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = _cultureInfo;
            Thread.CurrentThread.CurrentCulture = _cultureInfo;
            Thread.CurrentThread.CurrentUICulture = _cultureInfo;

            // Makes number literals in formula text parse with the en-gb rules instead of the
            // machine's culture.
            _ce.CultureInfo = _cultureInfo;

            // Registers "this" before any formula runs; Calculate then overwrites it with each
            // runner's position.
            _ce.Variables.Add("this", 0);
            // MatchIndex reads two arguments (property name, value); FilterIndex reads six
            // (property name, operator, value, sort property, sort order, result position).
            _ce.RegisterFunction("MatchIndex", 2, MatchIndex);
            _ce.RegisterFunction("FilterIndex", 6, FilterIndex);

            _ce.DataContext = _dataContext;
        }

        /// <summary>
        /// Holds the runner list the wrapper queries; it keeps a reference to the caller's list,
        /// not a copy, so changes the caller makes to that list later are seen by later lookups.
        /// </summary>
        public class ExtraScenarios2Market
        {
            public ExtraScenarios2Market(List<Runners> runners)
            {
                Runners = runners;
            }

            /// <summary>
            /// The setter is private, so only the constructor assigns the list.
            /// </summary>
            public List<Runners> Runners { get; private set; }
        }

        /// <summary>
        /// Returns one cloned runner per input runner, in list order; an empty list gives an empty
        /// result. The formula is parsed again for every runner.
        /// </summary>
        public List<Runners> Calculate(string formula)
        {
            List<Runners> results = new List<Runners>();
            for (int i = 0; i < _dataContext.Runners.Count; i++)
            {
                string v;
                try
                {
                    // Must be set before Parse and Evaluate so that "this" in the formula refers
                    // to runner i; for a three-runner list, "this" takes the values 0, 1 and 2 in
                    // turn.
                    _ce.Variables["this"] = i;
                    object result = _ce.Parse(formula).Evaluate();
                    // A null result becomes the text "null" so that FormulaResult is never null.
                    v = result == null ? "null" : result.ToString();
                }
                catch (Exception ex)
                {
                    // Any failure, including unknown property names or operators inside MatchIndex
                    // and FilterIndex, is stored as text for this runner only, and the loop goes
                    // on to the next runner.
                    v = "Error: " + ex.Message;
                }
                // Results are written to a copy, so the list that MatchIndex and FilterIndex query
                // keeps its original FormulaResult and Selection values throughout the loop.
                Runners r = Clone(_dataContext.Runners[i]);
                r.FormulaResult = v;
                // Selection is true only when the text is "true" in any case, for example a
                // boolean true that becomes "True"; "1", "null" and error text all give false.
                r.Selection = v.Equals("true", StringComparison.OrdinalIgnoreCase);
                results.Add(r);
            }
            return results;
        }

        /// <summary>
        /// Returns the lowest Index among runners whose named property equals the second argument,
        /// or -1 when none match.
        /// </summary>
        private object MatchIndex(List<CalcEngine.Expression> p)
        {
            // This name is used twice: lowercased to choose a case below, and as given to look up
            // the property on Runners.
            string variableName = (string)p[0];

            var qry = _dataContext.Runners.AsQueryable();

            var expCandidate = Expression.Parameter(typeof(Runners), "x");
            // Throws if Runners has no property by this name; Calculate then records the message
            // as error text.
            Expression propertyEx = Expression.Property(expCandidate, variableName);

            Expression hasValueExpr = null;
            Expression valueExpr = null;
            Expression constantExpr = null;
            Expression equalsExpr = null;
            Expression propertyOperatorExpression = null;

            // A name that matches no case leaves propertyOperatorExpression null, and
            // Expression.Lambda then throws.
            switch (variableName.ToLower())
            {
                case "index":
                    // constantExpressionInt and constantExpressionString are declared here and in
                    // the marketname case. Like hasValueExpr to equalsExpr, they are shared by later cases through
                    // switch-block scope.
                    Expression constantExpressionInt = Expression.Constant((int)(double)p[1], typeof(int));
                    // The double argument is truncated to int before comparing, so a value of 3.7
                    // matches Index 3.
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionInt);
                    break;
                case "marketname":
                    Expression constantExpressionString = Expression.Constant((string)p[1], typeof(string));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionString);
                    break;
                case "markettype":
                    constantExpressionString = Expression.Constant((string)p[1], typeof(string));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionString);
                    break;
                case "eventname":
                    constantExpressionString = Expression.Constant((string)p[1], typeof(string));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionString);
                    break;
                case "venue":
                    constantExpressionString = Expression.Constant((string)p[1], typeof(string));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionString);
                    break;
                case "starttime":
                    constantExpressionString = Expression.Constant((string)p[1], typeof(string));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionString);
                    break;
                case "selectionid":
                    // Truncated to long, so selection ids are compared as whole numbers.
                    Expression constantExpressionLong = Expression.Constant((long)(double)p[1], typeof(long));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionLong);
                    break;
                case "runnername":
                    constantExpressionString = Expression.Constant((string)p[1], typeof(string));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionString);
                    break;
                case "sortpriority":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    // Value is read only when HasValue is true, because AndAlso stops at false; a
                    // runner with no value never matches.
                    valueExpr = Expression.Property(propertyEx, "Value");
                    // Floating-point equality is exact, so a value of 2.02 matches only a stored
                    // 2.02, not 2.0200001.
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    // The result is the test x.P.HasValue && x.P.Value == constant.
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "backprice":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "backsize":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "layprice":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "laysize":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                // Rank is compared directly with no HasValue check, like Index, after truncating
                // the argument to int.
                case "rank":
                    constantExpressionInt = Expression.Constant((int)(double)p[1], typeof(int));
                    propertyOperatorExpression = Expression.Equal(propertyEx, constantExpressionInt);
                    break;
                case "clothnumber":
                     /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "stalldraw":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);                 
                    break;
                case "percentagemoney":
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "lastpricetraded":
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "bsp":
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "money":
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
                case "totalmatched":
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[1], typeof(double));
                    equalsExpr = Expression.Equal(valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, equalsExpr);
                    break;
            }

            // Wraps the test as x => test, using the same parameter object that propertyEx was
            // built on; a different parameter would make the lambda invalid.
            var binaryExpression = Expression.Lambda<Func<Runners, bool>>(propertyOperatorExpression, expCandidate);

            // Builds a call to Queryable.Where over the list's queryable, which runs in memory
            // when the query is enumerated.
            MethodCallExpression whereCallExpression = Expression.Call(
                typeof(Queryable),
                "Where",
                new Type[] { qry.ElementType },
                qry.Expression,
                binaryExpression);

            // Matches are sorted by Index before taking the first, so if runners with Index 5 and
            // 2 both match, 2 is returned whatever their list order.
            List<Runners> results = qry.Provider.CreateQuery<Runners>(whereCallExpression).OrderBy(x => x.Index).ToList();

            // -1 is returned when no runner matches.
            int result = -1;
            if (results.Count > 0)
            {
                result = results[0].Index;
            }
            
            return result;
        }

        /// <summary>
        /// Filters runners with a chosen operator, sorts the matches by a named property, and
        /// returns the Index of the match at a zero-based position, or -1.
        /// </summary>
        private object FilterIndex(List<CalcEngine.Expression> p)
        {
            string variableName = (string)p[0];
            string propertyOperator = (string)p[1];
            string sortBy = (string)p[3];
            string order = (string)p[4];
            // Truncated, so a position of 1.9 becomes 1, the second match.
            int resultsIndex = (int)(double)p[5];
            string sortOrder = "ASC";
            // Any order other than "desc", in any case, sorts ascending.
            if (order.Equals("desc", StringComparison.OrdinalIgnoreCase))
            {
                sortOrder = "DESC";
            }

            var qry = _dataContext.Runners.AsQueryable();

            var expCandidate = Expression.Parameter(typeof(Runners), "x");
            Expression propertyEx = Expression.Property(expCandidate, variableName);
            
            Expression property1 = null;
            Expression constantExpr = null;
            Expression comparisonExpr = null;
            Expression propertyOperatorExpression = null;

            // An unknown property name leaves propertyOperatorExpression null, and an unknown
            // operator makes GetPropertyOperatorExpression return null. Both make the later Lambda
            // or AndAlso call throw.
            switch (variableName.ToLower())
            {
                case "index":
                    // The constant is typed to match the property, because the comparison built
                    // below needs both sides to have the same type.
                    property1 = Expression.Constant((int)(double)p[2], typeof(int));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "marketname":
                    // Strings have no ordering operators for Expression.GreaterThan and the like,
                    // so only "=", "==", "!=" and "<>" work on string properties; the others
                    // throw.
                    property1 = Expression.Constant((string)p[2], typeof(string));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "markettype":
                    property1 = Expression.Constant((string)p[2], typeof(string));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "venue":
                    property1 = Expression.Constant((string)p[2], typeof(string));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "eventname":
                    property1 = Expression.Constant((string)p[2], typeof(string));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "starttime":
                    property1 = Expression.Constant((string)p[2], typeof(string));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "selectionid":
                    property1 = Expression.Constant((long)(double)p[2], typeof(long));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "runnername":
                    property1 = Expression.Constant((string)p[2], typeof(string));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "sortpriority":
                    /* prop has value == true && */
                    Expression hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    Expression valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    // The operator is applied to the unwrapped Value, and the HasValue guard is
                    // added around it next, so runners with no value are dropped before sorting.
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "backprice":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "backsize":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "layprice":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "laysize":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "rank":
                    // Like Index, Rank is compared without a HasValue guard.
                    property1 = Expression.Constant((int)(double)p[2], typeof(int));
                    propertyOperatorExpression = GetPropertyOperatorExpression(propertyOperator, propertyEx, property1);
                    break;
                case "clothnumber":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "stalldraw":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "percentagemoney":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "lastpricetraded":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "bsp":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);                   
                    break;
                case "money":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
                case "totalmatched":
                    /* prop has value == true && */
                    hasValueExpr = Expression.Property(propertyEx, "HasValue");
                    valueExpr = Expression.Property(propertyEx, "Value");
                    constantExpr = Expression.Constant((double)p[2], typeof(double));
                    comparisonExpr = GetPropertyOperatorExpression(propertyOperator, valueExpr, constantExpr);
                    propertyOperatorExpression = Expression.AndAlso(hasValueExpr, comparisonExpr);
                    break;
            }

            var binaryExpression = Expression.Lambda<Func<Runners, bool>>(propertyOperatorExpression, expCandidate);

            MethodCallExpression whereCallExpression = Expression.Call(
                typeof(Queryable),
                "Where",
                new Type[] { qry.ElementType },
                qry.Expression,
                binaryExpression);

            // Builds a System.Linq.Dynamic.Core ordering string such as "BackPrice DESC". The sort
            // property can differ from the filtered one, and an unknown name throws when it is
            // parsed.
            string orderBy = sortBy + " " + sortOrder;
            // Filtering happens before sorting, so the position counts only matching runners.
            List<Runners> results = qry.Provider.CreateQuery<Runners>(whereCallExpression).OrderBy(orderBy).ToList();

            int result = -1;
            // With three matches, position 0 returns the first sorted match and position 3 returns
            // -1; a negative position also returns -1.
            if (resultsIndex >= 0 && results.Count > resultsIndex)
            {
                result = results[resultsIndex].Index;
            }

            return result;
        }

        /// <summary>
        /// Turns operator text into a comparison of two expressions of the same type: "=" and "=="
        /// give equality, "!=" and "&lt;&gt;" give inequality, and any other text gives null.
        /// ToLower has no effect on these symbols.
        /// </summary>
        private static Expression GetPropertyOperatorExpression(string propertyOperator, Expression property1, Expression property2)
        {
            switch (propertyOperator.ToLower())
            {
                case "=":
                case "==":
                    return Expression.Equal(property1, property2);
                case ">":
                    return Expression.GreaterThan(property1, property2);
                case "<":
                    return Expression.LessThan(property1, property2);
                case ">=":
                    return Expression.GreaterThanOrEqual(property1, property2);
                case "<=":
                    return Expression.LessThanOrEqual(property1, property2);
                case "!=":
                case "<>":
                    return Expression.NotEqual(property1, property2);
            }
            return null;
        }

        /// <summary>
        /// Copies each listed property into a new Runners object. Calculate overwrites the copied
        /// FormulaResult and Selection right after.
        /// </summary>
        private static Runners Clone(Runners toClone)
        {
            return new Runners
            {
                Index = toClone.Index,
                FormulaResult = toClone.FormulaResult,
                Selection = toClone.Selection,
                MarketName = toClone.MarketName,
                MarketType = toClone.MarketType,
                EventName = toClone.EventName,
                StartTime = toClone.StartTime,
                RunnerName = toClone.RunnerName,
                Rank = toClone.Rank,
                ClothNumber = toClone.ClothNumber,
                StallDraw = toClone.StallDraw,
                SortPriority = toClone.SortPriority,
                BackPrice = toClone.BackPrice,
                BackSize = toClone.BackSize,
                LayPrice = toClone.LayPrice,
                LaySize = toClone.LaySize,
                LastPriceTraded = toClone.LastPriceTraded,
                BSP = toClone.BSP,
                Money = toClone.Money,
                TotalMatched = toClone.TotalMatched,
                PercentageMoney = toClone.PercentageMoney,
                SelectionId = toClone.SelectionId,
                Venue = toClone.Venue,
            };
        }
    }
}
