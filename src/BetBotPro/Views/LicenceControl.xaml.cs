using System.Windows.Controls;

namespace BetBotPro.Views
{
    /// <summary>
    /// The licence panel of both login windows: email and token boxes and the licence commands of
    /// the window's LoginViewModel.
    /// </summary>
    public partial class LicenceControl : UserControl
    {
        public LicenceControl()
        {
            InitializeComponent();
        }
    }
}
