using BetBotPro.Models;
using BetBotPro.Views;
using BetBotPro.Views.Betdaq;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BetBotPro
{
    /// <summary>
    /// The program's start: "BetBotPro.exe" signs in to Betfair (streaming), "BetBotPro.exe
    /// Betdaq" to Betdaq. The login window closes before the main window opens, so the program
    /// runs until no window is left, not until its first window closes.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            bool betdaq = args.Contains("Betdaq");
            BetBotProVersion.AppName = "BetBotPro";
            BetBotProVersion.ProductSku = "BBP1BQP";
            BetBotProVersion.AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), betdaq ? "BetBotPro_BQ" : "BetBotPro", "Common") + Path.DirectorySeparatorChar;
            // The debug package's data folder: the same folder, without the closing separator its
            // path swap needs. NLog.config writes the logs to its Logs folder.
            BetBotProVersion.BetBotProPath = Path.GetDirectoryName(BetBotProVersion.AppDataPath);
            global::NLog.GlobalDiagnosticsContext.Set("BetBotProPath", BetBotProVersion.BetBotProPath);

            var app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            Window login = betdaq ? new LoginWindow_Betdaq() : new LoginWindow(Exchange.BetfairStreaming);
            login.Closed += ShutdownWhenNoWindowIsLeft;
            app.Run(login);
        }

        /// <summary>
        /// Ends the program when, once the work already queued (such as opening the next window)
        /// has run, no window is open.
        /// </summary>
        internal static void ShutdownWhenNoWindowIsLeft(object sender, EventArgs e)
        {
            Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Current.Windows.Count == 0)
                    Current.Shutdown();
            }));
        }
    }

    /// <summary>
    /// What Costura's weaver puts in the module initializer: assemblies embedded as resources
    /// resolve before any other code of this assembly runs. Kept apart from App, so that loading
    /// the assembly needs no WPF.
    /// </summary>
    internal static class CosturaModuleInitializer
    {
        [ModuleInitializer]
        internal static void AttachAssemblyLoader()
        {
            Costura.AssemblyLoader.Attach();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler's module-initializer marker, which .NET Framework 4.8 does not define.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
