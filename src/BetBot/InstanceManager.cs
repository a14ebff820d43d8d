/*
 * Manages named workspaces, each a folder beside a shared Common folder plus a properties file in
 * Common that records its name, last use, account and folder. LoadAllInstances rebuilds the static
 * list from the *.instance files and marks each entry available unless its folder is missing or
 * holds a lock file. CreateInstance picks a unique name, makes the folder and file, then reloads
 * the list. LoadInstance switches the process working directory into the folder and creates the
 * lock, which Unlock removes. DeleteInstance refuses locked instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using CSharpAPI5;
using CSharpAPI5.Utils;

namespace BetBot
{
    public class InstanceInfo
    {
        public string Name { get; set; }
        public DateTime LastUse { get; set; }
        public string Account { get; set; }
        public string Directory { get; set; }
        public bool IsAvailable { get; set; }
        public string InstanceCommonName { get; set; }
        public DateTime FileLastAccessed { get; set; }

        /// <summary>
        /// Resolves a folder name relative to the parent of Common, e.g. common_directory
        /// ".../BetBotPro/Common/" and "Foo" give ".../BetBotPro/Common/../Foo", which is
        /// ".../BetBotPro/Foo".
        /// </summary>
        public static string GetAbsolutePath(string relative)
        {
            return InstanceManager.common_directory + ".." + Path.DirectorySeparatorChar + relative;
        }
        /// <summary>
        /// Applies only the keys present in dict, so missing keys leave their properties unchanged.
        /// A LASTUSE value that is not a tick count makes long.Parse throw.
        /// </summary>
        public bool UpdateInfo(Dictionary<string, string> dict, bool savetofile)
        {
            if (dict.ContainsKey("NAME")) Name = ToSettingsValue(dict["NAME"]);
            if (dict.ContainsKey("LASTUSE")) LastUse = new DateTime(long.Parse(ToSettingsValue(dict["LASTUSE"])));
            if (dict.ContainsKey("ACCOUNT")) Account = ToSettingsValue(dict["ACCOUNT"]);
            if (dict.ContainsKey("DIRECTORY"))
            {
                Directory = ToSettingsValue(dict["DIRECTORY"]);
                // Returns false when the folder is missing, before anything is saved; fields set
                // above stay changed.
                if (!System.IO.Directory.Exists(GetAbsolutePath(Directory)))
                {
                    return false; // problem
                }
            }
            if(savetofile)
                Utilities.writeProperties(dict, false, InstanceManager.common_directory + InstanceCommonName);
            return true; // OK
        }

        /// <summary>
        /// Null or empty gives "", and each tab or newline becomes a space, so a stored value never
        /// contains those characters.
        /// </summary>
        public static string ToSettingsValue(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            return s.Replace("\t", " ").Replace("\n"," ");
        }

        /// <summary>
        /// InstanceCommonName is not written; ReadFile takes it from the file name instead.
        /// </summary>
        public void SaveInstance()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>()
            {
                { "NAME", ToSettingsValue(Name) },
                { "LASTUSE", LastUse.Ticks.ToString() },
                { "ACCOUNT", ToSettingsValue(Account) },
                { "DIRECTORY", ToSettingsValue(Directory) }
            };
            Utilities.writeProperties(dict, false, InstanceManager.common_directory + InstanceCommonName);
        }

        /// <summary>
        /// Returns null when the folder named in the file is missing, but a blank InstanceInfo when
        /// reading or parsing throws.
        /// </summary>
        public static InstanceInfo ReadFile(string file)
        {
            try
            {
                InstanceInfo ret = new InstanceInfo();
                ret.InstanceCommonName = Path.GetFileName(file);
                Dictionary<string, string> dict = Utilities.readAllProperties(file, false);
                if (!ret.UpdateInfo(dict, false)) return null; // problem
                // FileLastAccessed holds the file's creation time in UTC, not its last access
                // time.
                ret.FileLastAccessed = File.GetCreationTimeUtc(file);
                return ret;
            }
            catch (Exception e)
            {
                Utilities.Exc(e);
            }
            return new InstanceInfo();
        }
    }

    /// <summary>
    /// common_directory ends with a separator, so file names are appended to it directly; the
    /// product folder depends on the EXCHANGE setting.
    /// </summary>
    class InstanceManager
    {
        // hardcode the correct portion of the path... this is required so the app can find its global settings
        // even while another instance is loaded
        public static string common_directory =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar +
            (Settings1.Default.EXCHANGE=="BETFAIR"?"BetBotPro":"BetBotPro_BQ") + Path.DirectorySeparatorChar +
            "Common" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Replaced rather than cleared on each reload, so a list reference held from before a
        /// reload goes stale.
        /// </summary>
        private static List<InstanceInfo> instances = new List<InstanceInfo>();
        public static List<InstanceInfo> Instances => instances;
        private const string DEFAULT_NAME = "Untitled";
        public const string LOCK_FILENAME = "lock";

        public InstanceManager()
        {
            LoadAllInstances();
        }

        public static void LoadAllInstances()
        {
            try
            {
                string[] instancefiles = Directory.GetFiles(common_directory, "*.instance", SearchOption.TopDirectoryOnly);
                // Instances reads this field, so the Adds below go into the new list; an exception
                // partway through leaves a partial list.
                instances = new List<InstanceInfo>();
                foreach (string file in instancefiles)
                {
                    InstanceInfo info = InstanceInfo.ReadFile(file);
                    if (info != null)
                    {
                        info.IsAvailable = IsAvailable(info);
                        Instances.Add(info);
                    }
                }
            }
            catch(Exception e)
            {
                Utilities.Exc(e);
            }
        }

        /// <summary>
        /// Replaces each run of the given characters with a single underscore, e.g. "a&lt;&gt;b"
        /// becomes "a_b" when both brackets are listed.
        /// </summary>
        private string Sanitize(char[] chars, string s)
        {
            var sanitize = System.Text.RegularExpressions.Regex.Escape(new string(chars));
            var pattern = String.Format("[{0}]+", sanitize);
            var reg = new System.Text.RegularExpressions.Regex(pattern);
            return reg.Replace(s, "_");
        }

        public InstanceInfo CreateInstance(string name)
        {
            if (string.IsNullOrEmpty(name)) name = DEFAULT_NAME;
            name = InstanceInfo.ToSettingsValue(name);
            InstanceInfo info = Instances.Find(i => i.Name == name);
            if (info != null)
            {
                // For the default name, tries "Untitled", then "Untitled#001", "Untitled#002" and
                // so on until a free one is found. Any other taken name returns null.
                if (name == DEFAULT_NAME)
                {
                    // automatically name it Untitled#001, Untitled#002 if that one exists
                    int i = 1;
                    string withpostnumber = name;
                    while (Instances.Find(x => x.Name == withpostnumber) != null)
                    {
                        withpostnumber = name + "#" + (i++).ToString("000");
                    }
                    name = withpostnumber;
                }
                else
                    return null; // name taken
            }
            // The folder uses the path-invalid set and the file uses the file-name-invalid set, so
            // the two names can differ.
            string directory = Sanitize(Path.GetInvalidPathChars(), name);
            string instancename = Sanitize(Path.GetInvalidFileNameChars(), name);
            // A clash adds "#" and a random number from 0 to 999; the new name is not checked
            // again.
            if (Directory.Exists(InstanceInfo.GetAbsolutePath(directory))) directory += "#" + new Random().Next(1000).ToString();
            if (File.Exists(common_directory + instancename + ".instance")) instancename += "#" + new Random().Next(1000).ToString();
            info = new InstanceInfo()
            {
                Directory = directory,
                Name = name,
                InstanceCommonName = instancename + ".instance",
                IsAvailable = true
            };
            System.IO.Directory.CreateDirectory(InstanceInfo.GetAbsolutePath(info.Directory));
            // On the first run nothing has made the Common folder that holds the .instance files.
            System.IO.Directory.CreateDirectory(common_directory);
            // Common must exist before this write, hence the CreateDirectory just above.
            info.SaveInstance();
            // After the reload the list holds a fresh object read from disk, not the info returned
            // here.
            LoadAllInstances();
            return info;
        }

        /// <summary>
        /// Deleting a lock file that does not exist does nothing; a null info or missing folder is
        /// ignored.
        /// </summary>
        public static void Unlock(InstanceInfo info)
        {
            string path = info != null ? InstanceInfo.GetAbsolutePath(info.Directory) : null;
            if (info != null && Directory.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path + Path.DirectorySeparatorChar + LOCK_FILENAME);
                fileInfo.Delete();
            }
        }

        /// <summary>
        /// False for null, an empty Directory, a missing folder or a present lock file.
        /// </summary>
        public static bool IsAvailable(InstanceInfo info) // can be loaded
        {
            if (info != null && !string.IsNullOrEmpty(info.Directory))
            {
                string path = InstanceInfo.GetAbsolutePath(info.Directory);
                if (info != null && Directory.Exists(path))
                {
                    return !File.Exists(path + Path.DirectorySeparatorChar + LOCK_FILENAME);
                }
                else return false;
            }
            else return false;
        }

        public InstanceInfo LoadInstance(string name)
        {
            name = InstanceInfo.ToSettingsValue(name);
            InstanceInfo info = Instances.Find(i => i.Name == name);
            return LoadInstance(info);
        }

        public InstanceInfo LoadInstance(InstanceInfo info)
        {
            // The info must match a listed instance by Name. SetCurrentDirectory must run before
            // File.Create, because the lock is created relative to the new working directory. The
            // lock marks the instance unavailable until Unlock.
            if (info != null && Instances.Find(i => i.Name == info.Name) != null && IsAvailable(info))
            {
                Form1.cur_directory = InstanceInfo.GetAbsolutePath(info.Directory);
                Directory.SetCurrentDirectory(Form1.cur_directory);
                File.Create(LOCK_FILENAME).Close();
                return info;
            }
            else return null;
        }

        public bool DeleteInstance(InstanceInfo info)
        {
            try
            {
                // A loaded instance holds its lock, so it cannot be deleted.
                if (!IsAvailable(info)) return false;
                Directory.Delete(InstanceInfo.GetAbsolutePath(info.Directory), true);
                // If the folder is deleted but this delete throws, the method returns false with
                // the folder already gone. Instances is not reloaded here.
                File.Delete(common_directory + info.InstanceCommonName);
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
