/*
 * Holds two things: a minimal table model (Grid, GridRow, CellStyle, GridCheckBox) that copies a
 * DataTable into ordered string cells, and a WinForms row control that shows one runner with three
 * back and three lay price buttons. MarketViewRow is bound to a UK or AU market and runner when it
 * is built, and DisplayPrices then writes prices into the button texts. A click reads the clicked
 * button's text back as the price and opens a modal frmPlacebet dialog with that exchange's
 * market, selection and asian-line ids and a back or lay code.
 */
using System;
using System.Collections.Generic;
using BetBot.betfair.UK.exchange;
using System.Web.Security;
using BetBot.betfair.AU.exchange;
using System.Web.Services.Protocols;
using CommonGenius.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using BetBot;
using Newtonsoft.Json;
using CSharpAPI5.Utils;


namespace CSharpAPI5
{
    /// <summary>
    /// Rows is created empty in the constructor and grows only through DataSource or direct edits
    /// to the list.
    /// </summary>
    public class Grid
    {
        public bool Enabled;
        public List<GridRow> Rows;
        public DataTable DataSource
        {
            set
            {
                // Assigning appends one GridRow per DataRow and never clears rows already present,
                // so assigning twice duplicates them.
                DataTable dt = value;
                // A null table throws here, since dt.Rows is read before any row is added.
                foreach (DataRow dr in dt.Rows)
                {
                    // The new row is always the last element, so Rows[Rows.Count - 1] below writes
                    // into it.
                    Rows.Add(new GridRow());
                    int counter = 0;
                    // Cell keys are the column positions "0", "1", "2"… rather than column names,
                    // and DBNull values become empty strings.
                    foreach (object item in dr.ItemArray)
                        Rows[Rows.Count - 1].Cells[(counter++).ToString() ?? ""] = item.ToString();
                }
            }
        }

        public Grid()
        {
            Rows = new List<GridRow>();
        }
    }

    public class GridRow
    {
        /// <summary>
        /// Keyed by column position as DataSource sets it, in insertion order, so cells enumerate
        /// in the table's column order.
        /// </summary>
        public OrderedDictionary<string, string> Cells;
        /// <summary>
        /// Each row gets its own CellStyle, so colouring one row leaves the others unchanged; both
        /// colours start as Color.Empty.
        /// </summary>
        public CellStyle DefaultCellStyle = new CellStyle();

        public GridRow()
        {
            Cells = new OrderedDictionary<string, string>();
        }
    }

    public class CellStyle
    {
        public System.Drawing.Color BackColor;
        public System.Drawing.Color ForeColor;

        public CellStyle()
        {
        }
    }

    public class GridCheckBox
    {
        public bool Checked;
        public bool Visible;

        public GridCheckBox()
        {
        }
    }

    /// <summary>
    /// One runner row bound to either the UK or the AU exchange, never both.
    /// </summary>
    public class MarketViewRow : System.Windows.Forms.UserControl
    {

        /// <summary>
        /// The buttons dock right in reverse of the order they are added to Controls, so from the
        /// right edge sit btnLay3, btnLay2, btnLay, btnBack, btnBack2 and btnBack3, which puts the
        /// best back and lay prices side by side. Each button is 55 wide, so with 2 of padding on
        /// each side the filling label gets 880 − 2 − 2 − 6 × 55 = 546.
        /// </summary>
        private System.Windows.Forms.Button btnLay3;
        private System.Windows.Forms.Button btnLay2;
        private System.Windows.Forms.Button btnLay;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnBack2;
        private System.Windows.Forms.Button btnBack3;
        private Label lblRunner;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// After construction at most one runner field is non-null, and the click handlers choose
        /// the exchange from whichever market field is set.
        /// </summary>
        private BetBot.betfair.UK.exchange.Market m_marketUK;
        private BetBot.betfair.UK.exchange.Runner m_runnerUK;
        
        private BetBot.betfair.AU.exchange.Market m_marketAU;
        private BetBot.betfair.AU.exchange.Runner m_runnerAU;

        /// <summary>
        /// With both runners null nothing is stored, the label stays blank, and Runner and RunnerAU
        /// both return null.
        /// </summary>
        public MarketViewRow(BetBot.betfair.UK.exchange.Market marketUK, BetBot.betfair.UK.exchange.Runner runnerUK, 
            BetBot.betfair.AU.exchange.Market marketAU, BetBot.betfair.AU.exchange.Runner runnerAU)
        {
            InitializeComponent();
            if (runnerUK != null)
            {
                m_marketUK = marketUK;
                m_runnerUK = runnerUK;
                m_marketAU=null;
                m_runnerAU=null;
                lblRunner.Text = runnerUK.name;
            }
            // The AU branch runs second and clears the UK fields, so if both runners are passed
            // the row shows and bets on the AU runner.
            if (runnerAU != null)
            {
                m_marketAU = marketAU;
                m_runnerAU = runnerAU;
                m_marketUK = null;
                m_runnerUK = null;
                lblRunner.Text = runnerAU.name;
            }

            

        }

        /// <summary>
        /// Null when the row is bound to an AU runner.
        /// </summary>
        public BetBot.betfair.UK.exchange.Runner Runner
        {
            get { return m_runnerUK; }
        }

        /// <summary>
        /// Null when the row is bound to a UK runner or to none.
        /// </summary>
        public BetBot.betfair.AU.exchange.Runner RunnerAU
        {
            get { return m_runnerAU; }
        }

        /// <summary>
        /// A price of 0 leaves its button blank, and a blank button opens the dialog at 1.01.
        /// </summary>
        public void DisplayPrices(string currency, 
            double backPrice1, double backAmountAvailable1, 
            double backPrice2, double backAmountAvailable2, 
            double backPrice3, double backAmountAvailable3, 
            double layPrice1, double layAmountAvailable1, 
            double layPrice2, double layAmountAvailable2, 
            double layPrice3, double layAmountAvailable3)
        {
            // For backPrice1 = 3.45 the button reads "3.45", and clicking it offers 3.45 as the
            // back price.
            this.btnBack.Text = backPrice1 != 0 ? backPrice1.ToString() : string.Empty;
            this.btnBack2.Text = backPrice2 != 0 ? backPrice2.ToString() : string.Empty;
            this.btnBack3.Text = backPrice3 != 0 ? backPrice3.ToString() : string.Empty;
            this.btnLay.Text = layPrice1 != 0 ? layPrice1.ToString() : string.Empty;
            this.btnLay2.Text = layPrice2 != 0 ? layPrice2.ToString() : string.Empty;
            this.btnLay3.Text = layPrice3 != 0 ? layPrice3.ToString() : string.Empty;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call (disposing true), not from a
            // finalizer; base.Dispose then releases the child controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnLay3 = new System.Windows.Forms.Button();
            this.btnLay2 = new System.Windows.Forms.Button();
            this.btnLay = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnBack2 = new System.Windows.Forms.Button();
            this.btnBack3 = new System.Windows.Forms.Button();
            this.lblRunner = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnLay3
            // 
            this.btnLay3.BackColor = System.Drawing.Color.White;
            this.btnLay3.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnLay3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLay3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLay3.Location = new System.Drawing.Point(823, 0);
            this.btnLay3.Name = "btnLay3";
            this.btnLay3.Size = new System.Drawing.Size(55, 46);
            this.btnLay3.TabIndex = 29;
            this.btnLay3.Click += new System.EventHandler(this.btnLay_Click);
            // 
            // btnLay2
            // 
            this.btnLay2.BackColor = System.Drawing.Color.White;
            this.btnLay2.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnLay2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLay2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLay2.Location = new System.Drawing.Point(768, 0);
            this.btnLay2.Name = "btnLay2";
            this.btnLay2.Size = new System.Drawing.Size(55, 46);
            this.btnLay2.TabIndex = 30;
            this.btnLay2.Click += new System.EventHandler(this.btnLay_Click);
            // 
            // btnLay
            // 
            this.btnLay.BackColor = System.Drawing.Color.Orchid;
            this.btnLay.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnLay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLay.Location = new System.Drawing.Point(713, 0);
            this.btnLay.Name = "btnLay";
            this.btnLay.Size = new System.Drawing.Size(55, 46);
            this.btnLay.TabIndex = 31;
            this.btnLay.Click += new System.EventHandler(this.btnLay_Click);
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.LightBlue;
            this.btnBack.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBack.Location = new System.Drawing.Point(658, 0);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(55, 46);
            this.btnBack.TabIndex = 32;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnBack2
            // 
            this.btnBack2.BackColor = System.Drawing.Color.White;
            this.btnBack2.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnBack2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBack2.Location = new System.Drawing.Point(603, 0);
            this.btnBack2.Name = "btnBack2";
            this.btnBack2.Size = new System.Drawing.Size(55, 46);
            this.btnBack2.TabIndex = 33;
            this.btnBack2.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnBack3
            // 
            this.btnBack3.BackColor = System.Drawing.Color.White;
            this.btnBack3.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnBack3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBack3.Location = new System.Drawing.Point(548, 0);
            this.btnBack3.Name = "btnBack3";
            this.btnBack3.Size = new System.Drawing.Size(55, 46);
            this.btnBack3.TabIndex = 34;
            this.btnBack3.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // lblRunner
            // 
            this.lblRunner.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRunner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblRunner.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRunner.Location = new System.Drawing.Point(2, 0);
            this.lblRunner.Name = "lblRunner";
            this.lblRunner.Size = new System.Drawing.Size(546, 46);
            this.lblRunner.TabIndex = 35;
            this.lblRunner.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MarketViewRow
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lblRunner);
            this.Controls.Add(this.btnBack3);
            this.Controls.Add(this.btnBack2);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnLay);
            this.Controls.Add(this.btnLay2);
            this.Controls.Add(this.btnLay3);
            this.DockPadding.Bottom = 2;
            this.DockPadding.Left = 2;
            this.DockPadding.Right = 2;
            this.Name = "MarketViewRow";
            this.Size = new System.Drawing.Size(880, 48);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Shared by all three back buttons; the price comes from the clicked button's own text.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            // The cast relies on this handler being attached only to the three back buttons in
            // InitializeComponent.
            Button button = (Button)sender;
            int marketId = 0;
            int selectionId = 0;
            int asianLineId = 0;
            BettingExchangeType bettingExchangeType = BettingExchangeType.UK;

            // Fallback used when the button text does not parse, such as a blank button for a zero
            // price.
            double price1 = 1.01;
            try
            {
                // Parses with the current culture, matching the culture DisplayPrices used to
                // format the text.
                price1 = Convert.ToDouble(button.Text.ToString());
            }
            catch
            {
            }

            // If neither market is set, the dialog opens with zero ids on the UK exchange.
            if (m_marketUK != null)
            {
                // The constructor sets a market field only in the branch whose runner is non-null,
                // so the runner read here is set whenever its market is.
                marketId = m_marketUK.marketId;
                selectionId = m_runnerUK.selectionId;
                asianLineId = m_runnerUK.asianLineId;
                bettingExchangeType = BettingExchangeType.UK;
            }

            // Checked after the UK block, so an AU market takes precedence.
            if (m_marketAU != null)
            {
                marketId = m_marketAU.marketId;
                selectionId = m_runnerAU.selectionId;
                asianLineId = m_runnerAU.asianLineId;
                bettingExchangeType = BettingExchangeType.AUS;
            }

            // "B" marks a back bet; btnLay_Click passes "L" for lay.
            using (frmPlacebet f = new frmPlacebet(marketId, selectionId, asianLineId, "B",price1, bettingExchangeType))
            {
                // ShowDialog blocks until the dialog closes, so the handler returns only after the
                // bet form is dismissed.
                f.ShowDialog();
                f.Dispose();
            }            

          

        }

        /// <summary>
        /// Shared by all three lay buttons and mirrors btnBack_Click except for the side code.
        /// </summary>
        private void btnLay_Click(object sender, System.EventArgs e)
        {
            // Attached only to the three lay buttons, so this cast holds as well.
            Button button = (Button)sender;
            int marketId = 0;
            int selectionId = 0;
            int asianLineId = 0;
            BettingExchangeType bettingExchangeType = BettingExchangeType.UK;
            double price1 = 1.01;
            try
            {
                price1 = Convert.ToDouble(button.Text.ToString());
            }
            catch
            {
            }

            if (m_marketUK != null)
            {
                marketId = m_marketUK.marketId;
                selectionId = m_runnerUK.selectionId;
                asianLineId = m_runnerUK.asianLineId;
                bettingExchangeType = BettingExchangeType.UK;
            }

            if (m_marketAU != null)
            {
                marketId = m_marketAU.marketId;
                selectionId = m_runnerAU.selectionId;
                asianLineId = m_runnerAU.asianLineId;
                bettingExchangeType = BettingExchangeType.AUS;
            }

            using (frmPlacebet f = new frmPlacebet(marketId, selectionId, asianLineId, "L", price1, bettingExchangeType))
            {
                f.ShowDialog();
                f.Dispose();
            }  

        }


    }
}
