namespace CSharpAPI5
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadRacesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scheduleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extraScenariosToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeZoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameInstanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.includeCommission = new System.Windows.Forms.ToolStripMenuItem();
            this.minimizeToTrayOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.createDebugginInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openApplicationDataDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.supportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.label_servicestatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.serverstatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.l_ntpsync = new System.Windows.Forms.ToolStripStatusLabel();
            this.loadingLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.L_USERNAME = new System.Windows.Forms.Label();
            this.l_version2 = new System.Windows.Forms.Label();
            this.STATUS = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.WALLET = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.LOSSPOT = new System.Windows.Forms.Label();
            this.L_AccountFunds = new System.Windows.Forms.Label();
            this.accountFunds = new System.Windows.Forms.Label();
            this.L_AccountFundsAU = new System.Windows.Forms.Label();
            this.accountFundsAU = new System.Windows.Forms.Label();
            this.virtual_wallet = new System.Windows.Forms.CheckBox();
            this.exposureLabel = new System.Windows.Forms.Label();
            this.EXPOSURE = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.NEXT_STAKE = new System.Windows.Forms.Label();
            this.losseswins = new System.Windows.Forms.Label();
            this.l_no_winners = new System.Windows.Forms.Label();
            this.conswinners = new System.Windows.Forms.Label();
            this.l_no_losers = new System.Windows.Forms.Label();
            this.conslosers = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.l_unsettled = new System.Windows.Forms.Label();
            this.L_MAX_LOSS = new System.Windows.Forms.Label();
            this.L_STOP_ON_LOSS = new System.Windows.Forms.Label();
            this.L_NEXT_STAKEAU = new System.Windows.Forms.Label();
            this.NEXT_STAKEAU = new System.Windows.Forms.Label();
            this.datechooser = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.l_trapssequence = new System.Windows.Forms.Label();
            this.trapssequence = new System.Windows.Forms.Label();
            this.check_recovery = new System.Windows.Forms.CheckBox();
            this.text_recovery = new System.Windows.Forms.Label();
            this.bf_link = new System.Windows.Forms.LinkLabel();
            this.bf_statuslink = new System.Windows.Forms.LinkLabel();
            this.label6 = new System.Windows.Forms.Label();
            this.label_count = new System.Windows.Forms.Label();
            this.requestsps = new System.Windows.Forms.LinkLabel();
            this.mainGrid = new System.Windows.Forms.DataGridView();
            this.active = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ReloadButton = new System.Windows.Forms.Button();
            this.StartButton = new System.Windows.Forms.Button();
            this.StopButton = new System.Windows.Forms.Button();
            this.selectAll = new System.Windows.Forms.Button();
            this.invertSelections = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this.openPricesButton = new System.Windows.Forms.Button();
            this.panel_active = new System.Windows.Forms.Panel();
            this.label34 = new System.Windows.Forms.Label();
            this.panel_suspended = new System.Windows.Forms.Panel();
            this.label35 = new System.Windows.Forms.Label();
            this.panel_placedbet = new System.Windows.Forms.Panel();
            this.label36 = new System.Windows.Forms.Label();
            this.panel_openingprice = new System.Windows.Forms.Panel();
            this.label37 = new System.Windows.Forms.Label();
            this.Remote_Button = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.label40 = new System.Windows.Forms.Label();
            this.dbp_strategies = new System.Windows.Forms.ComboBox();
            this.dbp_labelfirstwintrap = new System.Windows.Forms.Label();
            this.dbp_firstwintrap = new System.Windows.Forms.ComboBox();
            this.dbp_lasttrap_two = new System.Windows.Forms.CheckBox();
            this.dbp_sequencetrap = new System.Windows.Forms.DataGridView();
            this.dbp_sequence_no = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_sequence_trap = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dbp_multipletraps = new System.Windows.Forms.DataGridView();
            this.dbp_multipletraps_trap1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_multipletraps_trap2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_multipletraps_trap3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_multipletraps_trap4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_multipletraps_trap5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_multipletraps_trap6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_multipletraps_trap7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_multipletraps_trap8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dbp_apply = new System.Windows.Forms.Button();
            this.selectionsGrid = new System.Windows.Forms.DataGridView();
            this.selectionId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.selectionsGrid_marketId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.selectionsGrid_selectionName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.selectionsGrid_bf_back = new System.Windows.Forms.DataGridViewButtonColumn();
            this.selectionsGrid_bf_lay = new System.Windows.Forms.DataGridViewButtonColumn();
            this.selectionsGrid_bq_back = new System.Windows.Forms.DataGridViewButtonColumn();
            this.selectionsGrid_bq_lay = new System.Windows.Forms.DataGridViewButtonColumn();
            this.selectionsGrid_check = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.placebet_groupbox = new System.Windows.Forms.GroupBox();
            this.bettypeLabel = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.manual_priceEdit = new System.Windows.Forms.NumericUpDown();
            this.label42 = new System.Windows.Forms.Label();
            this.manual_stakeEdit = new System.Windows.Forms.NumericUpDown();
            this.manualbet_confirm = new System.Windows.Forms.Button();
            this.manualbet_error = new System.Windows.Forms.PictureBox();
            this.bet_size = new System.Windows.Forms.Label();
            this.OptionsGroup = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.C_Stake_Plans = new System.Windows.Forms.ComboBox();
            this.stake_plan_dutching_l_stake_initial = new System.Windows.Forms.Label();
            this.stake_plan_lay88_l_stake_initial = new System.Windows.Forms.Label();
            this.C_INITIAL_STAKE = new System.Windows.Forms.ComboBox();
            this.stake_fixed = new System.Windows.Forms.RadioButton();
            this.stake_bank = new System.Windows.Forms.RadioButton();
            this.stake_liability = new System.Windows.Forms.RadioButton();
            this.stake_bank_liability = new System.Windows.Forms.RadioButton();
            this.stake_recovery = new System.Windows.Forms.RadioButton();
            this.stake_fibonacci = new System.Windows.Forms.RadioButton();
            this.stake_bank_percentage = new System.Windows.Forms.ComboBox();
            this.stake_liability_amount = new System.Windows.Forms.ComboBox();
            this.stake_bank_liability_percentage = new System.Windows.Forms.ComboBox();
            this.stake_plan_dutching_l_stake_percentage = new System.Windows.Forms.Label();
            this.stake_plan_lay88_l_stake_percentage = new System.Windows.Forms.Label();
            this.stake_plan_accumulators_backing_l_no_win_bets = new System.Windows.Forms.Label();
            this.stake_plan_dutching_perc = new System.Windows.Forms.ComboBox();
            this.stake_plan_lay88_perc = new System.Windows.Forms.ComboBox();
            this.stake_plan_accumulators_backing_no_win_bets = new System.Windows.Forms.ComboBox();
            this.bank_upwards_only = new System.Windows.Forms.CheckBox();
            this.stake_plan_dutching_fibonacci_custom = new System.Windows.Forms.CheckBox();
            this.stake_plan_target_profit_recover_loss = new System.Windows.Forms.CheckBox();
            this.stake_plan_accumulators_backing_adjust_last_bet = new System.Windows.Forms.CheckBox();
            this.stake_plan_accumulators_backing_include_loss = new System.Windows.Forms.CheckBox();
            this.fibonacci_revert_after_win = new System.Windows.Forms.CheckBox();
            this.stake_recovery_include_stake = new System.Windows.Forms.CheckBox();
            this.stake_plan_dutching_label14 = new System.Windows.Forms.Label();
            this.stake_plan_dutching_label12 = new System.Windows.Forms.Label();
            this.stake_plan_dutching_label22 = new System.Windows.Forms.Label();
            this.stake_recovery_percentage = new System.Windows.Forms.ComboBox();
            this.stake_recovery_bets = new System.Windows.Forms.ComboBox();
            this.stake_recovery_circles = new System.Windows.Forms.ComboBox();
            this.stake_plan_dutching_recovery_percentage = new System.Windows.Forms.ComboBox();
            this.stake_plan_dutching_recovery_bets = new System.Windows.Forms.ComboBox();
            this.stake_plan_dutching_recovery_circles = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.L_RECOVERY_CYCLES = new System.Windows.Forms.Label();
            this.stopreset_group = new System.Windows.Forms.GroupBox();
            this.oncycles_stop = new System.Windows.Forms.RadioButton();
            this.oncycles_reset = new System.Windows.Forms.RadioButton();
            this.stake_plan_dutching_stopreset_group = new System.Windows.Forms.GroupBox();
            this.stake_plan_dutching_oncycles_stop = new System.Windows.Forms.RadioButton();
            this.stake_plan_dutching_oncycles_reset = new System.Windows.Forms.RadioButton();
            this.rensatix_stake_plan_group = new System.Windows.Forms.GroupBox();
            this.label43 = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.stake_rensatix_1_min = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_1_max = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_1_bank_percentage = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_2_min = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_2_max = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_2_bank_percentage = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_3_min = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_3_max = new System.Windows.Forms.ComboBox();
            this.stake_rensatix_3_bank_percentage = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.bet_type_lay = new System.Windows.Forms.RadioButton();
            this.bet_type_back = new System.Windows.Forms.RadioButton();
            this.check_simulation = new System.Windows.Forms.CheckBox();
            this.C_BSP = new System.Windows.Forms.CheckBox();
            this.keep_bets_inplay = new System.Windows.Forms.CheckBox();
            this.last_day_recovery = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.TRAILING = new System.Windows.Forms.CheckBox();
            this.C_MAXIMUM_LOSS = new System.Windows.Forms.ComboBox();
            this.L_MAX_PROFIT = new System.Windows.Forms.Label();
            this.C_MAXIMUM_PROFIT = new System.Windows.Forms.ComboBox();
            this.L_MAX_WINNERS = new System.Windows.Forms.Label();
            this.C_MAX_WINNERS = new System.Windows.Forms.ComboBox();
            this.L_MAX_LOSERS = new System.Windows.Forms.Label();
            this.C_MAX_LOSERS = new System.Windows.Forms.ComboBox();
            this.L_Cons_Winners = new System.Windows.Forms.Label();
            this.CONS_WINNERS = new System.Windows.Forms.ComboBox();
            this.L_Cons_Losers = new System.Windows.Forms.Label();
            this.CONS_LOSERS = new System.Windows.Forms.ComboBox();
            this.L_PERC_BANK_STOP = new System.Windows.Forms.Label();
            this.PERC_BANK_STOP = new System.Windows.Forms.NumericUpDown();
            this.label46 = new System.Windows.Forms.Label();
            this.C_LOSS_POT_RECOVER = new System.Windows.Forms.ComboBox();
            this.group_dogs = new System.Windows.Forms.GroupBox();
            this.label47 = new System.Windows.Forms.Label();
            this.C_G_MIN_LAY_PRICE = new System.Windows.Forms.ComboBox();
            this.label48 = new System.Windows.Forms.Label();
            this.C_G_MAX_LAY_PRICE = new System.Windows.Forms.ComboBox();
            this.group_horse = new System.Windows.Forms.GroupBox();
            this.label49 = new System.Windows.Forms.Label();
            this.C_MIN_LAY_PRICE = new System.Windows.Forms.ComboBox();
            this.label50 = new System.Windows.Forms.Label();
            this.C_MAX_LAY_PRICE = new System.Windows.Forms.ComboBox();
            this.label51 = new System.Windows.Forms.Label();
            this.C_MIN_NO_RUNNERS = new System.Windows.Forms.ComboBox();
            this.label52 = new System.Windows.Forms.Label();
            this.C_MAX_NO_RUNNERS = new System.Windows.Forms.ComboBox();
            this.label53 = new System.Windows.Forms.Label();
            this.MAX_PLACEWINNERS = new System.Windows.Forms.ComboBox();
            this.label54 = new System.Windows.Forms.Label();
            this.C_BACK_LAY_RATIO = new System.Windows.Forms.ComboBox();
            this.label55 = new System.Windows.Forms.Label();
            this.C_COMPETITIVENESS = new System.Windows.Forms.ComboBox();
            this.label56 = new System.Windows.Forms.Label();
            this.C_SECONDS_BEFORE_PLACE_BET = new System.Windows.Forms.ComboBox();
            this.label57 = new System.Windows.Forms.Label();
            this.C_SIGNIFICANT_DRIFT = new System.Windows.Forms.ComboBox();
            this.label58 = new System.Windows.Forms.Label();
            this.C_UNSETTLED = new System.Windows.Forms.ComboBox();
            this.label59 = new System.Windows.Forms.Label();
            this.C_WHICH_FAV = new System.Windows.Forms.ComboBox();
            this.label60 = new System.Windows.Forms.Label();
            this.multiple_selections = new System.Windows.Forms.ComboBox();
            this.label61 = new System.Windows.Forms.Label();
            this.xthfavourite = new System.Windows.Forms.ComboBox();
            this.label62 = new System.Windows.Forms.Label();
            this.max_liability = new System.Windows.Forms.ComboBox();
            this.label63 = new System.Windows.Forms.Label();
            this.drifted_ticks = new System.Windows.Forms.NumericUpDown();
            this.l_max_back_book = new System.Windows.Forms.Label();
            this.max_back_book = new System.Windows.Forms.NumericUpDown();
            this.l_min_lay_book = new System.Windows.Forms.Label();
            this.min_lay_book = new System.Windows.Forms.NumericUpDown();
            this.label64 = new System.Windows.Forms.Label();
            this.MIN_MATCHED_AMOUNT = new System.Windows.Forms.NumericUpDown();
            this.label65 = new System.Windows.Forms.Label();
            this.min_no_bets = new System.Windows.Forms.ComboBox();
            this.label66 = new System.Windows.Forms.Label();
            this.max_no_bets = new System.Windows.Forms.ComboBox();
            this.label67 = new System.Windows.Forms.Label();
            this.max_book = new System.Windows.Forms.ComboBox();
            this.multiple_selections_exclude_fav = new System.Windows.Forms.CheckBox();
            this.multiple_selections_onlyif_fav = new System.Windows.Forms.CheckBox();
            this.extrascenarios = new System.Windows.Forms.CheckBox();
            this.use_quick_results = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.r_uk = new System.Windows.Forms.CheckBox();
            this.r_ire = new System.Windows.Forms.CheckBox();
            this.r_au = new System.Windows.Forms.CheckBox();
            this.r_nzl = new System.Windows.Forms.CheckBox();
            this.r_us = new System.Windows.Forms.CheckBox();
            this.r_fra = new System.Windows.Forms.CheckBox();
            this.r_sin = new System.Windows.Forms.CheckBox();
            this.r_uae = new System.Windows.Forms.CheckBox();
            this.r_rsa = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.check_reload_dogs = new System.Windows.Forms.CheckBox();
            this.check_reload_horses = new System.Windows.Forms.CheckBox();
            this.C_Normal_markets = new System.Windows.Forms.CheckBox();
            this.C_Place_markets = new System.Windows.Forms.CheckBox();
            this.load_next_day = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.source0_results = new System.Windows.Forms.CheckBox();
            this.source1_results = new System.Windows.Forms.CheckBox();
            this.source2_results = new System.Windows.Forms.CheckBox();
            this.source3_results = new System.Windows.Forms.CheckBox();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.placebet_groupbox.SuspendLayout();
            this.OptionsGroup.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.stopreset_group.SuspendLayout();
            this.stake_plan_dutching_stopreset_group.SuspendLayout();
            this.rensatix_stake_plan_group.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.group_dogs.SuspendLayout();
            this.group_horse.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dbp_sequencetrap)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dbp_multipletraps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectionsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.manual_priceEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.manual_stakeEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.manualbet_error)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PERC_BANK_STOP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.drifted_ticks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.max_back_book)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.min_lay_book)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MIN_MATCHED_AMOUNT)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "BetBot";
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // toolTip1
            // 
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1284, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripSeparator1,
            this.exportToolStripMenuItem,
            this.importToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem1});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.loadToolStripMenuItem.Text = "&Load strategy...";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.saveToolStripMenuItem.Text = "&Save strategy...";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.exportToolStripMenuItem.Text = "&Export bets...";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.importToolStripMenuItem.Text = "&Import bets...";
            this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // exitToolStripMenuItem1
            // 
            this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            this.exitToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
            this.exitToolStripMenuItem1.Text = "E&xit";
            this.exitToolStripMenuItem1.Click += new System.EventHandler(this.exitToolStripMenuItem1_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadRacesToolStripMenuItem,
            this.scheduleMenuItem,
            this.extraScenariosToolStripMenuItem,
            this.timeZoneToolStripMenuItem,
            this.renameInstanceToolStripMenuItem,
            this.toolStripSeparator3,
            this.includeCommission,
            this.minimizeToTrayOnlyToolStripMenuItem,
            this.toolStripSeparator4,
            this.createDebugginInfoToolStripMenuItem,
            this.openApplicationDataDirectoryToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // loadRacesToolStripMenuItem
            // 
            this.loadRacesToolStripMenuItem.Name = "loadRacesToolStripMenuItem";
            this.loadRacesToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.loadRacesToolStripMenuItem.Text = "Load &races";
            this.loadRacesToolStripMenuItem.Click += new System.EventHandler(this.loadRacesToolStripMenuItem_Click);
            // 
            // scheduleMenuItem
            // 
            this.scheduleMenuItem.Name = "scheduleMenuItem";
            this.scheduleMenuItem.Size = new System.Drawing.Size(180, 22);
            this.scheduleMenuItem.Text = "S&chedule...";
            this.scheduleMenuItem.Click += new System.EventHandler(this.scheduleMenuItem_Click);
            // 
            // extraScenariosToolStripMenuItem
            // 
            this.extraScenariosToolStripMenuItem.Name = "extraScenariosToolStripMenuItem";
            this.extraScenariosToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.extraScenariosToolStripMenuItem.Text = "Extra &scenarios...";
            this.extraScenariosToolStripMenuItem.Click += new System.EventHandler(this.extraScenariosToolStripMenuItem_Click);
            // 
            // timeZoneToolStripMenuItem
            // 
            this.timeZoneToolStripMenuItem.Name = "timeZoneToolStripMenuItem";
            this.timeZoneToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.timeZoneToolStripMenuItem.Text = "&Time zone...";
            this.timeZoneToolStripMenuItem.Click += new System.EventHandler(this.timeZoneToolStripMenuItem_Click);
            // 
            // renameInstanceToolStripMenuItem
            // 
            this.renameInstanceToolStripMenuItem.Name = "renameInstanceToolStripMenuItem";
            this.renameInstanceToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.renameInstanceToolStripMenuItem.Text = "Re&name instance...";
            this.renameInstanceToolStripMenuItem.Click += new System.EventHandler(this.renameInstanceToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // includeCommission
            // 
            this.includeCommission.CheckOnClick = true;
            this.includeCommission.Name = "includeCommission";
            this.includeCommission.Size = new System.Drawing.Size(180, 22);
            this.includeCommission.Text = "Include &commission";
            this.includeCommission.Click += new System.EventHandler(this.includeCommissionToolStripMenuItem_Click);
            // 
            // minimizeToTrayOnlyToolStripMenuItem
            // 
            this.minimizeToTrayOnlyToolStripMenuItem.CheckOnClick = true;
            this.minimizeToTrayOnlyToolStripMenuItem.Name = "minimizeToTrayOnlyToolStripMenuItem";
            this.minimizeToTrayOnlyToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.minimizeToTrayOnlyToolStripMenuItem.Text = "&Minimize to tray only";
            this.minimizeToTrayOnlyToolStripMenuItem.CheckedChanged += new System.EventHandler(this.minimizeToTrayOnlyToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // createDebugginInfoToolStripMenuItem
            // 
            this.createDebugginInfoToolStripMenuItem.Name = "createDebugginInfoToolStripMenuItem";
            this.createDebugginInfoToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.createDebugginInfoToolStripMenuItem.Text = "Create &debugging info";
            this.createDebugginInfoToolStripMenuItem.Click += new System.EventHandler(this.createDebugginInfoToolStripMenuItem_Click);
            // 
            // openApplicationDataDirectoryToolStripMenuItem
            // 
            this.openApplicationDataDirectoryToolStripMenuItem.Name = "openApplicationDataDirectoryToolStripMenuItem";
            this.openApplicationDataDirectoryToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.openApplicationDataDirectoryToolStripMenuItem.Text = "&Open application data directory";
            this.openApplicationDataDirectoryToolStripMenuItem.Click += new System.EventHandler(this.openApplicationDataDirectoryToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.registerToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.manualToolStripMenuItem,
            this.supportToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // registerToolStripMenuItem
            // 
            this.registerToolStripMenuItem.Name = "registerToolStripMenuItem";
            this.registerToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.registerToolStripMenuItem.Text = "&Register...";
            this.registerToolStripMenuItem.Click += new System.EventHandler(this.registerToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.aboutToolStripMenuItem.Text = "&About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // manualToolStripMenuItem
            // 
            this.manualToolStripMenuItem.Name = "manualToolStripMenuItem";
            this.manualToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.manualToolStripMenuItem.Text = "&Manual";
            this.manualToolStripMenuItem.Click += new System.EventHandler(this.manualToolStripMenuItem_Click);
            // 
            // supportToolStripMenuItem
            // 
            this.supportToolStripMenuItem.Name = "supportToolStripMenuItem";
            this.supportToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.supportToolStripMenuItem.Text = "&Support";
            this.supportToolStripMenuItem.Click += new System.EventHandler(this.supportToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.label_servicestatus,
            this.serverstatus,
            this.toolStripStatusLabel1,
            this.l_ntpsync,
            this.loadingLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 708);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1284, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // label_servicestatus
            // 
            this.label_servicestatus.Name = "label_servicestatus";
            this.label_servicestatus.Size = new System.Drawing.Size(83, 17);
            this.label_servicestatus.Text = "Service status:";
            // 
            // serverstatus
            // 
            this.serverstatus.IsLink = true;
            this.serverstatus.Name = "serverstatus";
            this.serverstatus.Size = new System.Drawing.Size(16, 17);
            this.serverstatus.Click += new System.EventHandler(this.serverstatus_Click);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.IsLink = true;
            this.toolStripStatusLabel1.Tag = "http://service.betfair.info";
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(119, 17);
            this.toolStripStatusLabel1.Text = "service.betfair.info";
            this.toolStripStatusLabel1.Click += new System.EventHandler(this.toolStripStatusLabel1_Click);
            // 
            // l_ntpsync
            // 
            this.l_ntpsync.Name = "l_ntpsync";
            this.l_ntpsync.Size = new System.Drawing.Size(30, 17);
            this.l_ntpsync.Text = "NTP";
            this.l_ntpsync.Click += new System.EventHandler(this.l_ntpsync_Click);
            // 
            // loadingLabel
            // 
            this.loadingLabel.Name = "loadingLabel";
            this.loadingLabel.Size = new System.Drawing.Size(166, 17);
            this.loadingLabel.Text = "Loading markets. Please wait...";
            this.loadingLabel.Visible = false;
            // 
            // L_USERNAME
            // 
            this.L_USERNAME.AutoSize = true;
            this.L_USERNAME.Location = new System.Drawing.Point(12, 32);
            this.L_USERNAME.Name = "L_USERNAME";
            this.L_USERNAME.Size = new System.Drawing.Size(22, 13);
            this.L_USERNAME.TabIndex = 3;
            this.L_USERNAME.Text = "...";
            // 
            // l_version2
            // 
            this.l_version2.AutoSize = true;
            this.l_version2.Location = new System.Drawing.Point(150, 32);
            this.l_version2.Name = "l_version2";
            this.l_version2.Size = new System.Drawing.Size(20, 13);
            this.l_version2.TabIndex = 4;
            this.l_version2.Text = "";
            // 
            // STATUS
            // 
            this.STATUS.AutoSize = true;
            this.STATUS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.STATUS.ForeColor = System.Drawing.Color.Red;
            this.STATUS.Location = new System.Drawing.Point(260, 32);
            this.STATUS.Name = "STATUS";
            this.STATUS.Size = new System.Drawing.Size(46, 13);
            this.STATUS.TabIndex = 5;
            this.STATUS.Text = "Stopped";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(400, 32);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(46, 13);
            this.label30.TabIndex = 6;
            this.label30.Text = "Wallet:";
            // 
            // WALLET
            // 
            this.WALLET.AutoSize = true;
            this.WALLET.Location = new System.Drawing.Point(450, 32);
            this.WALLET.Name = "WALLET";
            this.WALLET.Size = new System.Drawing.Size(22, 13);
            this.WALLET.TabIndex = 7;
            this.WALLET.Text = "...";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(560, 32);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(58, 13);
            this.label31.TabIndex = 8;
            this.label31.Text = "Loss pot:";
            // 
            // LOSSPOT
            // 
            this.LOSSPOT.AutoSize = true;
            this.LOSSPOT.Location = new System.Drawing.Point(630, 32);
            this.LOSSPOT.Name = "LOSSPOT";
            this.LOSSPOT.Size = new System.Drawing.Size(22, 13);
            this.LOSSPOT.TabIndex = 9;
            this.LOSSPOT.Text = "...";
            // 
            // L_AccountFunds
            // 
            this.L_AccountFunds.AutoSize = true;
            this.L_AccountFunds.Location = new System.Drawing.Point(12, 52);
            this.L_AccountFunds.Name = "L_AccountFunds";
            this.L_AccountFunds.Size = new System.Drawing.Size(58, 13);
            this.L_AccountFunds.TabIndex = 10;
            this.L_AccountFunds.Text = "Funds UK:";
            // 
            // accountFunds
            // 
            this.accountFunds.AutoSize = true;
            this.accountFunds.Location = new System.Drawing.Point(75, 52);
            this.accountFunds.Name = "accountFunds";
            this.accountFunds.Size = new System.Drawing.Size(22, 13);
            this.accountFunds.TabIndex = 11;
            this.accountFunds.Text = "...";
            // 
            // L_AccountFundsAU
            // 
            this.L_AccountFundsAU.AutoSize = true;
            this.L_AccountFundsAU.Location = new System.Drawing.Point(150, 52);
            this.L_AccountFundsAU.Name = "L_AccountFundsAU";
            this.L_AccountFundsAU.Size = new System.Drawing.Size(58, 13);
            this.L_AccountFundsAU.TabIndex = 12;
            this.L_AccountFundsAU.Text = "Funds AU:";
            // 
            // accountFundsAU
            // 
            this.accountFundsAU.AutoSize = true;
            this.accountFundsAU.Location = new System.Drawing.Point(215, 52);
            this.accountFundsAU.Name = "accountFundsAU";
            this.accountFundsAU.Size = new System.Drawing.Size(22, 13);
            this.accountFundsAU.TabIndex = 13;
            this.accountFundsAU.Text = "...";
            // 
            // virtual_wallet
            // 
            this.virtual_wallet.AutoSize = true;
            this.virtual_wallet.Location = new System.Drawing.Point(280, 51);
            this.virtual_wallet.Name = "virtual_wallet";
            this.virtual_wallet.Size = new System.Drawing.Size(118, 17);
            this.virtual_wallet.TabIndex = 14;
            this.virtual_wallet.Text = "Virtual wallet";
            this.virtual_wallet.UseVisualStyleBackColor = true;
            this.virtual_wallet.CheckedChanged += new System.EventHandler(this.virtual_wallet_CheckedChanged);
            this.virtual_wallet.Click += new System.EventHandler(this.virtual_wallet_Click);
            // 
            // exposureLabel
            // 
            this.exposureLabel.AutoSize = true;
            this.exposureLabel.Location = new System.Drawing.Point(400, 52);
            this.exposureLabel.Name = "exposureLabel";
            this.exposureLabel.Size = new System.Drawing.Size(58, 13);
            this.exposureLabel.TabIndex = 15;
            this.exposureLabel.Text = "Exposure:";
            // 
            // EXPOSURE
            // 
            this.EXPOSURE.AutoSize = true;
            this.EXPOSURE.Location = new System.Drawing.Point(460, 52);
            this.EXPOSURE.Name = "EXPOSURE";
            this.EXPOSURE.Size = new System.Drawing.Size(22, 13);
            this.EXPOSURE.TabIndex = 16;
            this.EXPOSURE.Text = "...";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(560, 52);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(70, 13);
            this.label32.TabIndex = 17;
            this.label32.Text = "Next stake:";
            // 
            // NEXT_STAKE
            // 
            this.NEXT_STAKE.AutoSize = true;
            this.NEXT_STAKE.Location = new System.Drawing.Point(630, 52);
            this.NEXT_STAKE.Name = "NEXT_STAKE";
            this.NEXT_STAKE.Size = new System.Drawing.Size(22, 13);
            this.NEXT_STAKE.TabIndex = 18;
            this.NEXT_STAKE.Text = "...";
            // 
            // losseswins
            // 
            this.losseswins.AutoSize = true;
            this.losseswins.Location = new System.Drawing.Point(12, 72);
            this.losseswins.Name = "losseswins";
            this.losseswins.Size = new System.Drawing.Size(52, 13);
            this.losseswins.TabIndex = 19;
            this.losseswins.Text = "W/L: 0/0";
            // 
            // l_no_winners
            // 
            this.l_no_winners.AutoSize = true;
            this.l_no_winners.Location = new System.Drawing.Point(80, 72);
            this.l_no_winners.Name = "l_no_winners";
            this.l_no_winners.Size = new System.Drawing.Size(20, 13);
            this.l_no_winners.TabIndex = 20;
            this.l_no_winners.Text = "0";
            // 
            // conswinners
            // 
            this.conswinners.AutoSize = true;
            this.conswinners.Location = new System.Drawing.Point(100, 72);
            this.conswinners.Name = "conswinners";
            this.conswinners.Size = new System.Drawing.Size(22, 13);
            this.conswinners.TabIndex = 21;
            this.conswinners.Text = "(0)";
            // 
            // l_no_losers
            // 
            this.l_no_losers.AutoSize = true;
            this.l_no_losers.Location = new System.Drawing.Point(130, 72);
            this.l_no_losers.Name = "l_no_losers";
            this.l_no_losers.Size = new System.Drawing.Size(20, 13);
            this.l_no_losers.TabIndex = 22;
            this.l_no_losers.Text = "0";
            // 
            // conslosers
            // 
            this.conslosers.AutoSize = true;
            this.conslosers.Location = new System.Drawing.Point(150, 72);
            this.conslosers.Name = "conslosers";
            this.conslosers.Size = new System.Drawing.Size(22, 13);
            this.conslosers.TabIndex = 23;
            this.conslosers.Text = "(0)";
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(190, 72);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(64, 13);
            this.label33.TabIndex = 24;
            this.label33.Text = "Unsettled:";
            // 
            // l_unsettled
            // 
            this.l_unsettled.AutoSize = true;
            this.l_unsettled.Location = new System.Drawing.Point(250, 72);
            this.l_unsettled.Name = "l_unsettled";
            this.l_unsettled.Size = new System.Drawing.Size(22, 13);
            this.l_unsettled.TabIndex = 25;
            this.l_unsettled.Text = "(0)";
            // 
            // L_MAX_LOSS
            // 
            this.L_MAX_LOSS.AutoSize = true;
            this.L_MAX_LOSS.Location = new System.Drawing.Point(280, 72);
            this.L_MAX_LOSS.Name = "L_MAX_LOSS";
            this.L_MAX_LOSS.Size = new System.Drawing.Size(52, 13);
            this.L_MAX_LOSS.TabIndex = 26;
            this.L_MAX_LOSS.Text = "Max Loss";
            // 
            // L_STOP_ON_LOSS
            // 
            this.L_STOP_ON_LOSS.AutoSize = true;
            this.L_STOP_ON_LOSS.Location = new System.Drawing.Point(340, 72);
            this.L_STOP_ON_LOSS.Name = "L_STOP_ON_LOSS";
            this.L_STOP_ON_LOSS.Size = new System.Drawing.Size(22, 13);
            this.L_STOP_ON_LOSS.TabIndex = 27;
            this.L_STOP_ON_LOSS.Text = "...";
            // 
            // L_NEXT_STAKEAU
            // 
            this.L_NEXT_STAKEAU.AutoSize = true;
            this.L_NEXT_STAKEAU.Location = new System.Drawing.Point(560, 72);
            this.L_NEXT_STAKEAU.Name = "L_NEXT_STAKEAU";
            this.L_NEXT_STAKEAU.Size = new System.Drawing.Size(88, 13);
            this.L_NEXT_STAKEAU.TabIndex = 28;
            this.L_NEXT_STAKEAU.Text = "Next stake AU:";
            // 
            // NEXT_STAKEAU
            // 
            this.NEXT_STAKEAU.AutoSize = true;
            this.NEXT_STAKEAU.Location = new System.Drawing.Point(650, 72);
            this.NEXT_STAKEAU.Name = "NEXT_STAKEAU";
            this.NEXT_STAKEAU.Size = new System.Drawing.Size(22, 13);
            this.NEXT_STAKEAU.TabIndex = 29;
            this.NEXT_STAKEAU.Text = "...";
            // 
            // datechooser
            // 
            this.datechooser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.datechooser.FormattingEnabled = true;
            this.datechooser.Location = new System.Drawing.Point(12, 92);
            this.datechooser.Name = "datechooser";
            this.datechooser.Size = new System.Drawing.Size(220, 21);
            this.datechooser.TabIndex = 30;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(240, 95);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(20, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "";
            // 
            // l_trapssequence
            // 
            this.l_trapssequence.AutoSize = true;
            this.l_trapssequence.Location = new System.Drawing.Point(380, 95);
            this.l_trapssequence.Name = "l_trapssequence";
            this.l_trapssequence.Size = new System.Drawing.Size(88, 13);
            this.l_trapssequence.TabIndex = 32;
            this.l_trapssequence.Text = "Trap sequence:";
            // 
            // trapssequence
            // 
            this.trapssequence.AutoSize = true;
            this.trapssequence.Location = new System.Drawing.Point(470, 95);
            this.trapssequence.Name = "trapssequence";
            this.trapssequence.Size = new System.Drawing.Size(20, 13);
            this.trapssequence.TabIndex = 33;
            this.trapssequence.Text = "";
            // 
            // check_recovery
            // 
            this.check_recovery.AutoSize = true;
            this.check_recovery.Enabled = false;
            this.check_recovery.Location = new System.Drawing.Point(540, 94);
            this.check_recovery.Name = "check_recovery";
            this.check_recovery.Size = new System.Drawing.Size(76, 17);
            this.check_recovery.TabIndex = 34;
            this.check_recovery.Text = "Recovery";
            this.check_recovery.Visible = false;
            this.check_recovery.UseVisualStyleBackColor = true;
            // 
            // text_recovery
            // 
            this.text_recovery.AutoSize = true;
            this.text_recovery.Location = new System.Drawing.Point(620, 95);
            this.text_recovery.Name = "text_recovery";
            this.text_recovery.Size = new System.Drawing.Size(20, 13);
            this.text_recovery.TabIndex = 35;
            this.text_recovery.Text = "";
            this.text_recovery.Visible = false;
            // 
            // bf_link
            // 
            this.bf_link.AutoSize = true;
            this.bf_link.Location = new System.Drawing.Point(760, 32);
            this.bf_link.Name = "bf_link";
            this.bf_link.Size = new System.Drawing.Size(83, 13);
            this.bf_link.TabIndex = 36;
            this.bf_link.Text = "Betfair charges";
            this.bf_link.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.bf_link_LinkClicked);
            // 
            // bf_statuslink
            // 
            this.bf_statuslink.AutoSize = true;
            this.bf_statuslink.Location = new System.Drawing.Point(860, 32);
            this.bf_statuslink.Name = "bf_statuslink";
            this.bf_statuslink.Size = new System.Drawing.Size(73, 13);
            this.bf_statuslink.TabIndex = 37;
            this.bf_statuslink.Text = "Betfair status";
            this.bf_statuslink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.bf_statuslink_LinkClicked);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(960, 32);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(70, 13);
            this.label6.TabIndex = 38;
            this.label6.Text = "Requests/s:";
            // 
            // label_count
            // 
            this.label_count.AutoSize = true;
            this.label_count.Location = new System.Drawing.Point(1030, 32);
            this.label_count.Name = "label_count";
            this.label_count.Size = new System.Drawing.Size(20, 13);
            this.label_count.TabIndex = 39;
            this.label_count.Text = "0";
            // 
            // requestsps
            // 
            this.requestsps.AutoSize = true;
            this.requestsps.Location = new System.Drawing.Point(1060, 32);
            this.requestsps.Name = "requestsps";
            this.requestsps.Size = new System.Drawing.Size(45, 13);
            this.requestsps.TabIndex = 40;
            this.requestsps.Text = "requests";
            this.requestsps.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.requestsps_LinkClicked);
            // 
            // mainGrid
            // 
            this.mainGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.active});
            this.mainGrid.AllowUserToAddRows = false;
            this.mainGrid.AllowUserToDeleteRows = false;
            this.mainGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mainGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mainGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.mainGrid.Location = new System.Drawing.Point(12, 120);
            this.mainGrid.Name = "mainGrid";
            this.mainGrid.Size = new System.Drawing.Size(740, 545);
            this.mainGrid.TabIndex = 41;
            this.mainGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.mainGrid_CellContentClick);
            this.mainGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.mainGrid_CellFormatting);
            this.mainGrid.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.mainGrid_CellToolTipTextNeeded);
            this.mainGrid.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.mainGrid_DataBindingComplete);
            // 
            // active
            // 
            this.active.Width = 45;
            this.active.HeaderText = "Active";
            this.active.Name = "active";
            // 
            // ReloadButton
            // 
            this.ReloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ReloadButton.Location = new System.Drawing.Point(12, 674);
            this.ReloadButton.Name = "ReloadButton";
            this.ReloadButton.Size = new System.Drawing.Size(80, 25);
            this.ReloadButton.TabIndex = 42;
            this.ReloadButton.Text = "Load Races";
            this.ReloadButton.UseVisualStyleBackColor = true;
            this.ReloadButton.Click += new System.EventHandler(this.Reload_Click);
            // 
            // StartButton
            // 
            this.StartButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.StartButton.Location = new System.Drawing.Point(98, 674);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(80, 25);
            this.StartButton.TabIndex = 43;
            this.StartButton.Text = "Start";
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // StopButton
            // 
            this.StopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.StopButton.Enabled = false;
            this.StopButton.Location = new System.Drawing.Point(184, 674);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new System.Drawing.Size(80, 25);
            this.StopButton.TabIndex = 44;
            this.StopButton.Text = "Stop";
            this.StopButton.UseVisualStyleBackColor = true;
            this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
            // 
            // selectAll
            // 
            this.selectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.selectAll.Location = new System.Drawing.Point(270, 674);
            this.selectAll.Name = "selectAll";
            this.selectAll.Size = new System.Drawing.Size(80, 25);
            this.selectAll.TabIndex = 45;
            this.selectAll.Text = "Select all";
            this.selectAll.UseVisualStyleBackColor = true;
            this.selectAll.Click += new System.EventHandler(this.selectAll_Click);
            // 
            // invertSelections
            // 
            this.invertSelections.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.invertSelections.Location = new System.Drawing.Point(356, 674);
            this.invertSelections.Name = "invertSelections";
            this.invertSelections.Size = new System.Drawing.Size(80, 25);
            this.invertSelections.TabIndex = 46;
            this.invertSelections.Text = "Invert";
            this.invertSelections.UseVisualStyleBackColor = true;
            this.invertSelections.Click += new System.EventHandler(this.invertSelections_Click);
            // 
            // resetButton
            // 
            this.resetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resetButton.Location = new System.Drawing.Point(566, 674);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(80, 25);
            this.resetButton.TabIndex = 47;
            this.resetButton.Text = "Reset";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // openPricesButton
            // 
            this.openPricesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.openPricesButton.Location = new System.Drawing.Point(652, 674);
            this.openPricesButton.Name = "openPricesButton";
            this.openPricesButton.Size = new System.Drawing.Size(95, 25);
            this.openPricesButton.TabIndex = 48;
            this.openPricesButton.Text = "Opening prices";
            this.openPricesButton.UseVisualStyleBackColor = true;
            this.openPricesButton.Click += new System.EventHandler(this.openPricesButton_Click);
            // 
            // panel_active
            // 
            this.panel_active.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_active.BackColor = System.Drawing.Color.LightGreen;
            this.panel_active.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_active.Location = new System.Drawing.Point(770, 680);
            this.panel_active.Name = "panel_active";
            this.panel_active.Size = new System.Drawing.Size(12, 12);
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label34.Location = new System.Drawing.Point(786, 680);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(40, 13);
            this.label34.TabIndex = 49;
            this.label34.Text = "Active";
            // 
            // panel_suspended
            // 
            this.panel_suspended.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_suspended.BackColor = System.Drawing.Color.LightCoral;
            this.panel_suspended.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_suspended.Location = new System.Drawing.Point(880, 680);
            this.panel_suspended.Name = "panel_suspended";
            this.panel_suspended.Size = new System.Drawing.Size(12, 12);
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label35.Location = new System.Drawing.Point(896, 680);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(58, 13);
            this.label35.TabIndex = 50;
            this.label35.Text = "Suspended";
            // 
            // panel_placedbet
            // 
            this.panel_placedbet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_placedbet.BackColor = System.Drawing.Color.LightPink;
            this.panel_placedbet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_placedbet.Location = new System.Drawing.Point(990, 680);
            this.panel_placedbet.Name = "panel_placedbet";
            this.panel_placedbet.Size = new System.Drawing.Size(12, 12);
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label36.Location = new System.Drawing.Point(1006, 680);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(64, 13);
            this.label36.TabIndex = 51;
            this.label36.Text = "Placed bet";
            // 
            // panel_openingprice
            // 
            this.panel_openingprice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_openingprice.BackColor = System.Drawing.Color.LightCyan;
            this.panel_openingprice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_openingprice.Location = new System.Drawing.Point(1100, 680);
            this.panel_openingprice.Name = "panel_openingprice";
            this.panel_openingprice.Size = new System.Drawing.Size(12, 12);
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label37.Location = new System.Drawing.Point(1116, 680);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(82, 13);
            this.label37.TabIndex = 52;
            this.label37.Text = "Opening price";
            // 
            // Remote_Button
            // 
            this.Remote_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Remote_Button.Location = new System.Drawing.Point(1200, 674);
            this.Remote_Button.Name = "Remote_Button";
            this.Remote_Button.Size = new System.Drawing.Size(72, 25);
            this.Remote_Button.TabIndex = 53;
            this.Remote_Button.Text = "Remote";
            this.Remote_Button.UseVisualStyleBackColor = true;
            this.Remote_Button.Visible = false;
            this.Remote_Button.Click += new System.EventHandler(this.Remote_Button_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Location = new System.Drawing.Point(760, 52);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(512, 616);
            this.tabControl1.TabIndex = 54;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label40);
            this.tabPage1.Controls.Add(this.dbp_strategies);
            this.tabPage1.Controls.Add(this.dbp_labelfirstwintrap);
            this.tabPage1.Controls.Add(this.dbp_firstwintrap);
            this.tabPage1.Controls.Add(this.dbp_lasttrap_two);
            this.tabPage1.Controls.Add(this.dbp_sequencetrap);
            this.tabPage1.Controls.Add(this.dbp_multipletraps);
            this.tabPage1.Controls.Add(this.dbp_apply);
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(504, 590);
            this.tabPage1.TabIndex = 55;
            this.tabPage1.Text = "DBP";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.selectionsGrid);
            this.tabPage2.Controls.Add(this.placebet_groupbox);
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(504, 590);
            this.tabPage2.TabIndex = 56;
            this.tabPage2.Text = "Selections";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.OptionsGroup);
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(504, 590);
            this.tabPage3.TabIndex = 57;
            this.tabPage3.Text = "Stake plan";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.group_dogs);
            this.tabPage4.Controls.Add(this.group_horse);
            this.tabPage4.Controls.Add(this.label54);
            this.tabPage4.Controls.Add(this.C_BACK_LAY_RATIO);
            this.tabPage4.Controls.Add(this.label55);
            this.tabPage4.Controls.Add(this.C_COMPETITIVENESS);
            this.tabPage4.Controls.Add(this.label56);
            this.tabPage4.Controls.Add(this.C_SECONDS_BEFORE_PLACE_BET);
            this.tabPage4.Controls.Add(this.label57);
            this.tabPage4.Controls.Add(this.C_SIGNIFICANT_DRIFT);
            this.tabPage4.Controls.Add(this.label58);
            this.tabPage4.Controls.Add(this.C_UNSETTLED);
            this.tabPage4.Controls.Add(this.label59);
            this.tabPage4.Controls.Add(this.C_WHICH_FAV);
            this.tabPage4.Controls.Add(this.label60);
            this.tabPage4.Controls.Add(this.multiple_selections);
            this.tabPage4.Controls.Add(this.label61);
            this.tabPage4.Controls.Add(this.xthfavourite);
            this.tabPage4.Controls.Add(this.label62);
            this.tabPage4.Controls.Add(this.max_liability);
            this.tabPage4.Controls.Add(this.label63);
            this.tabPage4.Controls.Add(this.drifted_ticks);
            this.tabPage4.Controls.Add(this.l_max_back_book);
            this.tabPage4.Controls.Add(this.max_back_book);
            this.tabPage4.Controls.Add(this.l_min_lay_book);
            this.tabPage4.Controls.Add(this.min_lay_book);
            this.tabPage4.Controls.Add(this.label64);
            this.tabPage4.Controls.Add(this.MIN_MATCHED_AMOUNT);
            this.tabPage4.Controls.Add(this.label65);
            this.tabPage4.Controls.Add(this.min_no_bets);
            this.tabPage4.Controls.Add(this.label66);
            this.tabPage4.Controls.Add(this.max_no_bets);
            this.tabPage4.Controls.Add(this.label67);
            this.tabPage4.Controls.Add(this.max_book);
            this.tabPage4.Controls.Add(this.multiple_selections_exclude_fav);
            this.tabPage4.Controls.Add(this.multiple_selections_onlyif_fav);
            this.tabPage4.Controls.Add(this.extrascenarios);
            this.tabPage4.Controls.Add(this.use_quick_results);
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(504, 590);
            this.tabPage4.TabIndex = 58;
            this.tabPage4.Text = "Filters";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.groupBox4);
            this.tabPage5.Controls.Add(this.groupBox5);
            this.tabPage5.Controls.Add(this.groupBox6);
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(504, 590);
            this.tabPage5.TabIndex = 59;
            this.tabPage5.Text = "Races";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(6, 9);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(58, 13);
            this.label40.TabIndex = 60;
            this.label40.Text = "Strategy:";
            // 
            // dbp_strategies
            // 
            this.dbp_strategies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dbp_strategies.FormattingEnabled = true;
            this.dbp_strategies.Location = new System.Drawing.Point(70, 6);
            this.dbp_strategies.Name = "dbp_strategies";
            this.dbp_strategies.Size = new System.Drawing.Size(280, 21);
            this.dbp_strategies.TabIndex = 61;
            this.dbp_strategies.SelectedIndexChanged += new System.EventHandler(this.dbp_strategies_SelectedIndexChanged);
            // 
            // dbp_labelfirstwintrap
            // 
            this.dbp_labelfirstwintrap.AutoSize = true;
            this.dbp_labelfirstwintrap.Location = new System.Drawing.Point(6, 39);
            this.dbp_labelfirstwintrap.Name = "dbp_labelfirstwintrap";
            this.dbp_labelfirstwintrap.Size = new System.Drawing.Size(118, 13);
            this.dbp_labelfirstwintrap.TabIndex = 62;
            this.dbp_labelfirstwintrap.Text = "First winning trap:";
            this.dbp_labelfirstwintrap.Visible = false;
            // 
            // dbp_firstwintrap
            // 
            this.dbp_firstwintrap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dbp_firstwintrap.FormattingEnabled = true;
            this.dbp_firstwintrap.Location = new System.Drawing.Point(120, 36);
            this.dbp_firstwintrap.Name = "dbp_firstwintrap";
            this.dbp_firstwintrap.Size = new System.Drawing.Size(50, 21);
            this.dbp_firstwintrap.TabIndex = 63;
            this.dbp_firstwintrap.Visible = false;
            this.dbp_firstwintrap.SelectedIndexChanged += new System.EventHandler(this.dbp_firstwintrap_SelectedIndexChanged);
            // 
            // dbp_lasttrap_two
            // 
            this.dbp_lasttrap_two.AutoSize = true;
            this.dbp_lasttrap_two.Location = new System.Drawing.Point(190, 38);
            this.dbp_lasttrap_two.Name = "dbp_lasttrap_two";
            this.dbp_lasttrap_two.Size = new System.Drawing.Size(132, 17);
            this.dbp_lasttrap_two.TabIndex = 64;
            this.dbp_lasttrap_two.Text = "Last trap of two";
            this.dbp_lasttrap_two.Visible = false;
            this.dbp_lasttrap_two.UseVisualStyleBackColor = true;
            this.dbp_lasttrap_two.CheckedChanged += new System.EventHandler(this.dbp_lasttrap_two_CheckedChanged);
            // 
            // dbp_sequencetrap
            // 
            this.dbp_sequencetrap.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dbp_sequence_no,
            this.dbp_sequence_trap});
            this.dbp_sequencetrap.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dbp_sequencetrap.Location = new System.Drawing.Point(6, 36);
            this.dbp_sequencetrap.Name = "dbp_sequencetrap";
            this.dbp_sequencetrap.Size = new System.Drawing.Size(250, 300);
            this.dbp_sequencetrap.TabIndex = 65;
            this.dbp_sequencetrap.Visible = false;
            this.dbp_sequencetrap.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dbp_sequencetrap_CellEndEdit);
            this.dbp_sequencetrap.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dbp_sequencetrap_RowsRemoved);
            // 
            // dbp_sequence_no
            // 
            this.dbp_sequence_no.ReadOnly = true;
            this.dbp_sequence_no.Width = 40;
            this.dbp_sequence_no.HeaderText = "#";
            this.dbp_sequence_no.Name = "dbp_sequence_no";
            // 
            // dbp_sequence_trap
            // 
            this.dbp_sequence_trap.Width = 80;
            this.dbp_sequence_trap.HeaderText = "Trap";
            this.dbp_sequence_trap.Name = "dbp_sequence_trap";
            // 
            // dbp_multipletraps
            // 
            this.dbp_multipletraps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dbp_multipletraps_trap1,
            this.dbp_multipletraps_trap2,
            this.dbp_multipletraps_trap3,
            this.dbp_multipletraps_trap4,
            this.dbp_multipletraps_trap5,
            this.dbp_multipletraps_trap6,
            this.dbp_multipletraps_trap7,
            this.dbp_multipletraps_trap8});
            this.dbp_multipletraps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dbp_multipletraps.Location = new System.Drawing.Point(6, 36);
            this.dbp_multipletraps.Name = "dbp_multipletraps";
            this.dbp_multipletraps.Size = new System.Drawing.Size(490, 70);
            this.dbp_multipletraps.TabIndex = 66;
            this.dbp_multipletraps.Visible = false;
            this.dbp_multipletraps.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dbp_multipletraps_CellEndEdit);
            this.dbp_multipletraps.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dbp_multipletraps_RowsRemoved);
            // 
            // dbp_multipletraps_trap1
            // 
            this.dbp_multipletraps_trap1.Width = 50;
            this.dbp_multipletraps_trap1.HeaderText = "1";
            this.dbp_multipletraps_trap1.Name = "dbp_multipletraps_trap1";
            // 
            // dbp_multipletraps_trap2
            // 
            this.dbp_multipletraps_trap2.Width = 50;
            this.dbp_multipletraps_trap2.HeaderText = "2";
            this.dbp_multipletraps_trap2.Name = "dbp_multipletraps_trap2";
            // 
            // dbp_multipletraps_trap3
            // 
            this.dbp_multipletraps_trap3.Width = 50;
            this.dbp_multipletraps_trap3.HeaderText = "3";
            this.dbp_multipletraps_trap3.Name = "dbp_multipletraps_trap3";
            // 
            // dbp_multipletraps_trap4
            // 
            this.dbp_multipletraps_trap4.Width = 50;
            this.dbp_multipletraps_trap4.HeaderText = "4";
            this.dbp_multipletraps_trap4.Name = "dbp_multipletraps_trap4";
            // 
            // dbp_multipletraps_trap5
            // 
            this.dbp_multipletraps_trap5.Width = 50;
            this.dbp_multipletraps_trap5.HeaderText = "5";
            this.dbp_multipletraps_trap5.Name = "dbp_multipletraps_trap5";
            // 
            // dbp_multipletraps_trap6
            // 
            this.dbp_multipletraps_trap6.Width = 50;
            this.dbp_multipletraps_trap6.HeaderText = "6";
            this.dbp_multipletraps_trap6.Name = "dbp_multipletraps_trap6";
            // 
            // dbp_multipletraps_trap7
            // 
            this.dbp_multipletraps_trap7.Width = 50;
            this.dbp_multipletraps_trap7.HeaderText = "7";
            this.dbp_multipletraps_trap7.Name = "dbp_multipletraps_trap7";
            // 
            // dbp_multipletraps_trap8
            // 
            this.dbp_multipletraps_trap8.Width = 50;
            this.dbp_multipletraps_trap8.HeaderText = "8";
            this.dbp_multipletraps_trap8.Name = "dbp_multipletraps_trap8";
            // 
            // dbp_apply
            // 
            this.dbp_apply.Enabled = false;
            this.dbp_apply.Location = new System.Drawing.Point(6, 345);
            this.dbp_apply.Name = "dbp_apply";
            this.dbp_apply.Size = new System.Drawing.Size(80, 25);
            this.dbp_apply.TabIndex = 67;
            this.dbp_apply.Text = "Apply";
            this.dbp_apply.UseVisualStyleBackColor = true;
            this.dbp_apply.Visible = false;
            this.dbp_apply.Click += new System.EventHandler(this.dbp_apply_Click);
            // 
            // selectionsGrid
            // 
            this.selectionsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.selectionId,
            this.selectionsGrid_marketId,
            this.selectionsGrid_selectionName,
            this.selectionsGrid_bf_back,
            this.selectionsGrid_bf_lay,
            this.selectionsGrid_bq_back,
            this.selectionsGrid_bq_lay,
            this.selectionsGrid_check});
            this.selectionsGrid.AllowUserToAddRows = false;
            this.selectionsGrid.AllowUserToDeleteRows = false;
            this.selectionsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.selectionsGrid.RowHeadersVisible = false;
            this.selectionsGrid.Location = new System.Drawing.Point(6, 6);
            this.selectionsGrid.Name = "selectionsGrid";
            this.selectionsGrid.Size = new System.Drawing.Size(490, 260);
            this.selectionsGrid.TabIndex = 68;
            this.selectionsGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.selectionsGrid_CellContentClick);
            // 
            // selectionId
            // 
            this.selectionId.HeaderText = "SelectionID";
            this.selectionId.Name = "selectionId";
            this.selectionId.Visible = false;
            // 
            // selectionsGrid_marketId
            // 
            this.selectionsGrid_marketId.HeaderText = "MarketID";
            this.selectionsGrid_marketId.Name = "marketId";
            this.selectionsGrid_marketId.Visible = false;
            // 
            // selectionsGrid_selectionName
            // 
            this.selectionsGrid_selectionName.ReadOnly = true;
            this.selectionsGrid_selectionName.Width = 170;
            this.selectionsGrid_selectionName.HeaderText = "Selection";
            this.selectionsGrid_selectionName.Name = "selectionName";
            // 
            // selectionsGrid_bf_back
            // 
            this.selectionsGrid_bf_back.Width = 60;
            this.selectionsGrid_bf_back.HeaderText = "B";
            this.selectionsGrid_bf_back.Name = "bf_back";
            // 
            // selectionsGrid_bf_lay
            // 
            this.selectionsGrid_bf_lay.Width = 60;
            this.selectionsGrid_bf_lay.HeaderText = "L";
            this.selectionsGrid_bf_lay.Name = "bf_lay";
            // 
            // selectionsGrid_bq_back
            // 
            this.selectionsGrid_bq_back.Width = 60;
            this.selectionsGrid_bq_back.HeaderText = "B";
            this.selectionsGrid_bq_back.Name = "bq_back";
            // 
            // selectionsGrid_bq_lay
            // 
            this.selectionsGrid_bq_lay.Width = 60;
            this.selectionsGrid_bq_lay.HeaderText = "L";
            this.selectionsGrid_bq_lay.Name = "bq_lay";
            // 
            // selectionsGrid_check
            // 
            this.selectionsGrid_check.Width = 30;
            this.selectionsGrid_check.HeaderText = "";
            this.selectionsGrid_check.Name = "check";
            // 
            // placebet_groupbox
            // 
            this.placebet_groupbox.Controls.Add(this.bettypeLabel);
            this.placebet_groupbox.Controls.Add(this.label41);
            this.placebet_groupbox.Controls.Add(this.manual_priceEdit);
            this.placebet_groupbox.Controls.Add(this.label42);
            this.placebet_groupbox.Controls.Add(this.manual_stakeEdit);
            this.placebet_groupbox.Controls.Add(this.manualbet_confirm);
            this.placebet_groupbox.Controls.Add(this.manualbet_error);
            this.placebet_groupbox.Controls.Add(this.bet_size);
            this.placebet_groupbox.Enabled = false;
            this.placebet_groupbox.Location = new System.Drawing.Point(6, 280);
            this.placebet_groupbox.Name = "placebet_groupbox";
            this.placebet_groupbox.Size = new System.Drawing.Size(490, 110);
            this.placebet_groupbox.TabIndex = 69;
            this.placebet_groupbox.TabStop = false;
            this.placebet_groupbox.Text = "Manual bet";
            // 
            // bettypeLabel
            // 
            this.bettypeLabel.Location = new System.Drawing.Point(10, 22);
            this.bettypeLabel.Name = "bettypeLabel";
            this.bettypeLabel.Size = new System.Drawing.Size(300, 18);
            this.bettypeLabel.TabIndex = 70;
            this.bettypeLabel.Text = "";
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(10, 51);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(40, 13);
            this.label41.TabIndex = 71;
            this.label41.Text = "Price:";
            // 
            // manual_priceEdit
            // 
            this.manual_priceEdit.DecimalPlaces = 2;
            this.manual_priceEdit.Increment = new decimal(new int[] {1, 0, 0, 131072});
            this.manual_priceEdit.Maximum = new decimal(new int[] {1000, 0, 0, 0});
            this.manual_priceEdit.Minimum = new decimal(new int[] {101, 0, 0, 131072});
            this.manual_priceEdit.Value = new decimal(new int[] {101, 0, 0, 131072});
            this.manual_priceEdit.Location = new System.Drawing.Point(60, 48);
            this.manual_priceEdit.Name = "manual_priceEdit";
            this.manual_priceEdit.Size = new System.Drawing.Size(80, 20);
            this.manual_priceEdit.TabIndex = 72;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(160, 51);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(40, 13);
            this.label42.TabIndex = 73;
            this.label42.Text = "Stake:";
            // 
            // manual_stakeEdit
            // 
            this.manual_stakeEdit.DecimalPlaces = 2;
            this.manual_stakeEdit.Maximum = new decimal(new int[] {100000, 0, 0, 0});
            this.manual_stakeEdit.Location = new System.Drawing.Point(210, 48);
            this.manual_stakeEdit.Name = "manual_stakeEdit";
            this.manual_stakeEdit.Size = new System.Drawing.Size(80, 20);
            this.manual_stakeEdit.TabIndex = 74;
            // 
            // manualbet_confirm
            // 
            this.manualbet_confirm.Location = new System.Drawing.Point(310, 46);
            this.manualbet_confirm.Name = "manualbet_confirm";
            this.manualbet_confirm.Size = new System.Drawing.Size(90, 25);
            this.manualbet_confirm.TabIndex = 75;
            this.manualbet_confirm.Text = "Place bet";
            this.manualbet_confirm.UseVisualStyleBackColor = true;
            this.manualbet_confirm.Click += new System.EventHandler(this.manualbet_confirm_Click);
            // 
            // manualbet_error
            // 
            this.manualbet_error.TabStop = false;
            this.manualbet_error.Location = new System.Drawing.Point(410, 50);
            this.manualbet_error.Name = "manualbet_error";
            this.manualbet_error.Size = new System.Drawing.Size(16, 16);
            this.manualbet_error.TabIndex = 76;
            this.manualbet_error.Visible = false;
            // 
            // bet_size
            // 
            this.bet_size.AutoSize = true;
            this.bet_size.Location = new System.Drawing.Point(10, 80);
            this.bet_size.Name = "bet_size";
            this.bet_size.Size = new System.Drawing.Size(20, 13);
            this.bet_size.TabIndex = 77;
            this.bet_size.Text = "";
            // 
            // OptionsGroup
            // 
            this.OptionsGroup.Controls.Add(this.groupBox3);
            this.OptionsGroup.Controls.Add(this.groupBox1);
            this.OptionsGroup.Controls.Add(this.check_simulation);
            this.OptionsGroup.Controls.Add(this.C_BSP);
            this.OptionsGroup.Controls.Add(this.keep_bets_inplay);
            this.OptionsGroup.Controls.Add(this.last_day_recovery);
            this.OptionsGroup.Controls.Add(this.groupBox2);
            this.OptionsGroup.Location = new System.Drawing.Point(3, 3);
            this.OptionsGroup.Name = "OptionsGroup";
            this.OptionsGroup.Size = new System.Drawing.Size(498, 584);
            this.OptionsGroup.TabIndex = 78;
            this.OptionsGroup.TabStop = false;
            this.OptionsGroup.Text = "Options";
            this.OptionsGroup.MouseHover += new System.EventHandler(this.OptionsGroup_MouseHover);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.C_Stake_Plans);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_l_stake_initial);
            this.groupBox3.Controls.Add(this.stake_plan_lay88_l_stake_initial);
            this.groupBox3.Controls.Add(this.C_INITIAL_STAKE);
            this.groupBox3.Controls.Add(this.stake_fixed);
            this.groupBox3.Controls.Add(this.stake_bank);
            this.groupBox3.Controls.Add(this.stake_liability);
            this.groupBox3.Controls.Add(this.stake_bank_liability);
            this.groupBox3.Controls.Add(this.stake_recovery);
            this.groupBox3.Controls.Add(this.stake_fibonacci);
            this.groupBox3.Controls.Add(this.stake_bank_percentage);
            this.groupBox3.Controls.Add(this.stake_liability_amount);
            this.groupBox3.Controls.Add(this.stake_bank_liability_percentage);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_l_stake_percentage);
            this.groupBox3.Controls.Add(this.stake_plan_lay88_l_stake_percentage);
            this.groupBox3.Controls.Add(this.stake_plan_accumulators_backing_l_no_win_bets);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_perc);
            this.groupBox3.Controls.Add(this.stake_plan_lay88_perc);
            this.groupBox3.Controls.Add(this.stake_plan_accumulators_backing_no_win_bets);
            this.groupBox3.Controls.Add(this.bank_upwards_only);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_fibonacci_custom);
            this.groupBox3.Controls.Add(this.stake_plan_target_profit_recover_loss);
            this.groupBox3.Controls.Add(this.stake_plan_accumulators_backing_adjust_last_bet);
            this.groupBox3.Controls.Add(this.stake_plan_accumulators_backing_include_loss);
            this.groupBox3.Controls.Add(this.fibonacci_revert_after_win);
            this.groupBox3.Controls.Add(this.stake_recovery_include_stake);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_label14);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_label12);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_label22);
            this.groupBox3.Controls.Add(this.stake_recovery_percentage);
            this.groupBox3.Controls.Add(this.stake_recovery_bets);
            this.groupBox3.Controls.Add(this.stake_recovery_circles);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_recovery_percentage);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_recovery_bets);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_recovery_circles);
            this.groupBox3.Controls.Add(this.label15);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Controls.Add(this.L_RECOVERY_CYCLES);
            this.groupBox3.Controls.Add(this.stopreset_group);
            this.groupBox3.Controls.Add(this.stake_plan_dutching_stopreset_group);
            this.groupBox3.Controls.Add(this.rensatix_stake_plan_group);
            this.groupBox3.Location = new System.Drawing.Point(6, 16);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(486, 300);
            this.groupBox3.TabIndex = 79;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Stake plan";
            // 
            // C_Stake_Plans
            // 
            this.C_Stake_Plans.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_Stake_Plans.FormattingEnabled = true;
            this.C_Stake_Plans.Location = new System.Drawing.Point(8, 18);
            this.C_Stake_Plans.Name = "C_Stake_Plans";
            this.C_Stake_Plans.Size = new System.Drawing.Size(200, 21);
            this.C_Stake_Plans.TabIndex = 80;
            this.C_Stake_Plans.SelectedIndexChanged += new System.EventHandler(this.C_Stake_Plans_SelectedIndexChanged);
            // 
            // stake_plan_dutching_l_stake_initial
            // 
            this.stake_plan_dutching_l_stake_initial.AutoSize = true;
            this.stake_plan_dutching_l_stake_initial.Location = new System.Drawing.Point(215, 21);
            this.stake_plan_dutching_l_stake_initial.Name = "stake_plan_dutching_l_stake_initial";
            this.stake_plan_dutching_l_stake_initial.Size = new System.Drawing.Size(88, 13);
            this.stake_plan_dutching_l_stake_initial.TabIndex = 81;
            this.stake_plan_dutching_l_stake_initial.Text = "Initial stake:";
            // 
            // stake_plan_lay88_l_stake_initial
            // 
            this.stake_plan_lay88_l_stake_initial.AutoSize = true;
            this.stake_plan_lay88_l_stake_initial.Location = new System.Drawing.Point(215, 21);
            this.stake_plan_lay88_l_stake_initial.Name = "stake_plan_lay88_l_stake_initial";
            this.stake_plan_lay88_l_stake_initial.Size = new System.Drawing.Size(88, 13);
            this.stake_plan_lay88_l_stake_initial.TabIndex = 82;
            this.stake_plan_lay88_l_stake_initial.Text = "Initial stake:";
            // 
            // C_INITIAL_STAKE
            // 
            this.C_INITIAL_STAKE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_INITIAL_STAKE.FormattingEnabled = true;
            this.C_INITIAL_STAKE.Location = new System.Drawing.Point(300, 18);
            this.C_INITIAL_STAKE.Name = "C_INITIAL_STAKE";
            this.C_INITIAL_STAKE.Size = new System.Drawing.Size(80, 21);
            this.C_INITIAL_STAKE.TabIndex = 83;
            this.C_INITIAL_STAKE.SelectedIndexChanged += new System.EventHandler(this.C_INITIAL_STAKE_SelectedIndexChanged);
            // 
            // stake_fixed
            // 
            this.stake_fixed.AutoSize = true;
            this.stake_fixed.Location = new System.Drawing.Point(8, 48);
            this.stake_fixed.Name = "stake_fixed";
            this.stake_fixed.Size = new System.Drawing.Size(97, 17);
            this.stake_fixed.TabIndex = 84;
            this.stake_fixed.Text = "Fixed stake";
            this.stake_fixed.UseVisualStyleBackColor = true;
            this.stake_fixed.CheckedChanged += new System.EventHandler(this.stake_fixed_CheckedChanged);
            // 
            // stake_bank
            // 
            this.stake_bank.AutoSize = true;
            this.stake_bank.Location = new System.Drawing.Point(8, 70);
            this.stake_bank.Name = "stake_bank";
            this.stake_bank.Size = new System.Drawing.Size(83, 17);
            this.stake_bank.TabIndex = 85;
            this.stake_bank.Text = "% of bank";
            this.stake_bank.UseVisualStyleBackColor = true;
            this.stake_bank.CheckedChanged += new System.EventHandler(this.stake_bank_CheckedChanged);
            // 
            // stake_liability
            // 
            this.stake_liability.AutoSize = true;
            this.stake_liability.Location = new System.Drawing.Point(8, 92);
            this.stake_liability.Name = "stake_liability";
            this.stake_liability.Size = new System.Drawing.Size(125, 17);
            this.stake_liability.TabIndex = 86;
            this.stake_liability.Text = "Fixed liability";
            this.stake_liability.UseVisualStyleBackColor = true;
            this.stake_liability.CheckedChanged += new System.EventHandler(this.stake_liability_CheckedChanged);
            // 
            // stake_bank_liability
            // 
            this.stake_bank_liability.AutoSize = true;
            this.stake_bank_liability.Location = new System.Drawing.Point(8, 114);
            this.stake_bank_liability.Name = "stake_bank_liability";
            this.stake_bank_liability.Size = new System.Drawing.Size(132, 17);
            this.stake_bank_liability.TabIndex = 87;
            this.stake_bank_liability.Text = "% bank liability";
            this.stake_bank_liability.UseVisualStyleBackColor = true;
            this.stake_bank_liability.CheckedChanged += new System.EventHandler(this.stake_bank_liability_CheckedChanged);
            // 
            // stake_recovery
            // 
            this.stake_recovery.AutoSize = true;
            this.stake_recovery.Location = new System.Drawing.Point(8, 136);
            this.stake_recovery.Name = "stake_recovery";
            this.stake_recovery.Size = new System.Drawing.Size(76, 17);
            this.stake_recovery.TabIndex = 88;
            this.stake_recovery.Text = "Recovery";
            this.stake_recovery.UseVisualStyleBackColor = true;
            this.stake_recovery.CheckedChanged += new System.EventHandler(this.stake_recovery_CheckedChanged);
            // 
            // stake_fibonacci
            // 
            this.stake_fibonacci.AutoSize = true;
            this.stake_fibonacci.Location = new System.Drawing.Point(8, 158);
            this.stake_fibonacci.Name = "stake_fibonacci";
            this.stake_fibonacci.Size = new System.Drawing.Size(83, 17);
            this.stake_fibonacci.TabIndex = 89;
            this.stake_fibonacci.Text = "Fibonacci";
            this.stake_fibonacci.UseVisualStyleBackColor = true;
            this.stake_fibonacci.CheckedChanged += new System.EventHandler(this.stake_fibonacci_CheckedChanged);
            // 
            // stake_bank_percentage
            // 
            this.stake_bank_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_bank_percentage.FormattingEnabled = true;
            this.stake_bank_percentage.Location = new System.Drawing.Point(130, 68);
            this.stake_bank_percentage.Name = "stake_bank_percentage";
            this.stake_bank_percentage.Size = new System.Drawing.Size(70, 21);
            this.stake_bank_percentage.TabIndex = 90;
            this.stake_bank_percentage.SelectedIndexChanged += new System.EventHandler(this.stake_bank_percentage_SelectedIndexChanged);
            // 
            // stake_liability_amount
            // 
            this.stake_liability_amount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_liability_amount.FormattingEnabled = true;
            this.stake_liability_amount.Location = new System.Drawing.Point(130, 90);
            this.stake_liability_amount.Name = "stake_liability_amount";
            this.stake_liability_amount.Size = new System.Drawing.Size(70, 21);
            this.stake_liability_amount.TabIndex = 91;
            this.stake_liability_amount.SelectedIndexChanged += new System.EventHandler(this.stake_liability_amount_SelectedIndexChanged);
            // 
            // stake_bank_liability_percentage
            // 
            this.stake_bank_liability_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_bank_liability_percentage.FormattingEnabled = true;
            this.stake_bank_liability_percentage.Location = new System.Drawing.Point(130, 112);
            this.stake_bank_liability_percentage.Name = "stake_bank_liability_percentage";
            this.stake_bank_liability_percentage.Size = new System.Drawing.Size(70, 21);
            this.stake_bank_liability_percentage.TabIndex = 92;
            this.stake_bank_liability_percentage.SelectedIndexChanged += new System.EventHandler(this.stake_bank_liability_percentage_SelectedIndexChanged);
            // 
            // stake_plan_dutching_l_stake_percentage
            // 
            this.stake_plan_dutching_l_stake_percentage.AutoSize = true;
            this.stake_plan_dutching_l_stake_percentage.Location = new System.Drawing.Point(215, 48);
            this.stake_plan_dutching_l_stake_percentage.Name = "stake_plan_dutching_l_stake_percentage";
            this.stake_plan_dutching_l_stake_percentage.Size = new System.Drawing.Size(46, 13);
            this.stake_plan_dutching_l_stake_percentage.TabIndex = 93;
            this.stake_plan_dutching_l_stake_percentage.Text = "Book %:";
            // 
            // stake_plan_lay88_l_stake_percentage
            // 
            this.stake_plan_lay88_l_stake_percentage.AutoSize = true;
            this.stake_plan_lay88_l_stake_percentage.Location = new System.Drawing.Point(215, 48);
            this.stake_plan_lay88_l_stake_percentage.Name = "stake_plan_lay88_l_stake_percentage";
            this.stake_plan_lay88_l_stake_percentage.Size = new System.Drawing.Size(64, 13);
            this.stake_plan_lay88_l_stake_percentage.TabIndex = 94;
            this.stake_plan_lay88_l_stake_percentage.Text = "% of loss:";
            // 
            // stake_plan_accumulators_backing_l_no_win_bets
            // 
            this.stake_plan_accumulators_backing_l_no_win_bets.AutoSize = true;
            this.stake_plan_accumulators_backing_l_no_win_bets.Location = new System.Drawing.Point(215, 48);
            this.stake_plan_accumulators_backing_l_no_win_bets.Name = "stake_plan_accumulators_backing_l_no_win_bets";
            this.stake_plan_accumulators_backing_l_no_win_bets.Size = new System.Drawing.Size(82, 13);
            this.stake_plan_accumulators_backing_l_no_win_bets.TabIndex = 95;
            this.stake_plan_accumulators_backing_l_no_win_bets.Text = "Winning bets:";
            // 
            // stake_plan_dutching_perc
            // 
            this.stake_plan_dutching_perc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_dutching_perc.FormattingEnabled = true;
            this.stake_plan_dutching_perc.Location = new System.Drawing.Point(300, 45);
            this.stake_plan_dutching_perc.Name = "stake_plan_dutching_perc";
            this.stake_plan_dutching_perc.Size = new System.Drawing.Size(80, 21);
            this.stake_plan_dutching_perc.TabIndex = 96;
            this.stake_plan_dutching_perc.SelectedIndexChanged += new System.EventHandler(this.stake_plan_dutching_perc_SelectedIndexChanged);
            // 
            // stake_plan_lay88_perc
            // 
            this.stake_plan_lay88_perc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_lay88_perc.FormattingEnabled = true;
            this.stake_plan_lay88_perc.Location = new System.Drawing.Point(300, 45);
            this.stake_plan_lay88_perc.Name = "stake_plan_lay88_perc";
            this.stake_plan_lay88_perc.Size = new System.Drawing.Size(80, 21);
            this.stake_plan_lay88_perc.TabIndex = 97;
            this.stake_plan_lay88_perc.SelectedIndexChanged += new System.EventHandler(this.stake_plan_lay88_perc_SelectedIndexChanged);
            // 
            // stake_plan_accumulators_backing_no_win_bets
            // 
            this.stake_plan_accumulators_backing_no_win_bets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_accumulators_backing_no_win_bets.FormattingEnabled = true;
            this.stake_plan_accumulators_backing_no_win_bets.Location = new System.Drawing.Point(300, 45);
            this.stake_plan_accumulators_backing_no_win_bets.Name = "stake_plan_accumulators_backing_no_win_bets";
            this.stake_plan_accumulators_backing_no_win_bets.Size = new System.Drawing.Size(80, 21);
            this.stake_plan_accumulators_backing_no_win_bets.TabIndex = 98;
            this.stake_plan_accumulators_backing_no_win_bets.SelectedIndexChanged += new System.EventHandler(this.stake_plan_accumulators_backing_no_win_bets_SelectedIndexChanged);
            // 
            // bank_upwards_only
            // 
            this.bank_upwards_only.AutoSize = true;
            this.bank_upwards_only.Location = new System.Drawing.Point(215, 70);
            this.bank_upwards_only.Name = "bank_upwards_only";
            this.bank_upwards_only.Size = new System.Drawing.Size(139, 17);
            this.bank_upwards_only.TabIndex = 99;
            this.bank_upwards_only.Text = "Bank upwards only";
            this.bank_upwards_only.UseVisualStyleBackColor = true;
            // 
            // stake_plan_dutching_fibonacci_custom
            // 
            this.stake_plan_dutching_fibonacci_custom.AutoSize = true;
            this.stake_plan_dutching_fibonacci_custom.Location = new System.Drawing.Point(215, 70);
            this.stake_plan_dutching_fibonacci_custom.Name = "stake_plan_dutching_fibonacci_custom";
            this.stake_plan_dutching_fibonacci_custom.Size = new System.Drawing.Size(125, 17);
            this.stake_plan_dutching_fibonacci_custom.TabIndex = 100;
            this.stake_plan_dutching_fibonacci_custom.Text = "Custom recovery";
            this.stake_plan_dutching_fibonacci_custom.UseVisualStyleBackColor = true;
            // 
            // stake_plan_target_profit_recover_loss
            // 
            this.stake_plan_target_profit_recover_loss.AutoSize = true;
            this.stake_plan_target_profit_recover_loss.Location = new System.Drawing.Point(215, 70);
            this.stake_plan_target_profit_recover_loss.Name = "stake_plan_target_profit_recover_loss";
            this.stake_plan_target_profit_recover_loss.Size = new System.Drawing.Size(104, 17);
            this.stake_plan_target_profit_recover_loss.TabIndex = 101;
            this.stake_plan_target_profit_recover_loss.Text = "Recover loss";
            this.stake_plan_target_profit_recover_loss.UseVisualStyleBackColor = true;
            this.stake_plan_target_profit_recover_loss.CheckedChanged += new System.EventHandler(this.stake_plan_target_profit_recover_loss_CheckedChanged);
            // 
            // stake_plan_accumulators_backing_adjust_last_bet
            // 
            this.stake_plan_accumulators_backing_adjust_last_bet.AutoSize = true;
            this.stake_plan_accumulators_backing_adjust_last_bet.Location = new System.Drawing.Point(215, 70);
            this.stake_plan_accumulators_backing_adjust_last_bet.Name = "stake_plan_accumulators_backing_adjust_last_bet";
            this.stake_plan_accumulators_backing_adjust_last_bet.Size = new System.Drawing.Size(125, 17);
            this.stake_plan_accumulators_backing_adjust_last_bet.TabIndex = 102;
            this.stake_plan_accumulators_backing_adjust_last_bet.Text = "Adjust last bet";
            this.stake_plan_accumulators_backing_adjust_last_bet.UseVisualStyleBackColor = true;
            this.stake_plan_accumulators_backing_adjust_last_bet.CheckedChanged += new System.EventHandler(this.stake_plan_accumulators_backing_adjust_last_bet_CheckedChanged);
            // 
            // stake_plan_accumulators_backing_include_loss
            // 
            this.stake_plan_accumulators_backing_include_loss.AutoSize = true;
            this.stake_plan_accumulators_backing_include_loss.Location = new System.Drawing.Point(215, 92);
            this.stake_plan_accumulators_backing_include_loss.Name = "stake_plan_accumulators_backing_include_loss";
            this.stake_plan_accumulators_backing_include_loss.Size = new System.Drawing.Size(104, 17);
            this.stake_plan_accumulators_backing_include_loss.TabIndex = 103;
            this.stake_plan_accumulators_backing_include_loss.Text = "Include loss";
            this.stake_plan_accumulators_backing_include_loss.UseVisualStyleBackColor = true;
            this.stake_plan_accumulators_backing_include_loss.CheckedChanged += new System.EventHandler(this.stake_plan_accumulators_backing_include_loss_CheckedChanged);
            // 
            // fibonacci_revert_after_win
            // 
            this.fibonacci_revert_after_win.AutoSize = true;
            this.fibonacci_revert_after_win.Location = new System.Drawing.Point(215, 92);
            this.fibonacci_revert_after_win.Name = "fibonacci_revert_after_win";
            this.fibonacci_revert_after_win.Size = new System.Drawing.Size(132, 17);
            this.fibonacci_revert_after_win.TabIndex = 104;
            this.fibonacci_revert_after_win.Text = "Revert after win";
            this.fibonacci_revert_after_win.UseVisualStyleBackColor = true;
            // 
            // stake_recovery_include_stake
            // 
            this.stake_recovery_include_stake.AutoSize = true;
            this.stake_recovery_include_stake.Location = new System.Drawing.Point(215, 114);
            this.stake_recovery_include_stake.Name = "stake_recovery_include_stake";
            this.stake_recovery_include_stake.Size = new System.Drawing.Size(111, 17);
            this.stake_recovery_include_stake.TabIndex = 105;
            this.stake_recovery_include_stake.Text = "Include stake";
            this.stake_recovery_include_stake.UseVisualStyleBackColor = true;
            // 
            // stake_plan_dutching_label14
            // 
            this.stake_plan_dutching_label14.AutoSize = true;
            this.stake_plan_dutching_label14.Location = new System.Drawing.Point(14, 193);
            this.stake_plan_dutching_label14.Name = "stake_plan_dutching_label14";
            this.stake_plan_dutching_label14.Size = new System.Drawing.Size(20, 13);
            this.stake_plan_dutching_label14.TabIndex = 106;
            this.stake_plan_dutching_label14.Text = "%";
            // 
            // stake_plan_dutching_label12
            // 
            this.stake_plan_dutching_label12.AutoSize = true;
            this.stake_plan_dutching_label12.Location = new System.Drawing.Point(8, 216);
            this.stake_plan_dutching_label12.Name = "stake_plan_dutching_label12";
            this.stake_plan_dutching_label12.Size = new System.Drawing.Size(28, 13);
            this.stake_plan_dutching_label12.TabIndex = 107;
            this.stake_plan_dutching_label12.Text = "over";
            // 
            // stake_plan_dutching_label22
            // 
            this.stake_plan_dutching_label22.AutoSize = true;
            this.stake_plan_dutching_label22.Location = new System.Drawing.Point(14, 239);
            this.stake_plan_dutching_label22.Name = "stake_plan_dutching_label22";
            this.stake_plan_dutching_label22.Size = new System.Drawing.Size(22, 13);
            this.stake_plan_dutching_label22.TabIndex = 108;
            this.stake_plan_dutching_label22.Text = "for";
            // 
            // stake_recovery_percentage
            // 
            this.stake_recovery_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_recovery_percentage.FormattingEnabled = true;
            this.stake_recovery_percentage.Location = new System.Drawing.Point(40, 190);
            this.stake_recovery_percentage.Name = "stake_recovery_percentage";
            this.stake_recovery_percentage.Size = new System.Drawing.Size(52, 21);
            this.stake_recovery_percentage.TabIndex = 109;
            this.stake_recovery_percentage.SelectedIndexChanged += new System.EventHandler(this.stake_recovery_percentage_SelectedIndexChanged);
            // 
            // stake_recovery_bets
            // 
            this.stake_recovery_bets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_recovery_bets.FormattingEnabled = true;
            this.stake_recovery_bets.Location = new System.Drawing.Point(40, 213);
            this.stake_recovery_bets.Name = "stake_recovery_bets";
            this.stake_recovery_bets.Size = new System.Drawing.Size(52, 21);
            this.stake_recovery_bets.TabIndex = 110;
            this.stake_recovery_bets.SelectedIndexChanged += new System.EventHandler(this.stake_recovery_bets_SelectedIndexChanged);
            // 
            // stake_recovery_circles
            // 
            this.stake_recovery_circles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_recovery_circles.FormattingEnabled = true;
            this.stake_recovery_circles.Location = new System.Drawing.Point(40, 236);
            this.stake_recovery_circles.Name = "stake_recovery_circles";
            this.stake_recovery_circles.Size = new System.Drawing.Size(52, 21);
            this.stake_recovery_circles.TabIndex = 111;
            this.stake_recovery_circles.SelectedIndexChanged += new System.EventHandler(this.stake_recovery_circles_SelectedIndexChanged);
            // 
            // stake_plan_dutching_recovery_percentage
            // 
            this.stake_plan_dutching_recovery_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_dutching_recovery_percentage.FormattingEnabled = true;
            this.stake_plan_dutching_recovery_percentage.Location = new System.Drawing.Point(40, 190);
            this.stake_plan_dutching_recovery_percentage.Name = "stake_plan_dutching_recovery_percentage";
            this.stake_plan_dutching_recovery_percentage.Size = new System.Drawing.Size(52, 21);
            this.stake_plan_dutching_recovery_percentage.TabIndex = 112;
            this.stake_plan_dutching_recovery_percentage.SelectedIndexChanged += new System.EventHandler(this.stake_plan_dutching_recovery_percentage_SelectedIndexChanged);
            // 
            // stake_plan_dutching_recovery_bets
            // 
            this.stake_plan_dutching_recovery_bets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_dutching_recovery_bets.FormattingEnabled = true;
            this.stake_plan_dutching_recovery_bets.Location = new System.Drawing.Point(40, 213);
            this.stake_plan_dutching_recovery_bets.Name = "stake_plan_dutching_recovery_bets";
            this.stake_plan_dutching_recovery_bets.Size = new System.Drawing.Size(52, 21);
            this.stake_plan_dutching_recovery_bets.TabIndex = 113;
            this.stake_plan_dutching_recovery_bets.SelectedIndexChanged += new System.EventHandler(this.stake_plan_dutching_recovery_bets_SelectedIndexChanged);
            // 
            // stake_plan_dutching_recovery_circles
            // 
            this.stake_plan_dutching_recovery_circles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_plan_dutching_recovery_circles.FormattingEnabled = true;
            this.stake_plan_dutching_recovery_circles.Location = new System.Drawing.Point(40, 236);
            this.stake_plan_dutching_recovery_circles.Name = "stake_plan_dutching_recovery_circles";
            this.stake_plan_dutching_recovery_circles.Size = new System.Drawing.Size(52, 21);
            this.stake_plan_dutching_recovery_circles.TabIndex = 114;
            this.stake_plan_dutching_recovery_circles.SelectedIndexChanged += new System.EventHandler(this.stake_plan_dutching_recovery_circles_SelectedIndexChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(98, 193);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(46, 13);
            this.label15.TabIndex = 115;
            this.label15.Text = "of loss";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(98, 216);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(28, 13);
            this.label13.TabIndex = 116;
            this.label13.Text = "bets";
            // 
            // L_RECOVERY_CYCLES
            // 
            this.L_RECOVERY_CYCLES.AutoSize = true;
            this.L_RECOVERY_CYCLES.Location = new System.Drawing.Point(98, 239);
            this.L_RECOVERY_CYCLES.Name = "L_RECOVERY_CYCLES";
            this.L_RECOVERY_CYCLES.Size = new System.Drawing.Size(40, 13);
            this.L_RECOVERY_CYCLES.TabIndex = 117;
            this.L_RECOVERY_CYCLES.Text = "cycles";
            // 
            // stopreset_group
            // 
            this.stopreset_group.Controls.Add(this.oncycles_stop);
            this.stopreset_group.Controls.Add(this.oncycles_reset);
            this.stopreset_group.TabStop = false;
            this.stopreset_group.Location = new System.Drawing.Point(145, 185);
            this.stopreset_group.Name = "stopreset_group";
            this.stopreset_group.Size = new System.Drawing.Size(67, 59);
            this.stopreset_group.TabIndex = 118;
            // 
            // oncycles_stop
            // 
            this.oncycles_stop.AutoSize = true;
            this.oncycles_stop.Location = new System.Drawing.Point(11, 16);
            this.oncycles_stop.Name = "oncycles_stop";
            this.oncycles_stop.Size = new System.Drawing.Size(48, 17);
            this.oncycles_stop.TabIndex = 119;
            this.oncycles_stop.Text = "stop";
            this.oncycles_stop.UseVisualStyleBackColor = true;
            this.oncycles_stop.CheckedChanged += new System.EventHandler(this.oncycles_stop_CheckedChanged);
            // 
            // oncycles_reset
            // 
            this.oncycles_reset.AutoSize = true;
            this.oncycles_reset.Location = new System.Drawing.Point(11, 37);
            this.oncycles_reset.Name = "oncycles_reset";
            this.oncycles_reset.Size = new System.Drawing.Size(55, 17);
            this.oncycles_reset.TabIndex = 120;
            this.oncycles_reset.Text = "reset";
            this.oncycles_reset.UseVisualStyleBackColor = true;
            // 
            // stake_plan_dutching_stopreset_group
            // 
            this.stake_plan_dutching_stopreset_group.Controls.Add(this.stake_plan_dutching_oncycles_stop);
            this.stake_plan_dutching_stopreset_group.Controls.Add(this.stake_plan_dutching_oncycles_reset);
            this.stake_plan_dutching_stopreset_group.TabStop = false;
            this.stake_plan_dutching_stopreset_group.Location = new System.Drawing.Point(145, 185);
            this.stake_plan_dutching_stopreset_group.Name = "stake_plan_dutching_stopreset_group";
            this.stake_plan_dutching_stopreset_group.Size = new System.Drawing.Size(67, 59);
            this.stake_plan_dutching_stopreset_group.TabIndex = 121;
            // 
            // stake_plan_dutching_oncycles_stop
            // 
            this.stake_plan_dutching_oncycles_stop.AutoSize = true;
            this.stake_plan_dutching_oncycles_stop.Location = new System.Drawing.Point(11, 16);
            this.stake_plan_dutching_oncycles_stop.Name = "stake_plan_dutching_oncycles_stop";
            this.stake_plan_dutching_oncycles_stop.Size = new System.Drawing.Size(48, 17);
            this.stake_plan_dutching_oncycles_stop.TabIndex = 122;
            this.stake_plan_dutching_oncycles_stop.Text = "stop";
            this.stake_plan_dutching_oncycles_stop.UseVisualStyleBackColor = true;
            this.stake_plan_dutching_oncycles_stop.CheckedChanged += new System.EventHandler(this.stake_plan_dutching_oncycles_stop_CheckedChanged);
            // 
            // stake_plan_dutching_oncycles_reset
            // 
            this.stake_plan_dutching_oncycles_reset.AutoSize = true;
            this.stake_plan_dutching_oncycles_reset.Location = new System.Drawing.Point(11, 37);
            this.stake_plan_dutching_oncycles_reset.Name = "stake_plan_dutching_oncycles_reset";
            this.stake_plan_dutching_oncycles_reset.Size = new System.Drawing.Size(55, 17);
            this.stake_plan_dutching_oncycles_reset.TabIndex = 123;
            this.stake_plan_dutching_oncycles_reset.Text = "reset";
            this.stake_plan_dutching_oncycles_reset.UseVisualStyleBackColor = true;
            this.stake_plan_dutching_oncycles_reset.CheckedChanged += new System.EventHandler(this.stake_plan_dutching_oncycles_reset_CheckedChanged);
            // 
            // rensatix_stake_plan_group
            // 
            this.rensatix_stake_plan_group.Controls.Add(this.label43);
            this.rensatix_stake_plan_group.Controls.Add(this.label44);
            this.rensatix_stake_plan_group.Controls.Add(this.label45);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_1_min);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_1_max);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_1_bank_percentage);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_2_min);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_2_max);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_2_bank_percentage);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_3_min);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_3_max);
            this.rensatix_stake_plan_group.Controls.Add(this.stake_rensatix_3_bank_percentage);
            this.rensatix_stake_plan_group.Location = new System.Drawing.Point(215, 150);
            this.rensatix_stake_plan_group.Name = "rensatix_stake_plan_group";
            this.rensatix_stake_plan_group.Size = new System.Drawing.Size(265, 120);
            this.rensatix_stake_plan_group.TabIndex = 124;
            this.rensatix_stake_plan_group.TabStop = false;
            this.rensatix_stake_plan_group.Text = "Rensatix";
            this.rensatix_stake_plan_group.Visible = false;
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(10, 18);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(52, 13);
            this.label43.TabIndex = 125;
            this.label43.Text = "Min odds";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(80, 18);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(52, 13);
            this.label44.TabIndex = 126;
            this.label44.Text = "Max odds";
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(150, 18);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(58, 13);
            this.label45.TabIndex = 127;
            this.label45.Text = "% of bank";
            // 
            // stake_rensatix_1_min
            // 
            this.stake_rensatix_1_min.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_1_min.FormattingEnabled = true;
            this.stake_rensatix_1_min.Location = new System.Drawing.Point(10, 34);
            this.stake_rensatix_1_min.Name = "stake_rensatix_1_min";
            this.stake_rensatix_1_min.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_1_min.TabIndex = 128;
            // 
            // stake_rensatix_1_max
            // 
            this.stake_rensatix_1_max.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_1_max.FormattingEnabled = true;
            this.stake_rensatix_1_max.Location = new System.Drawing.Point(80, 34);
            this.stake_rensatix_1_max.Name = "stake_rensatix_1_max";
            this.stake_rensatix_1_max.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_1_max.TabIndex = 129;
            // 
            // stake_rensatix_1_bank_percentage
            // 
            this.stake_rensatix_1_bank_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_1_bank_percentage.FormattingEnabled = true;
            this.stake_rensatix_1_bank_percentage.Location = new System.Drawing.Point(150, 34);
            this.stake_rensatix_1_bank_percentage.Name = "stake_rensatix_1_bank_percentage";
            this.stake_rensatix_1_bank_percentage.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_1_bank_percentage.TabIndex = 130;
            // 
            // stake_rensatix_2_min
            // 
            this.stake_rensatix_2_min.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_2_min.FormattingEnabled = true;
            this.stake_rensatix_2_min.Location = new System.Drawing.Point(10, 59);
            this.stake_rensatix_2_min.Name = "stake_rensatix_2_min";
            this.stake_rensatix_2_min.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_2_min.TabIndex = 131;
            // 
            // stake_rensatix_2_max
            // 
            this.stake_rensatix_2_max.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_2_max.FormattingEnabled = true;
            this.stake_rensatix_2_max.Location = new System.Drawing.Point(80, 59);
            this.stake_rensatix_2_max.Name = "stake_rensatix_2_max";
            this.stake_rensatix_2_max.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_2_max.TabIndex = 132;
            // 
            // stake_rensatix_2_bank_percentage
            // 
            this.stake_rensatix_2_bank_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_2_bank_percentage.FormattingEnabled = true;
            this.stake_rensatix_2_bank_percentage.Location = new System.Drawing.Point(150, 59);
            this.stake_rensatix_2_bank_percentage.Name = "stake_rensatix_2_bank_percentage";
            this.stake_rensatix_2_bank_percentage.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_2_bank_percentage.TabIndex = 133;
            // 
            // stake_rensatix_3_min
            // 
            this.stake_rensatix_3_min.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_3_min.FormattingEnabled = true;
            this.stake_rensatix_3_min.Location = new System.Drawing.Point(10, 84);
            this.stake_rensatix_3_min.Name = "stake_rensatix_3_min";
            this.stake_rensatix_3_min.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_3_min.TabIndex = 134;
            // 
            // stake_rensatix_3_max
            // 
            this.stake_rensatix_3_max.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_3_max.FormattingEnabled = true;
            this.stake_rensatix_3_max.Location = new System.Drawing.Point(80, 84);
            this.stake_rensatix_3_max.Name = "stake_rensatix_3_max";
            this.stake_rensatix_3_max.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_3_max.TabIndex = 135;
            // 
            // stake_rensatix_3_bank_percentage
            // 
            this.stake_rensatix_3_bank_percentage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stake_rensatix_3_bank_percentage.FormattingEnabled = true;
            this.stake_rensatix_3_bank_percentage.Location = new System.Drawing.Point(150, 84);
            this.stake_rensatix_3_bank_percentage.Name = "stake_rensatix_3_bank_percentage";
            this.stake_rensatix_3_bank_percentage.Size = new System.Drawing.Size(60, 21);
            this.stake_rensatix_3_bank_percentage.TabIndex = 136;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.bet_type_lay);
            this.groupBox1.Controls.Add(this.bet_type_back);
            this.groupBox1.Location = new System.Drawing.Point(6, 322);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(150, 70);
            this.groupBox1.TabIndex = 137;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Bet type";
            // 
            // bet_type_lay
            // 
            this.bet_type_lay.AutoSize = true;
            this.bet_type_lay.Location = new System.Drawing.Point(10, 20);
            this.bet_type_lay.Name = "bet_type_lay";
            this.bet_type_lay.Size = new System.Drawing.Size(41, 17);
            this.bet_type_lay.TabIndex = 138;
            this.bet_type_lay.Text = "Lay";
            this.bet_type_lay.UseVisualStyleBackColor = true;
            this.bet_type_lay.CheckedChanged += new System.EventHandler(this.bet_type_lay_CheckedChanged);
            // 
            // bet_type_back
            // 
            this.bet_type_back.AutoSize = true;
            this.bet_type_back.Location = new System.Drawing.Point(10, 42);
            this.bet_type_back.Name = "bet_type_back";
            this.bet_type_back.Size = new System.Drawing.Size(48, 17);
            this.bet_type_back.TabIndex = 139;
            this.bet_type_back.Text = "Back";
            this.bet_type_back.UseVisualStyleBackColor = true;
            this.bet_type_back.CheckedChanged += new System.EventHandler(this.bet_type_back_CheckedChanged);
            // 
            // check_simulation
            // 
            this.check_simulation.AutoSize = true;
            this.check_simulation.Location = new System.Drawing.Point(165, 330);
            this.check_simulation.Name = "check_simulation";
            this.check_simulation.Size = new System.Drawing.Size(90, 17);
            this.check_simulation.TabIndex = 140;
            this.check_simulation.Text = "Simulation";
            this.check_simulation.UseVisualStyleBackColor = true;
            this.check_simulation.CheckedChanged += new System.EventHandler(this.check_simulation_CheckedChanged);
            // 
            // C_BSP
            // 
            this.C_BSP.AutoSize = true;
            this.C_BSP.Location = new System.Drawing.Point(165, 352);
            this.C_BSP.Name = "C_BSP";
            this.C_BSP.Size = new System.Drawing.Size(41, 17);
            this.C_BSP.TabIndex = 141;
            this.C_BSP.Text = "BSP";
            this.C_BSP.UseVisualStyleBackColor = true;
            this.C_BSP.CheckedChanged += new System.EventHandler(this.C_BSP_CheckedChanged);
            // 
            // keep_bets_inplay
            // 
            this.keep_bets_inplay.AutoSize = true;
            this.keep_bets_inplay.Location = new System.Drawing.Point(165, 374);
            this.keep_bets_inplay.Name = "keep_bets_inplay";
            this.keep_bets_inplay.Size = new System.Drawing.Size(139, 17);
            this.keep_bets_inplay.TabIndex = 142;
            this.keep_bets_inplay.Text = "Keep bets in-play";
            this.keep_bets_inplay.UseVisualStyleBackColor = true;
            // 
            // last_day_recovery
            // 
            this.last_day_recovery.AutoSize = true;
            this.last_day_recovery.Location = new System.Drawing.Point(300, 330);
            this.last_day_recovery.Name = "last_day_recovery";
            this.last_day_recovery.Size = new System.Drawing.Size(139, 17);
            this.last_day_recovery.TabIndex = 143;
            this.last_day_recovery.Text = "Last day recovery";
            this.last_day_recovery.UseVisualStyleBackColor = true;
            this.last_day_recovery.CheckedChanged += new System.EventHandler(this.last_day_recovery_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.TRAILING);
            this.groupBox2.Controls.Add(this.C_MAXIMUM_LOSS);
            this.groupBox2.Controls.Add(this.L_MAX_PROFIT);
            this.groupBox2.Controls.Add(this.C_MAXIMUM_PROFIT);
            this.groupBox2.Controls.Add(this.L_MAX_WINNERS);
            this.groupBox2.Controls.Add(this.C_MAX_WINNERS);
            this.groupBox2.Controls.Add(this.L_MAX_LOSERS);
            this.groupBox2.Controls.Add(this.C_MAX_LOSERS);
            this.groupBox2.Controls.Add(this.L_Cons_Winners);
            this.groupBox2.Controls.Add(this.CONS_WINNERS);
            this.groupBox2.Controls.Add(this.L_Cons_Losers);
            this.groupBox2.Controls.Add(this.CONS_LOSERS);
            this.groupBox2.Controls.Add(this.L_PERC_BANK_STOP);
            this.groupBox2.Controls.Add(this.PERC_BANK_STOP);
            this.groupBox2.Controls.Add(this.label46);
            this.groupBox2.Controls.Add(this.C_LOSS_POT_RECOVER);
            this.groupBox2.Location = new System.Drawing.Point(6, 398);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(486, 130);
            this.groupBox2.TabIndex = 144;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Stop rules";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 22);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(52, 13);
            this.label9.TabIndex = 145;
            this.label9.Text = "Max Loss";
            // 
            // TRAILING
            // 
            this.TRAILING.AutoSize = true;
            this.TRAILING.Location = new System.Drawing.Point(68, 21);
            this.TRAILING.Name = "TRAILING";
            this.TRAILING.Size = new System.Drawing.Size(20, 17);
            this.TRAILING.TabIndex = 146;
            this.TRAILING.Text = "";
            this.TRAILING.UseVisualStyleBackColor = true;
            this.TRAILING.CheckedChanged += new System.EventHandler(this.TRAILING_CheckedChanged);
            // 
            // C_MAXIMUM_LOSS
            // 
            this.C_MAXIMUM_LOSS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MAXIMUM_LOSS.FormattingEnabled = true;
            this.C_MAXIMUM_LOSS.Location = new System.Drawing.Point(110, 18);
            this.C_MAXIMUM_LOSS.Name = "C_MAXIMUM_LOSS";
            this.C_MAXIMUM_LOSS.Size = new System.Drawing.Size(80, 21);
            this.C_MAXIMUM_LOSS.TabIndex = 147;
            this.C_MAXIMUM_LOSS.SelectedIndexChanged += new System.EventHandler(this.C_MAXIMUM_LOSS_SelectedIndexChanged);
            // 
            // L_MAX_PROFIT
            // 
            this.L_MAX_PROFIT.AutoSize = true;
            this.L_MAX_PROFIT.Location = new System.Drawing.Point(8, 47);
            this.L_MAX_PROFIT.Name = "L_MAX_PROFIT";
            this.L_MAX_PROFIT.Size = new System.Drawing.Size(64, 13);
            this.L_MAX_PROFIT.TabIndex = 148;
            this.L_MAX_PROFIT.Text = "Max profit";
            // 
            // C_MAXIMUM_PROFIT
            // 
            this.C_MAXIMUM_PROFIT.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MAXIMUM_PROFIT.FormattingEnabled = true;
            this.C_MAXIMUM_PROFIT.Location = new System.Drawing.Point(110, 44);
            this.C_MAXIMUM_PROFIT.Name = "C_MAXIMUM_PROFIT";
            this.C_MAXIMUM_PROFIT.Size = new System.Drawing.Size(80, 21);
            this.C_MAXIMUM_PROFIT.TabIndex = 149;
            this.C_MAXIMUM_PROFIT.SelectedIndexChanged += new System.EventHandler(this.C_MAXIMUM_PROFIT_SelectedIndexChanged);
            // 
            // L_MAX_WINNERS
            // 
            this.L_MAX_WINNERS.AutoSize = true;
            this.L_MAX_WINNERS.Location = new System.Drawing.Point(8, 72);
            this.L_MAX_WINNERS.Name = "L_MAX_WINNERS";
            this.L_MAX_WINNERS.Size = new System.Drawing.Size(70, 13);
            this.L_MAX_WINNERS.TabIndex = 150;
            this.L_MAX_WINNERS.Text = "Max winners";
            // 
            // C_MAX_WINNERS
            // 
            this.C_MAX_WINNERS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MAX_WINNERS.FormattingEnabled = true;
            this.C_MAX_WINNERS.Location = new System.Drawing.Point(110, 69);
            this.C_MAX_WINNERS.Name = "C_MAX_WINNERS";
            this.C_MAX_WINNERS.Size = new System.Drawing.Size(80, 21);
            this.C_MAX_WINNERS.TabIndex = 151;
            this.C_MAX_WINNERS.SelectedIndexChanged += new System.EventHandler(this.C_MAX_WINNERS_SelectedIndexChanged);
            // 
            // L_MAX_LOSERS
            // 
            this.L_MAX_LOSERS.AutoSize = true;
            this.L_MAX_LOSERS.Location = new System.Drawing.Point(8, 97);
            this.L_MAX_LOSERS.Name = "L_MAX_LOSERS";
            this.L_MAX_LOSERS.Size = new System.Drawing.Size(64, 13);
            this.L_MAX_LOSERS.TabIndex = 152;
            this.L_MAX_LOSERS.Text = "Max losers";
            // 
            // C_MAX_LOSERS
            // 
            this.C_MAX_LOSERS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MAX_LOSERS.FormattingEnabled = true;
            this.C_MAX_LOSERS.Location = new System.Drawing.Point(110, 94);
            this.C_MAX_LOSERS.Name = "C_MAX_LOSERS";
            this.C_MAX_LOSERS.Size = new System.Drawing.Size(80, 21);
            this.C_MAX_LOSERS.TabIndex = 153;
            this.C_MAX_LOSERS.SelectedIndexChanged += new System.EventHandler(this.C_MAX_LOSERS_SelectedIndexChanged);
            // 
            // L_Cons_Winners
            // 
            this.L_Cons_Winners.AutoSize = true;
            this.L_Cons_Winners.Location = new System.Drawing.Point(250, 22);
            this.L_Cons_Winners.Name = "L_Cons_Winners";
            this.L_Cons_Winners.Size = new System.Drawing.Size(82, 13);
            this.L_Cons_Winners.TabIndex = 154;
            this.L_Cons_Winners.Text = "Cons. winners";
            // 
            // CONS_WINNERS
            // 
            this.CONS_WINNERS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CONS_WINNERS.FormattingEnabled = true;
            this.CONS_WINNERS.Location = new System.Drawing.Point(360, 18);
            this.CONS_WINNERS.Name = "CONS_WINNERS";
            this.CONS_WINNERS.Size = new System.Drawing.Size(80, 21);
            this.CONS_WINNERS.TabIndex = 155;
            this.CONS_WINNERS.SelectedIndexChanged += new System.EventHandler(this.C_CONS_WINNERS_SelectedIndexChanged);
            // 
            // L_Cons_Losers
            // 
            this.L_Cons_Losers.AutoSize = true;
            this.L_Cons_Losers.Location = new System.Drawing.Point(250, 47);
            this.L_Cons_Losers.Name = "L_Cons_Losers";
            this.L_Cons_Losers.Size = new System.Drawing.Size(76, 13);
            this.L_Cons_Losers.TabIndex = 156;
            this.L_Cons_Losers.Text = "Cons. losers";
            // 
            // CONS_LOSERS
            // 
            this.CONS_LOSERS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CONS_LOSERS.FormattingEnabled = true;
            this.CONS_LOSERS.Location = new System.Drawing.Point(360, 44);
            this.CONS_LOSERS.Name = "CONS_LOSERS";
            this.CONS_LOSERS.Size = new System.Drawing.Size(80, 21);
            this.CONS_LOSERS.TabIndex = 157;
            this.CONS_LOSERS.SelectedIndexChanged += new System.EventHandler(this.C_CONS_LOSERS_SelectedIndexChanged);
            // 
            // L_PERC_BANK_STOP
            // 
            this.L_PERC_BANK_STOP.AutoSize = true;
            this.L_PERC_BANK_STOP.Location = new System.Drawing.Point(250, 72);
            this.L_PERC_BANK_STOP.Name = "L_PERC_BANK_STOP";
            this.L_PERC_BANK_STOP.Size = new System.Drawing.Size(70, 13);
            this.L_PERC_BANK_STOP.TabIndex = 158;
            this.L_PERC_BANK_STOP.Text = "% bank stop";
            // 
            // PERC_BANK_STOP
            // 
            this.PERC_BANK_STOP.DecimalPlaces = 2;
            this.PERC_BANK_STOP.Location = new System.Drawing.Point(360, 69);
            this.PERC_BANK_STOP.Name = "PERC_BANK_STOP";
            this.PERC_BANK_STOP.Size = new System.Drawing.Size(80, 20);
            this.PERC_BANK_STOP.TabIndex = 159;
            this.PERC_BANK_STOP.ValueChanged += new System.EventHandler(this.PERC_BANK_STOP_ValueChanged);
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(250, 97);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(100, 13);
            this.label46.TabIndex = 160;
            this.label46.Text = "Loss pot recover";
            // 
            // C_LOSS_POT_RECOVER
            // 
            this.C_LOSS_POT_RECOVER.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_LOSS_POT_RECOVER.FormattingEnabled = true;
            this.C_LOSS_POT_RECOVER.Location = new System.Drawing.Point(360, 94);
            this.C_LOSS_POT_RECOVER.Name = "C_LOSS_POT_RECOVER";
            this.C_LOSS_POT_RECOVER.Size = new System.Drawing.Size(80, 21);
            this.C_LOSS_POT_RECOVER.TabIndex = 161;
            this.C_LOSS_POT_RECOVER.SelectedIndexChanged += new System.EventHandler(this.C_LOSS_POT_RECOVER_SelectedIndexChanged);
            // 
            // group_dogs
            // 
            this.group_dogs.Controls.Add(this.label47);
            this.group_dogs.Controls.Add(this.C_G_MIN_LAY_PRICE);
            this.group_dogs.Controls.Add(this.label48);
            this.group_dogs.Controls.Add(this.C_G_MAX_LAY_PRICE);
            this.group_dogs.Location = new System.Drawing.Point(6, 6);
            this.group_dogs.Name = "group_dogs";
            this.group_dogs.Size = new System.Drawing.Size(240, 100);
            this.group_dogs.TabIndex = 162;
            this.group_dogs.TabStop = false;
            this.group_dogs.Text = "Greyhounds";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(8, 22);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(82, 13);
            this.label47.TabIndex = 163;
            this.label47.Text = "Min lay price";
            // 
            // C_G_MIN_LAY_PRICE
            // 
            this.C_G_MIN_LAY_PRICE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_G_MIN_LAY_PRICE.FormattingEnabled = true;
            this.C_G_MIN_LAY_PRICE.Location = new System.Drawing.Point(110, 18);
            this.C_G_MIN_LAY_PRICE.Name = "C_G_MIN_LAY_PRICE";
            this.C_G_MIN_LAY_PRICE.Size = new System.Drawing.Size(80, 21);
            this.C_G_MIN_LAY_PRICE.TabIndex = 164;
            this.C_G_MIN_LAY_PRICE.SelectedIndexChanged += new System.EventHandler(this.C_G_MIN_LAY_PRICE_SelectedIndexChanged);
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(8, 47);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(82, 13);
            this.label48.TabIndex = 165;
            this.label48.Text = "Max lay price";
            // 
            // C_G_MAX_LAY_PRICE
            // 
            this.C_G_MAX_LAY_PRICE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_G_MAX_LAY_PRICE.FormattingEnabled = true;
            this.C_G_MAX_LAY_PRICE.Location = new System.Drawing.Point(110, 44);
            this.C_G_MAX_LAY_PRICE.Name = "C_G_MAX_LAY_PRICE";
            this.C_G_MAX_LAY_PRICE.Size = new System.Drawing.Size(80, 21);
            this.C_G_MAX_LAY_PRICE.TabIndex = 166;
            this.C_G_MAX_LAY_PRICE.SelectedIndexChanged += new System.EventHandler(this.C_G_MAX_LAY_PRICE_SelectedIndexChanged);
            // 
            // group_horse
            // 
            this.group_horse.Controls.Add(this.label49);
            this.group_horse.Controls.Add(this.C_MIN_LAY_PRICE);
            this.group_horse.Controls.Add(this.label50);
            this.group_horse.Controls.Add(this.C_MAX_LAY_PRICE);
            this.group_horse.Controls.Add(this.label51);
            this.group_horse.Controls.Add(this.C_MIN_NO_RUNNERS);
            this.group_horse.Controls.Add(this.label52);
            this.group_horse.Controls.Add(this.C_MAX_NO_RUNNERS);
            this.group_horse.Controls.Add(this.label53);
            this.group_horse.Controls.Add(this.MAX_PLACEWINNERS);
            this.group_horse.Location = new System.Drawing.Point(252, 6);
            this.group_horse.Name = "group_horse";
            this.group_horse.Size = new System.Drawing.Size(246, 150);
            this.group_horse.TabIndex = 167;
            this.group_horse.TabStop = false;
            this.group_horse.Text = "Horses";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(8, 22);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(82, 13);
            this.label49.TabIndex = 168;
            this.label49.Text = "Min lay price";
            // 
            // C_MIN_LAY_PRICE
            // 
            this.C_MIN_LAY_PRICE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MIN_LAY_PRICE.FormattingEnabled = true;
            this.C_MIN_LAY_PRICE.Location = new System.Drawing.Point(130, 18);
            this.C_MIN_LAY_PRICE.Name = "C_MIN_LAY_PRICE";
            this.C_MIN_LAY_PRICE.Size = new System.Drawing.Size(80, 21);
            this.C_MIN_LAY_PRICE.TabIndex = 169;
            this.C_MIN_LAY_PRICE.SelectedIndexChanged += new System.EventHandler(this.C_MIN_LAY_PRICE_SelectedIndexChanged);
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(8, 47);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(82, 13);
            this.label50.TabIndex = 170;
            this.label50.Text = "Max lay price";
            // 
            // C_MAX_LAY_PRICE
            // 
            this.C_MAX_LAY_PRICE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MAX_LAY_PRICE.FormattingEnabled = true;
            this.C_MAX_LAY_PRICE.Location = new System.Drawing.Point(130, 44);
            this.C_MAX_LAY_PRICE.Name = "C_MAX_LAY_PRICE";
            this.C_MAX_LAY_PRICE.Size = new System.Drawing.Size(80, 21);
            this.C_MAX_LAY_PRICE.TabIndex = 171;
            this.C_MAX_LAY_PRICE.SelectedIndexChanged += new System.EventHandler(this.C_MAX_LAY_PRICE_SelectedIndexChanged);
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(8, 72);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(70, 13);
            this.label51.TabIndex = 172;
            this.label51.Text = "Min runners";
            // 
            // C_MIN_NO_RUNNERS
            // 
            this.C_MIN_NO_RUNNERS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MIN_NO_RUNNERS.FormattingEnabled = true;
            this.C_MIN_NO_RUNNERS.Location = new System.Drawing.Point(130, 69);
            this.C_MIN_NO_RUNNERS.Name = "C_MIN_NO_RUNNERS";
            this.C_MIN_NO_RUNNERS.Size = new System.Drawing.Size(80, 21);
            this.C_MIN_NO_RUNNERS.TabIndex = 173;
            this.C_MIN_NO_RUNNERS.SelectedIndexChanged += new System.EventHandler(this.C_MIN_NO_RUNNERS_SelectedIndexChanged);
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(8, 97);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(70, 13);
            this.label52.TabIndex = 174;
            this.label52.Text = "Max runners";
            // 
            // C_MAX_NO_RUNNERS
            // 
            this.C_MAX_NO_RUNNERS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_MAX_NO_RUNNERS.FormattingEnabled = true;
            this.C_MAX_NO_RUNNERS.Location = new System.Drawing.Point(130, 94);
            this.C_MAX_NO_RUNNERS.Name = "C_MAX_NO_RUNNERS";
            this.C_MAX_NO_RUNNERS.Size = new System.Drawing.Size(80, 21);
            this.C_MAX_NO_RUNNERS.TabIndex = 175;
            this.C_MAX_NO_RUNNERS.SelectedIndexChanged += new System.EventHandler(this.C_MAX_NO_RUNNERS_SelectedIndexChanged);
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(8, 122);
            this.label53.Name = "label53";
            this.label53.Size = new System.Drawing.Size(106, 13);
            this.label53.TabIndex = 176;
            this.label53.Text = "Max place winners";
            // 
            // MAX_PLACEWINNERS
            // 
            this.MAX_PLACEWINNERS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MAX_PLACEWINNERS.FormattingEnabled = true;
            this.MAX_PLACEWINNERS.Location = new System.Drawing.Point(130, 119);
            this.MAX_PLACEWINNERS.Name = "MAX_PLACEWINNERS";
            this.MAX_PLACEWINNERS.Size = new System.Drawing.Size(80, 21);
            this.MAX_PLACEWINNERS.TabIndex = 177;
            this.MAX_PLACEWINNERS.SelectedIndexChanged += new System.EventHandler(this.C_MAX_PLACEWINNERS_SelectedIndexChanged);
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(8, 168);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(88, 13);
            this.label54.TabIndex = 178;
            this.label54.Text = "Back/lay ratio";
            // 
            // C_BACK_LAY_RATIO
            // 
            this.C_BACK_LAY_RATIO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_BACK_LAY_RATIO.FormattingEnabled = true;
            this.C_BACK_LAY_RATIO.Location = new System.Drawing.Point(130, 165);
            this.C_BACK_LAY_RATIO.Name = "C_BACK_LAY_RATIO";
            this.C_BACK_LAY_RATIO.Size = new System.Drawing.Size(90, 21);
            this.C_BACK_LAY_RATIO.TabIndex = 179;
            this.C_BACK_LAY_RATIO.SelectedIndexChanged += new System.EventHandler(this.C_BACK_LAY_RATIO_SelectedIndexChanged);
            // 
            // label55
            // 
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(8, 193);
            this.label55.Name = "label55";
            this.label55.Size = new System.Drawing.Size(94, 13);
            this.label55.TabIndex = 180;
            this.label55.Text = "Competitiveness";
            // 
            // C_COMPETITIVENESS
            // 
            this.C_COMPETITIVENESS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_COMPETITIVENESS.FormattingEnabled = true;
            this.C_COMPETITIVENESS.Location = new System.Drawing.Point(130, 190);
            this.C_COMPETITIVENESS.Name = "C_COMPETITIVENESS";
            this.C_COMPETITIVENESS.Size = new System.Drawing.Size(90, 21);
            this.C_COMPETITIVENESS.TabIndex = 181;
            this.C_COMPETITIVENESS.SelectedIndexChanged += new System.EventHandler(this.C_COMPETITIVENESS_SelectedIndexChanged);
            // 
            // label56
            // 
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(8, 218);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(112, 13);
            this.label56.TabIndex = 182;
            this.label56.Text = "Seconds before bet";
            // 
            // C_SECONDS_BEFORE_PLACE_BET
            // 
            this.C_SECONDS_BEFORE_PLACE_BET.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_SECONDS_BEFORE_PLACE_BET.FormattingEnabled = true;
            this.C_SECONDS_BEFORE_PLACE_BET.Location = new System.Drawing.Point(130, 215);
            this.C_SECONDS_BEFORE_PLACE_BET.Name = "C_SECONDS_BEFORE_PLACE_BET";
            this.C_SECONDS_BEFORE_PLACE_BET.Size = new System.Drawing.Size(90, 21);
            this.C_SECONDS_BEFORE_PLACE_BET.TabIndex = 183;
            this.C_SECONDS_BEFORE_PLACE_BET.SelectedIndexChanged += new System.EventHandler(this.C_SECONDS_BEFORE_PLACE_BET_SelectedIndexChanged);
            // 
            // label57
            // 
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(8, 243);
            this.label57.Name = "label57";
            this.label57.Size = new System.Drawing.Size(106, 13);
            this.label57.TabIndex = 184;
            this.label57.Text = "Significant drift";
            // 
            // C_SIGNIFICANT_DRIFT
            // 
            this.C_SIGNIFICANT_DRIFT.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_SIGNIFICANT_DRIFT.FormattingEnabled = true;
            this.C_SIGNIFICANT_DRIFT.Location = new System.Drawing.Point(130, 240);
            this.C_SIGNIFICANT_DRIFT.Name = "C_SIGNIFICANT_DRIFT";
            this.C_SIGNIFICANT_DRIFT.Size = new System.Drawing.Size(90, 21);
            this.C_SIGNIFICANT_DRIFT.TabIndex = 185;
            this.C_SIGNIFICANT_DRIFT.SelectedIndexChanged += new System.EventHandler(this.C_SIGNIFICANT_DRIFT_SelectedIndexChanged);
            // 
            // label58
            // 
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(8, 268);
            this.label58.Name = "label58";
            this.label58.Size = new System.Drawing.Size(82, 13);
            this.label58.TabIndex = 186;
            this.label58.Text = "Max unsettled";
            // 
            // C_UNSETTLED
            // 
            this.C_UNSETTLED.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_UNSETTLED.FormattingEnabled = true;
            this.C_UNSETTLED.Location = new System.Drawing.Point(130, 265);
            this.C_UNSETTLED.Name = "C_UNSETTLED";
            this.C_UNSETTLED.Size = new System.Drawing.Size(90, 21);
            this.C_UNSETTLED.TabIndex = 187;
            this.C_UNSETTLED.SelectedIndexChanged += new System.EventHandler(this.C_UNSETTLED_SelectedIndexChanged);
            // 
            // label59
            // 
            this.label59.AutoSize = true;
            this.label59.Location = new System.Drawing.Point(8, 293);
            this.label59.Name = "label59";
            this.label59.Size = new System.Drawing.Size(94, 13);
            this.label59.TabIndex = 188;
            this.label59.Text = "Which favourite";
            // 
            // C_WHICH_FAV
            // 
            this.C_WHICH_FAV.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.C_WHICH_FAV.FormattingEnabled = true;
            this.C_WHICH_FAV.Location = new System.Drawing.Point(130, 290);
            this.C_WHICH_FAV.Name = "C_WHICH_FAV";
            this.C_WHICH_FAV.Size = new System.Drawing.Size(90, 21);
            this.C_WHICH_FAV.TabIndex = 189;
            this.C_WHICH_FAV.SelectedIndexChanged += new System.EventHandler(this.C_WHICH_FAV_SelectedIndexChanged);
            // 
            // label60
            // 
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(8, 318);
            this.label60.Name = "label60";
            this.label60.Size = new System.Drawing.Size(118, 13);
            this.label60.TabIndex = 190;
            this.label60.Text = "Multiple selections";
            // 
            // multiple_selections
            // 
            this.multiple_selections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.multiple_selections.FormattingEnabled = true;
            this.multiple_selections.Location = new System.Drawing.Point(130, 315);
            this.multiple_selections.Name = "multiple_selections";
            this.multiple_selections.Size = new System.Drawing.Size(90, 21);
            this.multiple_selections.TabIndex = 191;
            // 
            // label61
            // 
            this.label61.AutoSize = true;
            this.label61.Location = new System.Drawing.Point(8, 343);
            this.label61.Name = "label61";
            this.label61.Size = new System.Drawing.Size(82, 13);
            this.label61.TabIndex = 192;
            this.label61.Text = "Xth favourite";
            // 
            // xthfavourite
            // 
            this.xthfavourite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.xthfavourite.FormattingEnabled = true;
            this.xthfavourite.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.xthfavourite.Location = new System.Drawing.Point(130, 340);
            this.xthfavourite.Name = "xthfavourite";
            this.xthfavourite.Size = new System.Drawing.Size(90, 21);
            this.xthfavourite.TabIndex = 193;
            // 
            // label62
            // 
            this.label62.AutoSize = true;
            this.label62.Location = new System.Drawing.Point(8, 368);
            this.label62.Name = "label62";
            this.label62.Size = new System.Drawing.Size(82, 13);
            this.label62.TabIndex = 194;
            this.label62.Text = "Max liability";
            // 
            // max_liability
            // 
            this.max_liability.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.max_liability.FormattingEnabled = true;
            this.max_liability.Location = new System.Drawing.Point(130, 365);
            this.max_liability.Name = "max_liability";
            this.max_liability.Size = new System.Drawing.Size(90, 21);
            this.max_liability.TabIndex = 195;
            // 
            // label63
            // 
            this.label63.AutoSize = true;
            this.label63.Location = new System.Drawing.Point(256, 168);
            this.label63.Name = "label63";
            this.label63.Size = new System.Drawing.Size(82, 13);
            this.label63.TabIndex = 196;
            this.label63.Text = "Drifted ticks";
            // 
            // drifted_ticks
            // 
            this.drifted_ticks.Maximum = new decimal(new int[] {50, 0, 0, 0});
            this.drifted_ticks.Minimum = new decimal(new int[] {50, 0, 0, -2147483648});
            this.drifted_ticks.Location = new System.Drawing.Point(390, 165);
            this.drifted_ticks.Name = "drifted_ticks";
            this.drifted_ticks.Size = new System.Drawing.Size(60, 20);
            this.drifted_ticks.TabIndex = 197;
            // 
            // l_max_back_book
            // 
            this.l_max_back_book.AutoSize = true;
            this.l_max_back_book.Location = new System.Drawing.Point(256, 193);
            this.l_max_back_book.Name = "l_max_back_book";
            this.l_max_back_book.Size = new System.Drawing.Size(94, 13);
            this.l_max_back_book.TabIndex = 198;
            this.l_max_back_book.Text = "Max back book %";
            // 
            // max_back_book
            // 
            this.max_back_book.DecimalPlaces = 2;
            this.max_back_book.Maximum = new decimal(new int[] {1000, 0, 0, 0});
            this.max_back_book.Location = new System.Drawing.Point(390, 190);
            this.max_back_book.Name = "max_back_book";
            this.max_back_book.Size = new System.Drawing.Size(80, 20);
            this.max_back_book.TabIndex = 199;
            this.max_back_book.ValueChanged += new System.EventHandler(this.max_back_book_ValueChanged);
            // 
            // l_min_lay_book
            // 
            this.l_min_lay_book.AutoSize = true;
            this.l_min_lay_book.Location = new System.Drawing.Point(256, 193);
            this.l_min_lay_book.Name = "l_min_lay_book";
            this.l_min_lay_book.Size = new System.Drawing.Size(88, 13);
            this.l_min_lay_book.TabIndex = 200;
            this.l_min_lay_book.Text = "Min lay book %";
            // 
            // min_lay_book
            // 
            this.min_lay_book.DecimalPlaces = 2;
            this.min_lay_book.Maximum = new decimal(new int[] {1000, 0, 0, 0});
            this.min_lay_book.Location = new System.Drawing.Point(390, 190);
            this.min_lay_book.Name = "min_lay_book";
            this.min_lay_book.Size = new System.Drawing.Size(80, 20);
            this.min_lay_book.TabIndex = 201;
            this.min_lay_book.ValueChanged += new System.EventHandler(this.max_back_book_ValueChanged);
            // 
            // label64
            // 
            this.label64.AutoSize = true;
            this.label64.Location = new System.Drawing.Point(256, 218);
            this.label64.Name = "label64";
            this.label64.Size = new System.Drawing.Size(112, 13);
            this.label64.TabIndex = 202;
            this.label64.Text = "Min matched amount";
            // 
            // MIN_MATCHED_AMOUNT
            // 
            this.MIN_MATCHED_AMOUNT.Location = new System.Drawing.Point(390, 215);
            this.MIN_MATCHED_AMOUNT.Name = "MIN_MATCHED_AMOUNT";
            this.MIN_MATCHED_AMOUNT.Size = new System.Drawing.Size(80, 20);
            this.MIN_MATCHED_AMOUNT.TabIndex = 203;
            this.MIN_MATCHED_AMOUNT.ValueChanged += new System.EventHandler(this.MIN_MATCHED_AMOUNT_ValueChanged);
            // 
            // label65
            // 
            this.label65.AutoSize = true;
            this.label65.Location = new System.Drawing.Point(256, 243);
            this.label65.Name = "label65";
            this.label65.Size = new System.Drawing.Size(94, 13);
            this.label65.TabIndex = 204;
            this.label65.Text = "Min no. of bets";
            // 
            // min_no_bets
            // 
            this.min_no_bets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.min_no_bets.FormattingEnabled = true;
            this.min_no_bets.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.min_no_bets.Location = new System.Drawing.Point(390, 240);
            this.min_no_bets.Name = "min_no_bets";
            this.min_no_bets.Size = new System.Drawing.Size(60, 21);
            this.min_no_bets.TabIndex = 205;
            this.min_no_bets.SelectedIndexChanged += new System.EventHandler(this.min_no_bets_SelectedIndexChanged);
            // 
            // label66
            // 
            this.label66.AutoSize = true;
            this.label66.Location = new System.Drawing.Point(256, 268);
            this.label66.Name = "label66";
            this.label66.Size = new System.Drawing.Size(94, 13);
            this.label66.TabIndex = 206;
            this.label66.Text = "Max no. of bets";
            // 
            // max_no_bets
            // 
            this.max_no_bets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.max_no_bets.FormattingEnabled = true;
            this.max_no_bets.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.max_no_bets.Location = new System.Drawing.Point(390, 265);
            this.max_no_bets.Name = "max_no_bets";
            this.max_no_bets.Size = new System.Drawing.Size(60, 21);
            this.max_no_bets.TabIndex = 207;
            this.max_no_bets.SelectedIndexChanged += new System.EventHandler(this.max_no_bets_SelectedIndexChanged);
            // 
            // label67
            // 
            this.label67.AutoSize = true;
            this.label67.Location = new System.Drawing.Point(256, 293);
            this.label67.Name = "label67";
            this.label67.Size = new System.Drawing.Size(64, 13);
            this.label67.TabIndex = 208;
            this.label67.Text = "Max book %";
            // 
            // max_book
            // 
            this.max_book.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.max_book.FormattingEnabled = true;
            this.max_book.Items.AddRange(new object[] {
            "100.00",
            "105.00",
            "110.00",
            "115.00",
            "120.00",
            "125.00",
            "130.00",
            "135.00",
            "140.00",
            "145.00",
            "150.00",
            "155.00",
            "160.00",
            "165.00",
            "170.00",
            "175.00",
            "180.00",
            "185.00",
            "190.00",
            "195.00",
            "200.00"});
            this.max_book.Location = new System.Drawing.Point(390, 290);
            this.max_book.Name = "max_book";
            this.max_book.Size = new System.Drawing.Size(80, 21);
            this.max_book.TabIndex = 209;
            this.max_book.SelectedIndexChanged += new System.EventHandler(this.max_book_SelectedIndexChanged);
            // 
            // multiple_selections_exclude_fav
            // 
            this.multiple_selections_exclude_fav.AutoSize = true;
            this.multiple_selections_exclude_fav.Location = new System.Drawing.Point(256, 315);
            this.multiple_selections_exclude_fav.Name = "multiple_selections_exclude_fav";
            this.multiple_selections_exclude_fav.Size = new System.Drawing.Size(139, 17);
            this.multiple_selections_exclude_fav.TabIndex = 210;
            this.multiple_selections_exclude_fav.Text = "Exclude favourite";
            this.multiple_selections_exclude_fav.UseVisualStyleBackColor = true;
            // 
            // multiple_selections_onlyif_fav
            // 
            this.multiple_selections_onlyif_fav.AutoSize = true;
            this.multiple_selections_onlyif_fav.Location = new System.Drawing.Point(256, 337);
            this.multiple_selections_onlyif_fav.Name = "multiple_selections_onlyif_fav";
            this.multiple_selections_onlyif_fav.Size = new System.Drawing.Size(139, 17);
            this.multiple_selections_onlyif_fav.TabIndex = 211;
            this.multiple_selections_onlyif_fav.Text = "Only if favourite";
            this.multiple_selections_onlyif_fav.UseVisualStyleBackColor = true;
            // 
            // extrascenarios
            // 
            this.extrascenarios.AutoSize = true;
            this.extrascenarios.Location = new System.Drawing.Point(256, 359);
            this.extrascenarios.Name = "extrascenarios";
            this.extrascenarios.Size = new System.Drawing.Size(125, 17);
            this.extrascenarios.TabIndex = 212;
            this.extrascenarios.Text = "Extra scenarios";
            this.extrascenarios.UseVisualStyleBackColor = true;
            this.extrascenarios.CheckedChanged += new System.EventHandler(this.extrascenarios_CheckedChanged);
            // 
            // use_quick_results
            // 
            this.use_quick_results.AutoSize = true;
            this.use_quick_results.Location = new System.Drawing.Point(256, 381);
            this.use_quick_results.Name = "use_quick_results";
            this.use_quick_results.Size = new System.Drawing.Size(139, 17);
            this.use_quick_results.TabIndex = 213;
            this.use_quick_results.Text = "Use quick results";
            this.use_quick_results.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.r_uk);
            this.groupBox4.Controls.Add(this.r_ire);
            this.groupBox4.Controls.Add(this.r_au);
            this.groupBox4.Controls.Add(this.r_nzl);
            this.groupBox4.Controls.Add(this.r_us);
            this.groupBox4.Controls.Add(this.r_fra);
            this.groupBox4.Controls.Add(this.r_sin);
            this.groupBox4.Controls.Add(this.r_uae);
            this.groupBox4.Controls.Add(this.r_rsa);
            this.groupBox4.Location = new System.Drawing.Point(6, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(240, 120);
            this.groupBox4.TabIndex = 214;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Regions";
            // 
            // r_uk
            // 
            this.r_uk.AutoSize = true;
            this.r_uk.Location = new System.Drawing.Point(10, 20);
            this.r_uk.Name = "r_uk";
            this.r_uk.Size = new System.Drawing.Size(34, 17);
            this.r_uk.TabIndex = 215;
            this.r_uk.Text = "UK";
            this.r_uk.UseVisualStyleBackColor = true;
            this.r_uk.CheckedChanged += new System.EventHandler(this.r_uk_CheckedChanged);
            // 
            // r_ire
            // 
            this.r_ire.AutoSize = true;
            this.r_ire.Location = new System.Drawing.Point(10, 42);
            this.r_ire.Name = "r_ire";
            this.r_ire.Size = new System.Drawing.Size(41, 17);
            this.r_ire.TabIndex = 216;
            this.r_ire.Text = "IRE";
            this.r_ire.UseVisualStyleBackColor = true;
            this.r_ire.CheckedChanged += new System.EventHandler(this.r_ire_CheckedChanged);
            // 
            // r_au
            // 
            this.r_au.AutoSize = true;
            this.r_au.Location = new System.Drawing.Point(10, 64);
            this.r_au.Name = "r_au";
            this.r_au.Size = new System.Drawing.Size(41, 17);
            this.r_au.TabIndex = 217;
            this.r_au.Text = "AUS";
            this.r_au.UseVisualStyleBackColor = true;
            this.r_au.CheckedChanged += new System.EventHandler(this.r_au_CheckedChanged);
            // 
            // r_nzl
            // 
            this.r_nzl.AutoSize = true;
            this.r_nzl.Location = new System.Drawing.Point(10, 86);
            this.r_nzl.Name = "r_nzl";
            this.r_nzl.Size = new System.Drawing.Size(41, 17);
            this.r_nzl.TabIndex = 218;
            this.r_nzl.Text = "NZL";
            this.r_nzl.UseVisualStyleBackColor = true;
            this.r_nzl.CheckedChanged += new System.EventHandler(this.r_nzl_CheckedChanged);
            // 
            // r_us
            // 
            this.r_us.AutoSize = true;
            this.r_us.Location = new System.Drawing.Point(90, 20);
            this.r_us.Name = "r_us";
            this.r_us.Size = new System.Drawing.Size(34, 17);
            this.r_us.TabIndex = 219;
            this.r_us.Text = "US";
            this.r_us.UseVisualStyleBackColor = true;
            this.r_us.CheckedChanged += new System.EventHandler(this.r_us_CheckedChanged);
            // 
            // r_fra
            // 
            this.r_fra.AutoSize = true;
            this.r_fra.Location = new System.Drawing.Point(90, 42);
            this.r_fra.Name = "r_fra";
            this.r_fra.Size = new System.Drawing.Size(41, 17);
            this.r_fra.TabIndex = 220;
            this.r_fra.Text = "FRA";
            this.r_fra.UseVisualStyleBackColor = true;
            this.r_fra.CheckedChanged += new System.EventHandler(this.r_fra_CheckedChanged);
            // 
            // r_sin
            // 
            this.r_sin.AutoSize = true;
            this.r_sin.Location = new System.Drawing.Point(90, 64);
            this.r_sin.Name = "r_sin";
            this.r_sin.Size = new System.Drawing.Size(41, 17);
            this.r_sin.TabIndex = 221;
            this.r_sin.Text = "SIN";
            this.r_sin.UseVisualStyleBackColor = true;
            this.r_sin.CheckedChanged += new System.EventHandler(this.r_sin_CheckedChanged);
            // 
            // r_uae
            // 
            this.r_uae.AutoSize = true;
            this.r_uae.Location = new System.Drawing.Point(90, 86);
            this.r_uae.Name = "r_uae";
            this.r_uae.Size = new System.Drawing.Size(41, 17);
            this.r_uae.TabIndex = 222;
            this.r_uae.Text = "UAE";
            this.r_uae.UseVisualStyleBackColor = true;
            this.r_uae.CheckedChanged += new System.EventHandler(this.r_uae_CheckedChanged);
            // 
            // r_rsa
            // 
            this.r_rsa.AutoSize = true;
            this.r_rsa.Location = new System.Drawing.Point(170, 20);
            this.r_rsa.Name = "r_rsa";
            this.r_rsa.Size = new System.Drawing.Size(41, 17);
            this.r_rsa.TabIndex = 223;
            this.r_rsa.Text = "RSA";
            this.r_rsa.UseVisualStyleBackColor = true;
            this.r_rsa.CheckedChanged += new System.EventHandler(this.r_rsa_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.check_reload_dogs);
            this.groupBox5.Controls.Add(this.check_reload_horses);
            this.groupBox5.Controls.Add(this.C_Normal_markets);
            this.groupBox5.Controls.Add(this.C_Place_markets);
            this.groupBox5.Controls.Add(this.load_next_day);
            this.groupBox5.Location = new System.Drawing.Point(252, 6);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(246, 120);
            this.groupBox5.TabIndex = 224;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Load";
            // 
            // check_reload_dogs
            // 
            this.check_reload_dogs.AutoSize = true;
            this.check_reload_dogs.Location = new System.Drawing.Point(10, 20);
            this.check_reload_dogs.Name = "check_reload_dogs";
            this.check_reload_dogs.Size = new System.Drawing.Size(90, 17);
            this.check_reload_dogs.TabIndex = 225;
            this.check_reload_dogs.Text = "Greyhounds";
            this.check_reload_dogs.UseVisualStyleBackColor = true;
            this.check_reload_dogs.CheckedChanged += new System.EventHandler(this.check_reload_dogs_CheckedChanged);
            // 
            // check_reload_horses
            // 
            this.check_reload_horses.AutoSize = true;
            this.check_reload_horses.Location = new System.Drawing.Point(10, 42);
            this.check_reload_horses.Name = "check_reload_horses";
            this.check_reload_horses.Size = new System.Drawing.Size(62, 17);
            this.check_reload_horses.TabIndex = 226;
            this.check_reload_horses.Text = "Horses";
            this.check_reload_horses.UseVisualStyleBackColor = true;
            this.check_reload_horses.CheckedChanged += new System.EventHandler(this.check_reload_horses_CheckedChanged);
            // 
            // C_Normal_markets
            // 
            this.C_Normal_markets.AutoSize = true;
            this.C_Normal_markets.Location = new System.Drawing.Point(10, 64);
            this.C_Normal_markets.Name = "C_Normal_markets";
            this.C_Normal_markets.Size = new System.Drawing.Size(97, 17);
            this.C_Normal_markets.TabIndex = 227;
            this.C_Normal_markets.Text = "Win markets";
            this.C_Normal_markets.UseVisualStyleBackColor = true;
            this.C_Normal_markets.CheckedChanged += new System.EventHandler(this.C_Normal_markets_CheckedChanged);
            // 
            // C_Place_markets
            // 
            this.C_Place_markets.AutoSize = true;
            this.C_Place_markets.Location = new System.Drawing.Point(10, 86);
            this.C_Place_markets.Name = "C_Place_markets";
            this.C_Place_markets.Size = new System.Drawing.Size(111, 17);
            this.C_Place_markets.TabIndex = 228;
            this.C_Place_markets.Text = "Place markets";
            this.C_Place_markets.UseVisualStyleBackColor = true;
            this.C_Place_markets.CheckedChanged += new System.EventHandler(this.C_Place_only_CheckedChanged);
            // 
            // load_next_day
            // 
            this.load_next_day.AutoSize = true;
            this.load_next_day.Location = new System.Drawing.Point(130, 20);
            this.load_next_day.Name = "load_next_day";
            this.load_next_day.Size = new System.Drawing.Size(76, 17);
            this.load_next_day.TabIndex = 229;
            this.load_next_day.Text = "Next day";
            this.load_next_day.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.source0_results);
            this.groupBox6.Controls.Add(this.source1_results);
            this.groupBox6.Controls.Add(this.source2_results);
            this.groupBox6.Controls.Add(this.source3_results);
            this.groupBox6.Location = new System.Drawing.Point(6, 132);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(492, 120);
            this.groupBox6.TabIndex = 230;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Results";
            // 
            // source0_results
            // 
            this.source0_results.AutoSize = true;
            this.source0_results.Location = new System.Drawing.Point(10, 20);
            this.source0_results.Name = "source0_results";
            this.source0_results.Size = new System.Drawing.Size(76, 17);
            this.source0_results.TabIndex = 231;
            this.source0_results.Text = "source 0";
            this.source0_results.UseVisualStyleBackColor = true;
            this.source0_results.CheckedChanged += new System.EventHandler(this.rssbetfair_results_CheckedChanged);
            // 
            // source1_results
            // 
            this.source1_results.AutoSize = true;
            this.source1_results.Location = new System.Drawing.Point(10, 42);
            this.source1_results.Name = "source1_results";
            this.source1_results.Size = new System.Drawing.Size(76, 17);
            this.source1_results.TabIndex = 232;
            this.source1_results.Text = "source 1";
            this.source1_results.UseVisualStyleBackColor = true;
            this.source1_results.CheckedChanged += new System.EventHandler(this.sportinglife_results_CheckedChanged);
            // 
            // source2_results
            // 
            this.source2_results.AutoSize = true;
            this.source2_results.Location = new System.Drawing.Point(10, 64);
            this.source2_results.Name = "source2_results";
            this.source2_results.Size = new System.Drawing.Size(76, 17);
            this.source2_results.TabIndex = 233;
            this.source2_results.Text = "source 2";
            this.source2_results.UseVisualStyleBackColor = true;
            this.source2_results.CheckedChanged += new System.EventHandler(this.thedogs_results_CheckedChanged);
            // 
            // source3_results
            // 
            this.source3_results.AutoSize = true;
            this.source3_results.Location = new System.Drawing.Point(10, 86);
            this.source3_results.Name = "source3_results";
            this.source3_results.Size = new System.Drawing.Size(76, 17);
            this.source3_results.TabIndex = 234;
            this.source3_results.Text = "source 3";
            this.source3_results.UseVisualStyleBackColor = true;
            this.source3_results.CheckedChanged += new System.EventHandler(this.tab_results_CheckedChanged);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1284, 730);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.L_USERNAME);
            this.Controls.Add(this.l_version2);
            this.Controls.Add(this.STATUS);
            this.Controls.Add(this.label30);
            this.Controls.Add(this.WALLET);
            this.Controls.Add(this.label31);
            this.Controls.Add(this.LOSSPOT);
            this.Controls.Add(this.L_AccountFunds);
            this.Controls.Add(this.accountFunds);
            this.Controls.Add(this.L_AccountFundsAU);
            this.Controls.Add(this.accountFundsAU);
            this.Controls.Add(this.virtual_wallet);
            this.Controls.Add(this.exposureLabel);
            this.Controls.Add(this.EXPOSURE);
            this.Controls.Add(this.label32);
            this.Controls.Add(this.NEXT_STAKE);
            this.Controls.Add(this.losseswins);
            this.Controls.Add(this.l_no_winners);
            this.Controls.Add(this.conswinners);
            this.Controls.Add(this.l_no_losers);
            this.Controls.Add(this.conslosers);
            this.Controls.Add(this.label33);
            this.Controls.Add(this.l_unsettled);
            this.Controls.Add(this.L_MAX_LOSS);
            this.Controls.Add(this.L_STOP_ON_LOSS);
            this.Controls.Add(this.L_NEXT_STAKEAU);
            this.Controls.Add(this.NEXT_STAKEAU);
            this.Controls.Add(this.datechooser);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.l_trapssequence);
            this.Controls.Add(this.trapssequence);
            this.Controls.Add(this.check_recovery);
            this.Controls.Add(this.text_recovery);
            this.Controls.Add(this.bf_link);
            this.Controls.Add(this.bf_statuslink);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label_count);
            this.Controls.Add(this.requestsps);
            this.Controls.Add(this.mainGrid);
            this.Controls.Add(this.ReloadButton);
            this.Controls.Add(this.StartButton);
            this.Controls.Add(this.StopButton);
            this.Controls.Add(this.selectAll);
            this.Controls.Add(this.invertSelections);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.openPricesButton);
            this.Controls.Add(this.panel_active);
            this.Controls.Add(this.label34);
            this.Controls.Add(this.panel_suspended);
            this.Controls.Add(this.label35);
            this.Controls.Add(this.panel_placedbet);
            this.Controls.Add(this.label36);
            this.Controls.Add(this.panel_openingprice);
            this.Controls.Add(this.label37);
            this.Controls.Add(this.Remote_Button);
            this.Controls.Add(this.tabControl1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "BetBot";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.MIN_MATCHED_AMOUNT)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.min_lay_book)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.max_back_book)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.drifted_ticks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PERC_BANK_STOP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.manualbet_error)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.manual_stakeEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.manual_priceEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectionsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dbp_multipletraps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dbp_sequencetrap)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainGrid)).EndInit();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.group_horse.ResumeLayout(false);
            this.group_horse.PerformLayout();
            this.group_dogs.ResumeLayout(false);
            this.group_dogs.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.rensatix_stake_plan_group.ResumeLayout(false);
            this.rensatix_stake_plan_group.PerformLayout();
            this.stake_plan_dutching_stopreset_group.ResumeLayout(false);
            this.stake_plan_dutching_stopreset_group.PerformLayout();
            this.stopreset_group.ResumeLayout(false);
            this.stopreset_group.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.OptionsGroup.ResumeLayout(false);
            this.OptionsGroup.PerformLayout();
            this.placebet_groupbox.ResumeLayout(false);
            this.placebet_groupbox.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadRacesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scheduleMenuItem;
        private System.Windows.Forms.ToolStripMenuItem extraScenariosToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeZoneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameInstanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem includeCommission;
        private System.Windows.Forms.ToolStripMenuItem minimizeToTrayOnlyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem createDebugginInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openApplicationDataDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem registerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manualToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem supportToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel label_servicestatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel l_ntpsync;
        private System.Windows.Forms.ToolStripStatusLabel loadingLabel;
        private System.Windows.Forms.Label L_USERNAME;
        private System.Windows.Forms.Label l_version2;
        private System.Windows.Forms.Label STATUS;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label WALLET;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label LOSSPOT;
        private System.Windows.Forms.Label exposureLabel;
        private System.Windows.Forms.Label EXPOSURE;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label NEXT_STAKE;
        private System.Windows.Forms.Label losseswins;
        private System.Windows.Forms.Label l_no_winners;
        private System.Windows.Forms.Label conswinners;
        private System.Windows.Forms.Label l_no_losers;
        private System.Windows.Forms.Label conslosers;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label l_unsettled;
        private System.Windows.Forms.Label L_MAX_LOSS;
        private System.Windows.Forms.Label L_STOP_ON_LOSS;
        private System.Windows.Forms.Label L_NEXT_STAKEAU;
        private System.Windows.Forms.Label NEXT_STAKEAU;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label l_trapssequence;
        private System.Windows.Forms.CheckBox check_recovery;
        private System.Windows.Forms.Label text_recovery;
        private System.Windows.Forms.LinkLabel bf_link;
        private System.Windows.Forms.LinkLabel bf_statuslink;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label_count;
        private System.Windows.Forms.LinkLabel requestsps;
        private System.Windows.Forms.DataGridViewCheckBoxColumn active;
        private System.Windows.Forms.Button ReloadButton;
        private System.Windows.Forms.Button StartButton;
        private System.Windows.Forms.Button StopButton;
        private System.Windows.Forms.Button selectAll;
        private System.Windows.Forms.Button invertSelections;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.Button openPricesButton;
        private System.Windows.Forms.Panel panel_active;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Panel panel_suspended;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Panel panel_placedbet;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Panel panel_openingprice;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Button Remote_Button;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.ComboBox dbp_strategies;
        private System.Windows.Forms.Label dbp_labelfirstwintrap;
        private System.Windows.Forms.ComboBox dbp_firstwintrap;
        private System.Windows.Forms.CheckBox dbp_lasttrap_two;
        private System.Windows.Forms.DataGridView dbp_sequencetrap;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_sequence_no;
        private System.Windows.Forms.DataGridViewComboBoxColumn dbp_sequence_trap;
        private System.Windows.Forms.DataGridView dbp_multipletraps;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbp_multipletraps_trap8;
        private System.Windows.Forms.Button dbp_apply;
        private System.Windows.Forms.DataGridView selectionsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn selectionsGrid_marketId;
        private System.Windows.Forms.DataGridViewTextBoxColumn selectionsGrid_selectionName;
        private System.Windows.Forms.DataGridViewButtonColumn selectionsGrid_bf_back;
        private System.Windows.Forms.DataGridViewButtonColumn selectionsGrid_bf_lay;
        private System.Windows.Forms.DataGridViewButtonColumn selectionsGrid_bq_back;
        private System.Windows.Forms.DataGridViewButtonColumn selectionsGrid_bq_lay;
        private System.Windows.Forms.DataGridViewCheckBoxColumn selectionsGrid_check;
        private System.Windows.Forms.GroupBox placebet_groupbox;
        private System.Windows.Forms.Label bettypeLabel;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.NumericUpDown manual_priceEdit;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.NumericUpDown manual_stakeEdit;
        private System.Windows.Forms.Button manualbet_confirm;
        private System.Windows.Forms.PictureBox manualbet_error;
        private System.Windows.Forms.Label bet_size;
        private System.Windows.Forms.GroupBox OptionsGroup;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox C_Stake_Plans;
        private System.Windows.Forms.Label stake_plan_dutching_l_stake_initial;
        private System.Windows.Forms.Label stake_plan_lay88_l_stake_initial;
        private System.Windows.Forms.ComboBox C_INITIAL_STAKE;
        private System.Windows.Forms.RadioButton stake_fixed;
        private System.Windows.Forms.RadioButton stake_bank;
        private System.Windows.Forms.RadioButton stake_liability;
        private System.Windows.Forms.RadioButton stake_bank_liability;
        private System.Windows.Forms.RadioButton stake_recovery;
        private System.Windows.Forms.RadioButton stake_fibonacci;
        private System.Windows.Forms.ComboBox stake_bank_percentage;
        private System.Windows.Forms.ComboBox stake_liability_amount;
        private System.Windows.Forms.ComboBox stake_bank_liability_percentage;
        private System.Windows.Forms.Label stake_plan_dutching_l_stake_percentage;
        private System.Windows.Forms.Label stake_plan_lay88_l_stake_percentage;
        private System.Windows.Forms.Label stake_plan_accumulators_backing_l_no_win_bets;
        private System.Windows.Forms.ComboBox stake_plan_dutching_perc;
        private System.Windows.Forms.ComboBox stake_plan_lay88_perc;
        private System.Windows.Forms.ComboBox stake_plan_accumulators_backing_no_win_bets;
        private System.Windows.Forms.CheckBox bank_upwards_only;
        public System.Windows.Forms.CheckBox stake_plan_dutching_fibonacci_custom;
        private System.Windows.Forms.CheckBox stake_plan_target_profit_recover_loss;
        private System.Windows.Forms.CheckBox stake_plan_accumulators_backing_adjust_last_bet;
        private System.Windows.Forms.CheckBox stake_plan_accumulators_backing_include_loss;
        private System.Windows.Forms.CheckBox fibonacci_revert_after_win;
        private System.Windows.Forms.CheckBox stake_recovery_include_stake;
        private System.Windows.Forms.Label stake_plan_dutching_label14;
        private System.Windows.Forms.Label stake_plan_dutching_label12;
        private System.Windows.Forms.Label stake_plan_dutching_label22;
        private System.Windows.Forms.ComboBox stake_recovery_percentage;
        private System.Windows.Forms.ComboBox stake_recovery_bets;
        private System.Windows.Forms.ComboBox stake_recovery_circles;
        public System.Windows.Forms.ComboBox stake_plan_dutching_recovery_percentage;
        private System.Windows.Forms.ComboBox stake_plan_dutching_recovery_bets;
        public System.Windows.Forms.ComboBox stake_plan_dutching_recovery_circles;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label L_RECOVERY_CYCLES;
        private System.Windows.Forms.GroupBox stopreset_group;
        private System.Windows.Forms.RadioButton oncycles_stop;
        private System.Windows.Forms.RadioButton oncycles_reset;
        public System.Windows.Forms.GroupBox stake_plan_dutching_stopreset_group;
        private System.Windows.Forms.RadioButton stake_plan_dutching_oncycles_stop;
        private System.Windows.Forms.RadioButton stake_plan_dutching_oncycles_reset;
        private System.Windows.Forms.GroupBox rensatix_stake_plan_group;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.ComboBox stake_rensatix_1_min;
        private System.Windows.Forms.ComboBox stake_rensatix_1_max;
        private System.Windows.Forms.ComboBox stake_rensatix_1_bank_percentage;
        private System.Windows.Forms.ComboBox stake_rensatix_2_min;
        private System.Windows.Forms.ComboBox stake_rensatix_2_max;
        private System.Windows.Forms.ComboBox stake_rensatix_2_bank_percentage;
        private System.Windows.Forms.ComboBox stake_rensatix_3_min;
        private System.Windows.Forms.ComboBox stake_rensatix_3_max;
        private System.Windows.Forms.ComboBox stake_rensatix_3_bank_percentage;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton bet_type_lay;
        private System.Windows.Forms.RadioButton bet_type_back;
        private System.Windows.Forms.CheckBox check_simulation;
        private System.Windows.Forms.CheckBox C_BSP;
        private System.Windows.Forms.CheckBox keep_bets_inplay;
        private System.Windows.Forms.CheckBox last_day_recovery;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox TRAILING;
        private System.Windows.Forms.ComboBox C_MAXIMUM_LOSS;
        private System.Windows.Forms.Label L_MAX_PROFIT;
        private System.Windows.Forms.ComboBox C_MAXIMUM_PROFIT;
        private System.Windows.Forms.Label L_MAX_WINNERS;
        private System.Windows.Forms.ComboBox C_MAX_WINNERS;
        private System.Windows.Forms.Label L_MAX_LOSERS;
        private System.Windows.Forms.ComboBox C_MAX_LOSERS;
        private System.Windows.Forms.Label L_Cons_Winners;
        private System.Windows.Forms.ComboBox CONS_WINNERS;
        private System.Windows.Forms.Label L_Cons_Losers;
        private System.Windows.Forms.ComboBox CONS_LOSERS;
        private System.Windows.Forms.Label L_PERC_BANK_STOP;
        private System.Windows.Forms.NumericUpDown PERC_BANK_STOP;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.ComboBox C_LOSS_POT_RECOVER;
        private System.Windows.Forms.GroupBox group_dogs;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.ComboBox C_G_MIN_LAY_PRICE;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.ComboBox C_G_MAX_LAY_PRICE;
        private System.Windows.Forms.GroupBox group_horse;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.ComboBox C_MIN_LAY_PRICE;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.ComboBox C_MAX_LAY_PRICE;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.ComboBox C_MIN_NO_RUNNERS;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.ComboBox C_MAX_NO_RUNNERS;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.ComboBox MAX_PLACEWINNERS;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.ComboBox C_BACK_LAY_RATIO;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.ComboBox C_COMPETITIVENESS;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.ComboBox C_SECONDS_BEFORE_PLACE_BET;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.ComboBox C_SIGNIFICANT_DRIFT;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.ComboBox C_UNSETTLED;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.ComboBox C_WHICH_FAV;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.ComboBox multiple_selections;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.ComboBox xthfavourite;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.ComboBox max_liability;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.NumericUpDown drifted_ticks;
        private System.Windows.Forms.Label l_max_back_book;
        private System.Windows.Forms.NumericUpDown max_back_book;
        private System.Windows.Forms.Label l_min_lay_book;
        private System.Windows.Forms.NumericUpDown min_lay_book;
        private System.Windows.Forms.Label label64;
        private System.Windows.Forms.NumericUpDown MIN_MATCHED_AMOUNT;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.ComboBox min_no_bets;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.ComboBox max_no_bets;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.ComboBox max_book;
        private System.Windows.Forms.CheckBox multiple_selections_exclude_fav;
        private System.Windows.Forms.CheckBox multiple_selections_onlyif_fav;
        private System.Windows.Forms.CheckBox extrascenarios;
        private System.Windows.Forms.CheckBox use_quick_results;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox r_uk;
        private System.Windows.Forms.CheckBox r_ire;
        private System.Windows.Forms.CheckBox r_au;
        private System.Windows.Forms.CheckBox r_nzl;
        private System.Windows.Forms.CheckBox r_us;
        private System.Windows.Forms.CheckBox r_fra;
        private System.Windows.Forms.CheckBox r_sin;
        private System.Windows.Forms.CheckBox r_uae;
        private System.Windows.Forms.CheckBox r_rsa;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox check_reload_dogs;
        private System.Windows.Forms.CheckBox check_reload_horses;
        private System.Windows.Forms.CheckBox C_Normal_markets;
        private System.Windows.Forms.CheckBox C_Place_markets;
        private System.Windows.Forms.CheckBox load_next_day;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox source0_results;
        private System.Windows.Forms.CheckBox source1_results;
        private System.Windows.Forms.CheckBox source2_results;
        private System.Windows.Forms.CheckBox source3_results;
    }
}
