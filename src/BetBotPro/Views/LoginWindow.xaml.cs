/*
 * Builds the login window for a given exchange: it applies the saved colour theme, creates a
 * LoginViewModel with the saved Betfair endpoint, and hands the view model callbacks to close or
 * reset the window. It then sizes the window to 450 by 400 when the licence view is visible, or to
 * 705 by 830 otherwise.
 */
using System.Windows;
using Telerik.Windows.Controls;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using BetBotPro.Models;
using System.Windows.Media;

namespace BetBotPro.Views
{
    public partial class LoginWindow : RadWindow
    {
        private Exchange _exchange;
        private LoginViewModel loginViewModel;

        public LoginWindow(Exchange exchange)
        {
            _exchange = exchange;

            InitializeComponent();

            string endpoint;
            ThemeName selectedTheme = new ApplicationSettings("Main", Exchange.BetfairStreaming).GetTheme();

            // Only Light and Blue get their own presets; any other saved theme falls through to
            // Dark, which also paints the three panels with a fixed dark brush.
            switch (selectedTheme)
            {
                case ThemeName.Light:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Light);
                    break;
                case ThemeName.Blue:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Blue);
                    break;
                default:
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);
                    BrushConverter converter = new BrushConverter();
                    Brush brush = (Brush)converter.ConvertFromString("#FF1E1E1E");

                    StackPanel.Background = brush;
                    LoginLayer.Background = brush;
                    LicenceLayer.Background = brush;
                    break;
            }
           
            endpoint = new ApplicationSettings("Main", Exchange.BetfairStreaming).GetBetfairEndPointSetting();

            loginViewModel = new LoginViewModel(_exchange, endpoint);

            DataContext = null;
            // Bindings such as LoginViewModel.LicenceViewVisibility resolve against this window,
            // so it is set once the view model exists.
            DataContext = this;

            // Callbacks are assigned only when the view model has none, so one it already set is
            // kept.
            if (loginViewModel.CloseAction == null)
            {
                loginViewModel.CloseAction = () => { Close(); };
            }

            if (loginViewModel.ResetLoginAction == null)
            {
                // Lets the view model ask the window to reset its login state.
                loginViewModel.ResetLoginAction = () => { ResetLogin(); };
            }

            // The licence view is read once here, so a later change in visibility does not resize
            // the window.
            if (loginViewModel.LicenceViewVisibility == Visibility.Visible)
            {
                Height = 450;
                Width = 400;
            }
            else
            {
                Height = 705;
                Width = 830;
            }

        }

        private void ResetLogin()
        {

        }

        /// <summary>
        /// Exposes the view model to bindings, since the window itself is the DataContext.
        /// </summary>
        public LoginViewModel LoginViewModel { get { return loginViewModel; } }

        

        private void RadWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
           
        }



    }
}
