/*
 * Describes one menu entry as a tree node: header text, nested children, a command to run and
 * optional check state.
 */
using BetBotPro.Helpers;
using System.Collections.Generic;

namespace BetBotPro.Models
{
    public class MyMenuItem
    {
        public string Header { get; set; }

        public List<MyMenuItem> Children { get; set; }

        public DelegateCommand Command { get; set; }

        public bool IsCheckable { get; set; }

        public bool IsChecked { get; set; }
    }
}
