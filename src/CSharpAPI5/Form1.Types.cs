/*
 * Declares types used by the form: numbered strategy codes, two private delegate signatures and a
 * cell record of text, image and tooltip.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Management;
using System.Net.NetworkInformation;


namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Explicit values keep int casts stable; an unset field of this type defaults to
        /// NO_STRATEGY.
        /// </summary>
        public enum Strategies
        {
            NO_STRATEGY = 0,
            TRAP_SEQUENCE_SELECTION = 1,
            LAST_TRAP_SELECTION = 2,
            MULTIPLE_TRAP_SELECTION = 3,
            ALL_TRAP_STRATEGY = 4,
            FIRST_SELECTION_STRATEGY = 5
        }

        private delegate void TAIsActivatedDelegate();
        private delegate void datechooser_SelectedIndexChangedDelegate(System.Object source, EventArgs e);

        /// <summary>
        /// Each field starts null until assigned.
        /// </summary>
        public struct plcell
        {
            public String value;
            public System.Drawing.Image image;
            public String tooltip;
        }
    }
}
