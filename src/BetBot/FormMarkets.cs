/*
 * Lets the user pick betting markets from a tree of event types, fills
 * Form1.SelectedDetailedMarkets and closes with OK. Top nodes are the event types in
 * Form1.EventTypes whose ids appear in AllowedMarkets, and each starts with a "loading..."
 * placeholder child keyed "-1". Expanding a top node fetches that type's markets from the UK and
 * AUS exchanges in the background into the shared Form1.AllMarkets cache, then builds subnodes
 * from each ACTIVE market's EventsHier/NamesHier. Load selects checked leaves of expanded types;
 * for checked types that were never expanded it takes every ACTIVE market, fetching first if
 * nothing is cached.
 */
using CSharpAPI5;
using CSharpAPI5.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BetBot
{
    public partial class FormMarkets : Form
    {
        /// <summary>
        /// Keys are event type ids; values drive DecideAboutMarket. The "-1" entry holds the "Match
        /// Odds" label accepted for every listed id, "*" accepts any market, a non-empty value must
        /// equal the last hierarchy name, and "" adds no label beyond "Match Odds". Ids 7 and 4339
        /// have their own rules, and ids not listed are always ACTIVE.
        /// </summary>
        private Dictionary<string, string> AllowedMarkets = new Dictionary<string, string> { { "-1", "Match Odds" }, { "1", "" }, { "2", "" }, { "3", "Winner" }, { "4", "." }, { "6", "." }, { "7", "." },
                                                                                             { "8", "*" }, { "11", "Winner" }, { "12", "" }, {"1477", "" }, { "3503", "Winner" }, { "4339", "." }, 
                                                                                             { "6422", "Winner" }, { "6423", "." }, { "7511", "Match Odds (Listed)" }, { "7522", "." },
                                                                                             { "7523", "Regular Time Match Odds" }, { "7524", "." },  { "61420", "" }, {"468328", "." }, { "998917", "" },
                                                                                             { "2152880", "." } };
        /// <summary>
        /// Only ACTIVE matters to the callers: CreateNodes builds nodes only for ACTIVE markets,
        /// and the load path selects only ACTIVE ones, so INACTIVE and HIDDEN are handled the same.
        /// </summary>
        public enum Appearance { INACTIVE, ACTIVE, HIDDEN };
        /// <summary>
        /// Counts expansion fetches still running; Load stays disabled until it drops back to zero.
        /// </summary>
        private int pendingExpansions = 0;

        public FormMarkets()
        {
            InitializeComponent();
            // Stays Cancel unless the load path completes and sets OK.
            DialogResult = DialogResult.Cancel;
            
            // Event types are fetched synchronously on the UI thread, and only if none are loaded
            // yet.
            if (Form1.EventTypes.Count == 0)
            {
                var gettask = new GetEventTypesTask(GetEventTypesTask.eventTypesEnum.ACTIVE, true);
                gettask.PerformTask();
            }
            treeView1.CheckBoxes = true;
            foreach (var item in Form1.EventTypes)
            {
                // Every event type gets an empty cache list. GetAllMarketsBothExchanges indexes
                // AllMarkets by a market's EventType without checking the key, so it relies on
                // these entries.
                if (!Form1.AllMarkets.ContainsKey(item.Key.ToString()))
                    Form1.AllMarkets.Add(item.Key.ToString(), new List<BFMarket>());
                if (AllowedMarkets.ContainsKey(item.Key.ToString()))
                {
                    if (AllowedMarkets[item.Key.ToString()] != "-1")
                    {
                        treeView1.Nodes.Add(item.Key.ToString(), item.Value);
                        // The placeholder makes the node expandable and marks it as not yet
                        // loaded; GetChildrenMarkets and Loadbutton_Click both test for key "-1".
                        treeView1.Nodes[treeView1.Nodes.Count - 1].Nodes.Add("-1", "loading...");
                    }
                }
            }
            // Sets the placeholder's state image to none, so it shows no checkbox.
            foreach (TreeNode node in treeView1.Nodes)
            {
                if (node.Nodes.Count == 1 && node.Nodes.ContainsKey("-1"))
                    HideCheckBox(treeView1, node.Nodes["-1"]);
            }
        }

        private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            GetChildrenMarkets(e.Node);
        }

        /// <summary>
        /// Walks down to leaves only; checked inner nodes add nothing themselves. A leaf matches
        /// when its key, the last EventsHier entry written by CreateNodes, equals a cached market's
        /// MarketBFHandle text, and a market already selected is not added again.
        /// </summary>
        private void LookupForCheckedMarkets(TreeNode tn, string eventtype)
        {
            if (tn.Nodes == null || tn.Nodes.Count == 0)
            {
                if (tn.Checked && Form1.AllMarkets.ContainsKey(eventtype) && Form1.AllMarkets[eventtype].Find(p => p.MarketBFHandle.ToString() == tn.Name) != null &&
                    Form1.SelectedDetailedMarkets.Find(p => p.MarketBFHandle.ToString() == tn.Name) == null)
                    Form1.SelectedDetailedMarkets.Add(Form1.AllMarkets[eventtype].Find(p => p.MarketBFHandle.ToString() == tn.Name));
                return;
            }
            foreach (TreeNode subnode in tn.Nodes)
            {
                LookupForCheckedMarkets(subnode, eventtype);
            }
        }

        private void Loadbutton_Click(object sender, EventArgs e)
        {
            /* steps
             * collect all checked markets
             * markets for all checked event types which are menu notes in the tree, if no markets are there yet request the markets
             * look up and collect the markets which are checked
             */
            Form1.SelectedDetailedMarkets = new List<BFMarket>();
            // Event type ids whose node still holds only the placeholder, or has no children at
            // all, are queued here.
            var tofetch = new List<string>();
            foreach (TreeNode etnode in treeView1.Nodes)
            {
                if (etnode.Checked)
                {
                    // Checking any node by mouse or keyboard also checks its ancestors, so a
                    // checked leaf brings its top node into this loop.
                    if (etnode.Nodes != null && etnode.Nodes.Count != 0 && etnode.Nodes[0].Name != "-1")
                    {
                        LookupForCheckedMarkets(etnode, etnode.Name);
                    }
                    else
                    {
                        tofetch.Add(etnode.Name);
                    }
                }
            }
            // Called even when the list is empty, because its completion step is what sets OK and
            // closes the form.
            FetchMissingMarkets(tofetch);
        }

        /// <summary>
        /// Both buttons are disabled while this runs. GetChildrenMarkets treats a disabled Cancel
        /// button as a sign that this load is in progress and leaves Load disabled.
        /// </summary>
        private void FetchMissingMarkets(List<string> etypes)
        {
            Loadbutton.Enabled = false; Cancelbutton.Enabled = false;
            var tofetch = new List<int>();
            foreach (var ettypeentry in etypes)
            {
                // Only sports with nothing cached are requested. The completion step adds markets
                // from every sport in etypes, cached or fetched.
                if (Form1.AllMarkets.ContainsKey(ettypeentry) && Form1.AllMarkets[ettypeentry].Count == 0)
                    tofetch.Add(int.Parse(ettypeentry));
            }
            // Example: etypes ["7", "1"] where only "1" has cached markets gives tofetch [7] and
            // eventtypes {7}, so only type 7 is requested.
            Nullable<int>[] eventtypes = new Nullable<int>[tofetch.Count];
            for (int i = 0; i < tofetch.Count; i++)
                eventtypes[i] = tofetch[i];
            // Runs through WinformsAsyncHelper. When every requested type is already cached, no
            // request is made, but the completion step still runs.
            Action tempdel = delegate ()
            {
                if (eventtypes.Length != 0)
                    GetAllMarketsBothExchanges(eventtypes);
            };
            WinformsAsyncHelper.ExecuteAsync(this, tempdel, delegate ()
            {
                foreach (var eventtype in etypes)
                {
                    if (Form1.AllMarkets.ContainsKey(eventtype.ToString()))
                    {
                        foreach (var market in Form1.AllMarkets[eventtype.ToString()])
                        {
                            // Selects every ACTIVE market of the type, whatever its tree nodes'
                            // check state. DecideAboutMarket reads the first and last entries of
                            // the hierarchies.
                            if (DecideAboutMarket(new List<string>(market.EventsHier), new List<string>(market.NamesHier)) == Appearance.ACTIVE)
                                Form1.SelectedDetailedMarkets.Add(market); // add to the list of selected markets
                        }
                    }
                }
                Loadbutton.Enabled = true; Cancelbutton.Enabled = true;
                DialogResult = DialogResult.OK;
                Close();
            });
        }

        /// <summary>
        /// Queries the UK exchange, then AUS, one after the other. Each parsed market is appended
        /// to the cache list for its EventType, and a missing or null response just adds nothing
        /// for that exchange.
        /// </summary>
        private void GetAllMarketsBothExchanges(Nullable<int>[] eventtypes)
        {
            var taskUK = new GetAllMarketsTask(eventtypes, BettingExchangeType.UK);
            taskUK.PerformTask();
            if (taskUK.respUK != null && taskUK.respUK.marketData != null)
            {
                foreach (var market in Utilities.ParseGetAllMarketsResp(taskUK.respUK.marketData))
                    Form1.AllMarkets[market.Value.EventType.ToString()].Add(market.Value);
            }
            var taskAUS = new GetAllMarketsTask(eventtypes, BettingExchangeType.AUS);
            taskAUS.PerformTask();

            if (taskAUS.respAU != null && taskAUS.respAU.marketData != null)
            {
                foreach (var market in Utilities.ParseGetAllMarketsResp(taskAUS.respAU.marketData))
                    Form1.AllMarkets[market.Value.EventType.ToString()].Add(market.Value);
            }
        }

        /// <summary>
        /// Does work only while the placeholder is present, so a node's markets are fetched on its
        /// first expansion and ignored on later ones. The placeholder is removed only in the
        /// completion step.
        /// </summary>
        private void GetChildrenMarkets(TreeNode pnode)
        {
            if (!pnode.Nodes.ContainsKey("-1"))
                return;
            Action<TreeNode> tempdel = delegate (TreeNode tn)
            {
                GetAllMarketsBothExchanges(new int?[] { int.Parse(tn.Name) });
            };
            // Each call disables Load and counts itself in pendingExpansions.
            pendingExpansions++;
            Loadbutton.Enabled = false;
            WinformsAsyncHelper.ExecuteAsync(treeView1, tempdel, pnode, delegate (TreeNode node)
            {
                pendingExpansions--;
                // Load comes back only after the last pending expansion finishes, and not while
                // FetchMissingMarkets has Cancel disabled.
                if (pendingExpansions == 0 && Cancelbutton.Enabled)
                    Loadbutton.Enabled = true;
                if (node.Nodes.ContainsKey("-1"))
                {
                    node.Nodes.RemoveByKey("-1");
                }
                foreach (var market in Form1.AllMarkets[node.Name])
                {
                    // Takes markets with at least two hierarchy levels whose top event is this
                    // node's own id. Markets with a single level, or filed under another top id,
                    // get no nodes here.
                    if (market.NamesHier.Length >= 2 && market.EventsHier.Length >= 2 && market.EventsHier[0] == node.Name)
                    {
                        var tempeventhier = new List<string>(market.EventsHier);
                        var tempnamehier = new List<string>(market.NamesHier);
                        Appearance appear = DecideAboutMarket(tempeventhier, tempnamehier);
                        // DecideAboutMarket needs the full hierarchy including the event type, but
                        // CreateNodes starts below this node, so the first level is dropped
                        // afterwards. Example: events ["1","A","B"] with names ["x","y","Match
                        // Odds"] gives ACTIVE, then builds A "y" → B "Match Odds" under this node.
                        tempeventhier.RemoveAt(0); tempnamehier.RemoveAt(0);

                        CreateNodes(node, tempeventhier, tempnamehier, appear);
                        // Gives the new subnodes this node's check state. It runs again for every
                        // matching market, re-applying the state to all children.
                        TreeViewCheck(node, node.Checked, true, true);
                    }
                }
            });
        }

        /// <summary>
		/// Checks or unchecks the treenodes in a recursive call
		/// </summary>
		private void TreeViewCheck(TreeNode node, bool check, bool downwards, bool recursive)
        {
            // Programmatic Checked changes raise AfterCheck with TreeViewAction.Unknown, which
            // treeView1_AfterCheck ignores, so this recursion does not start itself again.
            if (downwards) // loop through children
            {
                foreach (TreeNode child in node.Nodes)
                {
                    // The placeholder is never checked.
                    if (child.Name != "-1")
                        child.Checked = check;
                    if (child.Nodes.Count > 0 & recursive)
                    { TreeViewCheck(child, check, downwards, recursive); }
                }
            }
            else
            {
                // Upward mode sets each ancestor up to the root to the same state.
                if (node.Parent != null)
                {
                    node.Parent.Checked = check;
                    if (recursive)
                        TreeViewCheck(node.Parent, check, downwards, recursive);
                }
            }
        }

        /// <summary>
        /// Consumes the lists it is given, so callers pass copies. Nodes are keyed by event id, so
        /// markets sharing a path prefix reuse the existing nodes. Non-ACTIVE markets add nothing.
        /// The parent it returns is not used by GetChildrenMarkets.
        /// </summary>
        private TreeNode CreateNodes(TreeNode parent, List<string> events, List<string> names, Appearance appear)
        {
            if (events.Count == 0 || names.Count == 0)
                return parent;
            if (appear == Appearance.ACTIVE)
            {
                if (!parent.Nodes.ContainsKey(events[0]))
                    parent.Nodes.Add(events[0], names[0]);
                string event0 = events[0];
                events.RemoveAt(0);
                names.RemoveAt(0);
                CreateNodes(parent.Nodes[event0], events, names, appear);
            }
            return parent;
        }

        /// <summary>
        /// Example: events[0] "3" with last name "Winner" gives ACTIVE, and with last name "Top
        /// Scorer" gives INACTIVE. An id not in AllowedMarkets gives ACTIVE. An empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Appearance DecideAboutMarket(List<string> events, List<string> names)
        {
            if (AllowedMarkets.ContainsKey(events[0])) //allowed top categories
            {
                if (events[0] == "4339")
                {
                    return CheckGreyhounds(events, names); //greyound
                }
                else if (events[0] == "7")
                {
                    return CheckHorseRacing(events, names); //horseracing
                }
                else if (AllowedMarkets[events[0]] == "-1")
                    return Appearance.HIDDEN;
                else if (names[names.Count - 1] == AllowedMarkets["-1"] || AllowedMarkets[events[0]] == "*" || (AllowedMarkets[events[0]] != "" && names[names.Count - 1] == AllowedMarkets[events[0]]))
                    return Appearance.ACTIVE; // the last hier is the Match Odds or this is an allowed sport and the last hier label is "Winner" or "" for the custom names
                else
                    return Appearance.INACTIVE;
            }
            else
                return Appearance.ACTIVE; //non-sports, service message

        }

        /// <summary>
        /// ACTIVE if any hierarchy level is named exactly "BAGS Cards", otherwise HIDDEN.
        /// </summary>
        private Appearance CheckGreyhounds(List<string> events, List<string> names)
        {
            foreach (var name in names)
            {
                if (name == "BAGS Cards")
                    return Appearance.ACTIVE;
            }
            return Appearance.HIDDEN;
        }

        /// <summary>
        /// The first matching level decides. Names ["x","GB","ANTEPOST"] give ACTIVE because "GB"
        /// comes before "ANTEPOST". A hierarchy with neither gives HIDDEN.
        /// </summary>
        private Appearance CheckHorseRacing(List<string> events, List<string> names)
        {
            foreach (var name in names)
            {
                if (name == "ANTEPOST") // do not show antepost
                    return Appearance.HIDDEN;
                if (name == "FRA" || name == "GB" || name == "GER" || name == "IRE" || name == "NZL" || name == "AUS" || name == "USA")
                    return Appearance.ACTIVE;
            }
            return Appearance.HIDDEN;
        }

        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only user changes cascade. Unchecking clears the descendants but leaves the
            // ancestors checked.
            if (e.Action == TreeViewAction.ByKeyboard || e.Action == TreeViewAction.ByMouse)
            {
                TreeViewCheck(e.Node, e.Node.Checked, true, true);
                if (e.Node.Checked)
                    TreeViewCheck(e.Node, e.Node.Checked, false, true);
            }
        }
        
        /// <summary>
        /// The TVITEM is passed by reference so the tree control reads the struct in place.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref TVITEM lParam);

        // for hiding the checkbox
        private const int TVIF_STATE = 0x8;
        /// <summary>
        /// State image bits 12–15 of the item state. With stateMask set to this and state 0, the
        /// item's state image index becomes 0, which shows no checkbox.
        /// </summary>
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        /// <summary>
        /// TV_FIRST + 63 is the wide-character TVM_SETITEMW, matching the Unicode marshalling
        /// CharSet.Auto gives.
        /// </summary>
        private const int TVM_SETITEM = TV_FIRST + 63;

        /// <summary>
        /// Sequential layout that mirrors the native TVITEM field for field. Reordering or retyping
        /// fields would break the message.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
            public string lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        /// <summary>
        /// Only the state fields are applied (TVIF_STATE), so the node's text and images are
        /// unchanged.
        /// </summary>
        private void HideCheckBox(TreeView tvw, TreeNode node)
        {
            TVITEM tvi = new TVITEM();
            tvi.hItem = node.Handle;
            tvi.mask = TVIF_STATE;
            tvi.stateMask = TVIS_STATEIMAGEMASK;
            tvi.state = 0;
            SendMessage(tvw.Handle, TVM_SETITEM, IntPtr.Zero, ref tvi);
        }

        /// <summary>
        /// Nothing happens on closing; the result stays Cancel unless the load path set OK.
        /// </summary>
        private void FormMarkets_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }
    }
}
