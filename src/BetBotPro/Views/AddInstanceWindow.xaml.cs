using BetBotPro.ViewModels;
using System.Windows;
using Telerik.Windows.Controls;

namespace BetBotPro.Views
{
    /// <summary>
    /// Asks for an instance name, written into the login view model's NewInstanceTextBoxText; OK
    /// sets DialogResult to true, Cancel to false.
    /// </summary>
    public partial class AddInstanceWindow : RadWindow
    {
        public AddInstanceWindow(LoginViewModel loginViewModel)
        {
            DataContext = loginViewModel;
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
