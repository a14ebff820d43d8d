/*
 * Telerik RadWindow dialogs for the WPF app. MsgBoxService shows alerts and confirmation prompts,
 * both owned by the main window. SettingsWindow binds to itself, passes the main view model and a
 * close command through a SettingDataContext, and lets the user pick the CSV file used for
 * auto-import.
 */
using BetBotPro.ViewModels;
using NLog;
using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace BetBotPro.Views
{
    /// <summary>
    /// Alerts are owned by Application.Current.MainWindow, so they appear over the main window.
    /// </summary>
    public class MsgBoxService : IMsgBoxService
    {
        public void ShowNotification(string message, string title)
        {
            RadWindow.Alert(new DialogParameters
            {
                Header = title,
                Content = message,
                Owner = Application.Current.MainWindow
            });
        }

        public bool AskForConfirmation(string message, string title)
        {
            bool confirmed = false;
            // The answer is set inside the callback; the method returns whatever confirmed holds
            // once RadWindow.Confirm returns, and false if the callback has not run by then.
            RadWindow.Confirm(message,
                              (s, args) =>
                              {
                                  confirmed = args.DialogResult == true;
                              }
                             );
            return confirmed;
        }

        private void OnClosed(object sender, WindowClosedEventArgs e)
        {

        }
    }

    public partial class SettingsWindow : RadWindow 
    {
        public SettingDataContext settingDataContext;
        public SettingDataContext SettingDataContext
        {
            get { return settingDataContext; }
        }

        public SettingsWindow(MainViewModel viewModel)
        {
            settingDataContext = new SettingDataContext();
            settingDataContext.MainViewModel = viewModel;
            settingDataContext.CloseWindowCommand = new DelegateCommand(DoCloseWindow);
            // The window is its own DataContext, so XAML bindings reach the view model and close
            // command through the SettingDataContext property; it is set before
            // InitializeComponent.
            this.DataContext = this;
            InitializeComponent();
        }

        private void DoCloseWindow(object obj)
        {
            // Any command parameter other than "Save" closes without setting DialogResult; a null
            // parameter throws when ToString is called.
            if (obj.ToString() == "Save")
            {
                DialogResult = true;
            }
            this.Close();
        }

        private void SelectAutoImportCSVFileName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Title = "Select Csv file containing selections to import";
                openFileDialog.Filter = "Text files (*.csv)|*.csv|(*.txt)|*.txt|All files (*.*)|*.*";

                // ShowDialog returns a nullable bool, and only an explicit true, meaning a file
                // was chosen, updates the setting.
                if (openFileDialog.ShowDialog() == true)
                {
                    this.settingDataContext.MainViewModel.ApplicationSettings.AutoImportCSVFileName = openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog are logged and swallowed, so the setting stays unchanged.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

    }

    public class SettingDataContext
    {
        public MainViewModel MainViewModel { get; set; }
        public DelegateCommand CloseWindowCommand { get; set; }
    }

    public partial class GettingStartedWindow : RadWindow
    {
        public GettingStartedWindow()
        {
            InitializeComponent();
        }
    }
    }
