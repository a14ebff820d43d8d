/*
 * Code-behind for the Betdaq login panel, pushing each password change into the authentication
 * view model reached through the data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace BetBotPro.Views.Betdaq
{
    public partial class LoginControl_Betdaq : UserControl
    {
        public LoginControl_Betdaq()
        {
            InitializeComponent();
        }

        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The chain is resolved dynamically, so a context without LoginViewModel.AuthVM throws
            // at run time, and a null context skips the update.
            if (this.DataContext is object obj)
            {
                ((dynamic)obj).LoginViewModel.AuthVM.SecurePassword = ((PasswordBox)sender).SecurePassword;
            }
        }
    }
}
