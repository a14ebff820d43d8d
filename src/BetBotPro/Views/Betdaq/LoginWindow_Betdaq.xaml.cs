using System.Windows.Controls;
using BetBotPro.Models;
using BetBotPro.ViewModels;
using Telerik.Windows.Controls;

namespace BetBotPro.Views.Betdaq
{
    public partial class LoginWindow_Betdaq : RadWindow
    {
        private LoginViewModel loginViewModel;

        /// <summary>
        /// Public because DataContext is this window, so bindings and the login control's dynamic
        /// lookup reach the view model through this property.
        /// </summary>
        public LoginViewModel LoginViewModel => loginViewModel;

        public LoginWindow_Betdaq()
        {
            InitializeComponent();

            // Apply theme
            ThemeName theme = new BetBotPro.Settings.ApplicationSettings("Main", Exchange.BetfairStreaming).GetTheme();

            // Any theme other than Light or Blue falls back to Dark, and only that branch also
            // repaints the layout panels.
            switch (theme)
            {
                case ThemeName.Light:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Light);
                    break;
                case ThemeName.Blue:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Blue);
                    break;
                default:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);
                    var convertFromString = new System.Windows.Media.BrushConverter { };
                    var converted =
                        (System.Windows.Media.Brush)(convertFromString.ConvertFromString("#FF1E1E1E"));
                    StackPanel.Background = converted;
                    LoginLayer.Background = converted;
                    LicenceLayer.Background = converted;
                    break;
            }

            // Load Betdaq-specific endpoint setting name
            var settings = new BetBotPro.Settings.ApplicationSettings("Main", Exchange.BetfairStreaming);
            string endpointName = settings.GetBetdaqEndPointSetting();

            // Initialize login view-model with proper exchange type and endpoint name.
            loginViewModel = new LoginViewModel(Exchange.Betdaq, endpointName);

            // Set data context so bindings work, once the view model they read exists
            this.DataContext = this;

            // Ensure close action
            if (loginViewModel.CloseAction == null)
            {
                // Set only when the view model has none, so it can close this window without
                // knowing the window type.
                loginViewModel.CloseAction = () => this.Close();
            }

            // The licence panel's Login button invokes it on its way to the login panel; this
            // form has nothing to reset.
            if (loginViewModel.ResetLoginAction == null)
            {
                loginViewModel.ResetLoginAction = () => { };
            }
        }
    }
}
