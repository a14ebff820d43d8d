// Compile-level stand-in for Telerik UI for WPF (a commercial UI library NuGet does not serve):
// Telerik.Windows.Persistence, which saves and restores control settings in Telerik's own format.
// The stand-in saves nothing (an empty stream) and cannot read saved settings: Load of any data
// throws NotSupportedException.
using System;
using System.IO;

namespace Telerik.Windows.Persistence
{
    public class PersistenceManager
    {
        public Stream Save(object obj)
        {
            return new MemoryStream();
        }

        public void Load(object obj, Stream stream)
        {
            if (stream.ReadByte() >= 0)
            {
                throw new NotSupportedException("The Telerik stand-in cannot read saved control settings.");
            }
        }
    }
}

namespace Telerik.Windows.Persistence.Services
{
    /// <summary>
    /// The stand-in saves and loads no settings, so it keeps no providers.
    /// </summary>
    public static class ServiceProvider
    {
        public static void RegisterPersistenceProvider<T>(Type type, T provider)
        {
        }
    }

    public interface ICustomPropertyProvider
    {
        CustomPropertyInfo[] GetCustomProperties();

        void InitializeObject(object context);

        object InitializeValue(CustomPropertyInfo customPropertyInfo, object context);

        object ProvideValue(CustomPropertyInfo customPropertyInfo, object context);

        void RestoreValue(CustomPropertyInfo customPropertyInfo, object context, object value);
    }

    public class CustomPropertyInfo
    {
        public CustomPropertyInfo(string name, Type propertyType)
        {
            Name = name;
            PropertyType = propertyType;
        }

        public string Name { get; }

        public Type PropertyType { get; }
    }
}
