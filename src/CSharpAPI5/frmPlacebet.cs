/*
 * Builds a small fixed-size dialog entirely in code, with a price box, a stake box and a Place
 * button. On Place it sends the bet to the simulator or to the live exchange, depending on
 * SIMULATION_MODE as read at click time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CSharpAPI5.Utils;

namespace CSharpAPI5
{
    /// <summary>
    /// Places one bet on a runner ("B" back, "L" lay) at the price and stake entered: in
    /// simulation as a simulated bet, else on the exchange it was opened for.
    /// </summary>
    public class frmPlacebet : Form
    {
        /// <summary>
        /// Price stays between 1.01 and 1000 in hundredths. Stake has NumericUpDown's default
        /// minimum of 0, tops out at 100000 and starts at 2.
        /// </summary>
        private readonly NumericUpDown price = new NumericUpDown() { DecimalPlaces = 2, Minimum = 1.01m, Maximum = 1000, Location = new Point(60, 35) };
        private readonly NumericUpDown stake = new NumericUpDown() { DecimalPlaces = 2, Maximum = 100000, Value = 2, Location = new Point(60, 60) };

        public frmPlacebet(int marketId, int selectionId, int asianLineId, string bettype, double price1, BettingExchangeType exchange)
        {
            this.Text = (bettype == "B" ? "Back " : "Lay ") + selectionId + " in " + marketId;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(200, 125);
            // Setting Value outside the box's range would throw, so the suggested price is clamped
            // first. For example, 0.5 becomes 1.01 and 1500 becomes 1000.
            price.Value = Math.Max(price.Minimum, Math.Min(price.Maximum, (decimal)price1));
            // When the form is shown modally, DialogResult OK closes it once the click handler has
            // run. AcceptButton lets Enter do the same.
            Button place = new Button() { Text = "Place", DialogResult = DialogResult.OK, Location = new Point(60, 90) };
            place.Click += (sender, e) =>
            {
                // Only the exact string 1 selects simulation. The live call sets its first two
                // flags from whether the form was opened for the UK or the AUS exchange.
                if (Utilities.GetProperty("SIMULATION_MODE") == "1")
                    Bot.PlaceBetInSimulation(marketId, selectionId, bettype, (double)price.Value, (double)stake.Value);
                else
                    Bot.PlaceBet(exchange == BettingExchangeType.UK, exchange == BettingExchangeType.AUS, marketId, selectionId, bettype, (double)price.Value, (double)stake.Value, 0, 0);
            };
            this.Controls.AddRange(new Control[] { new Label() { Text = "Price", Location = new Point(10, 37), Width = 45 }, price, new Label() { Text = "Stake", Location = new Point(10, 62), Width = 45 }, stake, place });
            this.AcceptButton = place;
        }
    }
}
