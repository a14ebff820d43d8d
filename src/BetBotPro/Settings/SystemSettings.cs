/*
 * Keeps the settings of one bet system chosen from several: a collection of per-system
 * ControlSettings, the selected system's name and the ControlSettings loaded for it. Setting
 * SelectedSystem calls LoadCurrentControlSettingsBySystemName. SelectedSQLIndex turns a name such
 * as "System3" into the number 3.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using GBE_Data;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BetBotPro.Settings
{
    public partial class SystemSettings : NotifyPropertyBase
    {       
        private ControlSettings currentControlSettings;
              
        private ObservableCollection<ControlSettings> systemControlSettings;
        private string selectedSystem;
        private Exchange exchange;
        
        public Action ResetStartingBankAction { get; set; }
        public Action<string> ResetStopConditionAlertsAction { get; set; }
               
        public ControlSettings CurrentControlSettings
        {
            get 
            { 
                return currentControlSettings; 
            }
            set
            {
                // Assigning the same reference again is skipped, and no change notification is
                // raised here.
                if (currentControlSettings != value)
                {
                    currentControlSettings = value;
                }
            }
        }
                
        public ObservableCollection<ControlSettings> SystemControlSettings
        {
            get { return systemControlSettings; }
            set { systemControlSettings = value; }
        }
        
        public string SelectedSystem
        {
            get { return selectedSystem; }
            set 
            {

                // A null name or the current name is ignored, so settings reload only when the
                // selection really changes.
                if (value != null && selectedSystem != value)
                {
                    selectedSystem = value;
                    LoadCurrentControlSettingsBySystemName(selectedSystem);
                }
            }
        }

        private int SelectedSQLIndex
        {
            // A name that is not a number once "System" is removed, such as "Main", makes
            // Convert.ToInt32 throw FormatException.
            get { return Convert.ToInt32(SelectedSystem.Replace("System", "")); }
        }        

        private bool preventSaveRentry;       
        private double totalBalance;
                
        private string instanceName { get; set; }       

        /// <summary>
        /// Returns one more than the highest SystemIndex, so indexes 1, 2 and 5 give 6, while a
        /// null or empty collection gives 1.
        /// </summary>
        private int GetNextSystemIndex()
        {
            int output = 1;
            if (SystemControlSettings != null && SystemControlSettings.Count > 0)
            {
                output = SystemControlSettings.Select(x => x.SystemIndex).Max() + 1;
            }
            return output;
        }
    }
}
