/*
 * Resolves assemblies the runtime cannot find by loading copies embedded as manifest resources in
 * the executing assembly. Attach subscribes ResolveAssembly to the current AppDomain's
 * AssemblyResolve event once. Each request first reuses an already loaded assembly with the same
 * name and culture. Otherwise it builds a lowercase, culture-prefixed key and looks it up in the
 * assemblyNames and symbolNames tables filled by the static constructor, inflating resources whose
 * names end in ".compressed". Names that resolve to nothing are recorded in nullCache, guarded by
 * nullCacheLock, so repeat requests return null at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    /// <summary>
    /// Static, so its tables live for the whole process and are filled by the static constructor
    /// before Attach or ResolveAssembly first use them.
    /// </summary>
    static class AssemblyLoader
    {
        /// <summary>
        /// Guards nullCache because AssemblyResolve can be raised on several threads at once and
        /// Dictionary does not support concurrent writes.
        /// </summary>
        private static object nullCacheLock = new object();
        /// <summary>
        /// Keys are full display names from ResolveEventArgs.Name, so requests differing only in
        /// version are cached separately; the bool value is never read, only key presence.
        /// </summary>
        private static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Maps a lowercase simple name, prefixed with the culture name and a dot for satellite
        /// assemblies, to its manifest resource name.
        /// </summary>
        private static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Uses the same keys as assemblyNames but only for assemblies shipped with symbols; a
        /// missing entry just means loading without them.
        /// </summary>
        private static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        /// <summary>
        /// Null maps to "" and the invariant culture's Name is also "", so a neutral request
        /// matches a neutral loaded assembly either way.
        /// </summary>
        static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }

            return culture.Name;
        }

        /// <summary>
        /// Scans every assembly already in the domain, comparing simple name and culture
        /// case-insensitively. Version and public key are ignored, so the first loaded match of any
        /// version is returned. Returns null when nothing matches.
        /// </summary>
        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var loadedAssemblies = currentDomain.GetAssemblies();

            foreach (var assembly in loadedAssemblies)
            {
                var assemblyName = assembly.GetName();

                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies in 81920-byte chunks until Read returns 0, which marks the end of the source.
        /// </summary>
        static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Resources ending in ".compressed" hold raw deflate data and are inflated fully into
        /// memory, because ReadStream needs a seekable stream with a known Length. Other names
        /// return the resource stream directly, and the caller disposes what it gets.
        /// </summary>
        static Stream LoadStream(string fullName)
        {
            var currentAssembly = Assembly.GetExecutingAssembly();
            if (fullName.EndsWith(".compressed"))
            {
                // The resource and deflate streams are disposed on return; only the separate
                // MemoryStream copy leaves the method.
                using (var stream = currentAssembly.GetManifestResourceStream(fullName))
                using (var gz = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memoryStream = new MemoryStream();
                    CopyTo(gz, memoryStream);
                    // The copy leaves Position at the end; without rewinding, ReadStream would
                    // read no bytes and return a zero-filled buffer.
                    memoryStream.Position = 0;
                    return memoryStream;
                }
            }

            return currentAssembly.GetManifestResourceStream(fullName);
        }

        /// <summary>
        /// Returns null when the key is absent, which ReadFromEmbeddedResources treats as "not
        /// embedded" for assemblies and "no symbols" for pdbs.
        /// </summary>
        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;

            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }
            
            return null;
        }

        /// <summary>
        /// Sizes the buffer from stream.Length, so the stream must be seekable, as the MemoryStream
        /// and manifest resource streams from LoadStream are.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// Builds the lookup key from the lowercase invariant simple name, prefixing the culture
        /// name and a dot when the culture is non-empty. For example, name
        /// "AutoUpdater.NET.resources" with culture "de" becomes "de.autoupdater.net.resources",
        /// which maps to "costura.de.autoupdater.net.resources.dll.compressed". A neutral request
        /// for "Newtonsoft.Json" becomes "newtonsoft.json".
        /// </summary>
        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = requestedAssemblyName.CultureInfo.Name + "." + assemblyName;
            }

            byte[] assemblyBytes;

            // A null stream means no embedded copy exists; returning null lets ResolveAssembly
            // record the name in nullCache.
            using (var assemblyStream = LoadStream(assemblyNames, assemblyName))
            {
                if (assemblyStream == null)
                {
                    return null;
                }

                assemblyBytes = ReadStream(assemblyStream);
            }

            // Symbols are optional; when present, they are loaded along with the assembly bytes so
            // debugging information is available.
            using (var symbolsStream = LoadStream(symbolNames, assemblyName))
            {
                if (symbolsStream != null)
                {
                    var symbolBytes = ReadStream(symbolsStream);
                    return Assembly.Load(assemblyBytes, symbolBytes);
                }
            }

            return Assembly.Load(assemblyBytes);
        }

        /// <summary>
        /// Runs on each failed load in the domain and tries, in order, the failure cache, an
        /// already loaded assembly, then the embedded copy. Returning null leaves the runtime to
        /// report the load failure to the original caller.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            // The lock covers only the cache lookup and later insert; all loading happens outside
            // it.
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            // Parses the display name into parts, giving Name, CultureInfo and Flags to the steps
            // below.
            var requestedAssemblyName = new AssemblyName(e.Name);

            // Reusing a loaded assembly avoids loading a second copy from bytes, which would give
            // its types a separate identity.
            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);

            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    // Recorded before the retargetable fallback, so later requests for this exact
                    // name return null at once, whatever that fallback does.
                    nullCache[e.Name] = true;
                }

                // Assembly.Load goes back through normal binding and can raise AssemblyResolve
                // again for the same name; the nullCache entry written just above makes that
                // nested call return null instead of recursing.
                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    // This is needed to load retargetable assemblies
                    // See https://blogs.msdn.microsoft.com/dotnet/2017/04/02/multi-targeting-to-net-standard/
                    // In short: Retargetable flag causes the CLR to ignore processor architecture specified by the reference when
                    // matching assembly name with reference (conceptually it's faulty and is maintained for backward-compat only).
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        /// <summary>
        /// Keys must be lowercase invariant simple names with any culture prefix, matching what
        /// ReadFromEmbeddedResources builds, and values must equal the manifest resource names
        /// exactly. Dictionary.Add throws on a duplicate key, so each key appears once per table.
        /// Assemblies without a symbolNames entry load without symbols.
        /// </summary>
        static AssemblyLoader()
        {
            // Satellite resource assemblies are keyed with their culture name in front, here
            // "ar.", matching the prefix added for requests with a culture.
            assemblyNames.Add("ar.autoupdater.net.resources", "costura.ar.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("autoupdater.net", "costura.autoupdater.net.dll.compressed");
            symbolNames.Add("autoupdater.net", "costura.autoupdater.net.pdb.compressed");
            assemblyNames.Add("betfair.esaclient", "costura.betfair.esaclient.dll.compressed");
            symbolNames.Add("betfair.esaclient", "costura.betfair.esaclient.pdb.compressed");
            assemblyNames.Add("betfair.esaswagger", "costura.betfair.esaswagger.dll.compressed");
            symbolNames.Add("betfair.esaswagger", "costura.betfair.esaswagger.pdb.compressed");
            assemblyNames.Add("calcengine", "costura.calcengine.dll.compressed");
            symbolNames.Add("calcengine", "costura.calcengine.pdb.compressed");
            assemblyNames.Add("corecompat.portable.licensing", "costura.corecompat.portable.licensing.dll.compressed");
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            symbolNames.Add("costura", "costura.costura.pdb.compressed");
            assemblyNames.Add("crypto", "costura.crypto.dll.compressed");
            symbolNames.Add("crypto", "costura.crypto.pdb.compressed");
            assemblyNames.Add("da.autoupdater.net.resources", "costura.da.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("de.autoupdater.net.resources", "costura.de.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("de.telerik.windows.controls.resources", "costura.de.telerik.windows.controls.resources.dll.compressed");
            assemblyNames.Add("entityframework", "costura.entityframework.dll.compressed");
            assemblyNames.Add("entityframework.sqlserver", "costura.entityframework.sqlserver.dll.compressed");
            assemblyNames.Add("es.autoupdater.net.resources", "costura.es.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("es.telerik.windows.controls.resources", "costura.es.telerik.windows.controls.resources.dll.compressed");
            assemblyNames.Add("fr.autoupdater.net.resources", "costura.fr.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("fr.telerik.windows.controls.resources", "costura.fr.telerik.windows.controls.resources.dll.compressed");
            assemblyNames.Add("gbe_data", "costura.gbe_data.dll.compressed");
            assemblyNames.Add("gbe_data.xmlserializers", "costura.gbe_data.xmlserializers.dll.compressed");
            assemblyNames.Add("htmlagilitypack", "costura.htmlagilitypack.dll.compressed");
            symbolNames.Add("htmlagilitypack", "costura.htmlagilitypack.pdb.compressed");
            assemblyNames.Add("it.autoupdater.net.resources", "costura.it.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("it.telerik.windows.controls.resources", "costura.it.telerik.windows.controls.resources.dll.compressed");
            assemblyNames.Add("ja-jp.autoupdater.net.resources", "costura.ja-jp.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("ko.autoupdater.net.resources", "costura.ko.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("mathnet.numerics", "costura.mathnet.numerics.dll.compressed");
            assemblyNames.Add("microsoft.expression.interactions", "costura.microsoft.expression.interactions.dll.compressed");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
            assemblyNames.Add("nl.autoupdater.net.resources", "costura.nl.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("nl.telerik.windows.controls.resources", "costura.nl.telerik.windows.controls.resources.dll.compressed");
            assemblyNames.Add("nlog", "costura.nlog.dll.compressed");
            assemblyNames.Add("pl.autoupdater.net.resources", "costura.pl.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("pt.autoupdater.net.resources", "costura.pt.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("ru.autoupdater.net.resources", "costura.ru.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("sk.autoupdater.net.resources", "costura.sk.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("sv.autoupdater.net.resources", "costura.sv.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("system.data.sqlite", "costura.system.data.sqlite.dll.compressed");
            assemblyNames.Add("system.data.sqlite.ef6", "costura.system.data.sqlite.ef6.dll.compressed");
            assemblyNames.Add("system.data.sqlite.linq", "costura.system.data.sqlite.linq.dll.compressed");
            assemblyNames.Add("system.diagnostics.diagnosticsource", "costura.system.diagnostics.diagnosticsource.dll.compressed");
            assemblyNames.Add("system.linq.dynamic", "costura.system.linq.dynamic.dll.compressed");
            assemblyNames.Add("system.windows.interactivity", "costura.system.windows.interactivity.dll.compressed");
            assemblyNames.Add("telerik.windows.controls.data", "costura.telerik.windows.controls.data.dll.compressed");
            assemblyNames.Add("telerik.windows.controls", "costura.telerik.windows.controls.dll.compressed");
            assemblyNames.Add("telerik.windows.controls.docking", "costura.telerik.windows.controls.docking.dll.compressed");
            assemblyNames.Add("telerik.windows.controls.gridview", "costura.telerik.windows.controls.gridview.dll.compressed");
            assemblyNames.Add("telerik.windows.controls.gridview.export", "costura.telerik.windows.controls.gridview.export.dll.compressed");
            assemblyNames.Add("telerik.windows.controls.input", "costura.telerik.windows.controls.input.dll.compressed");
            assemblyNames.Add("telerik.windows.controls.navigation", "costura.telerik.windows.controls.navigation.dll.compressed");
            assemblyNames.Add("telerik.windows.data", "costura.telerik.windows.data.dll.compressed");
            assemblyNames.Add("telerik.windows.documents.core", "costura.telerik.windows.documents.core.dll.compressed");
            assemblyNames.Add("telerik.windows.documents.fixed", "costura.telerik.windows.documents.fixed.dll.compressed");
            assemblyNames.Add("telerik.windows.documents.spreadsheet", "costura.telerik.windows.documents.spreadsheet.dll.compressed");
            assemblyNames.Add("telerik.windows.documents.spreadsheet.formatproviders.openxml", "costura.telerik.windows.documents.spreadsheet.formatproviders.openxml.dll.compressed");
            assemblyNames.Add("telerik.windows.documents.spreadsheet.formatproviders.pdf", "costura.telerik.windows.documents.spreadsheet.formatproviders.pdf.dll.compressed");
            assemblyNames.Add("telerik.windows.persistenceframework", "costura.telerik.windows.persistenceframework.dll.compressed");
            assemblyNames.Add("telerik.windows.themes.office2013", "costura.telerik.windows.themes.office2013.dll.compressed");
            assemblyNames.Add("telerik.windows.themes.visualstudio2013", "costura.telerik.windows.themes.visualstudio2013.dll.compressed");
            assemblyNames.Add("telerik.windows.zip", "costura.telerik.windows.zip.dll.compressed");
            assemblyNames.Add("th.autoupdater.net.resources", "costura.th.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("tr.autoupdater.net.resources", "costura.tr.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("tr.telerik.windows.controls.resources", "costura.tr.telerik.windows.controls.resources.dll.compressed");
            assemblyNames.Add("zh.autoupdater.net.resources", "costura.zh.autoupdater.net.resources.dll.compressed");
            assemblyNames.Add("zh-tw.autoupdater.net.resources", "costura.zh-tw.autoupdater.net.resources.dll.compressed");
        }

        /// <summary>
        /// Interlocked.Exchange stores 1 and returns the previous value, so only the first call,
        /// even among concurrent callers, gets 0 and subscribes. Later calls return without
        /// subscribing again. Only loads attempted after the subscription can use the embedded
        /// copies.
        /// </summary>
        public static void Attach()
        {
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            var currentDomain = AppDomain.CurrentDomain;

            // A second subscription would run the handler twice for each failed load, which the
            // guard above prevents.
            currentDomain.AssemblyResolve += ResolveAssembly;
        }

        /// <summary>
        /// Stays 0 until the first Attach and is only ever written through Interlocked.Exchange.
        /// </summary>
        static int isAttached;
    }
}
