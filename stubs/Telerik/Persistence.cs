// Compile-level stand-in for Telerik UI for WPF (a commercial UI library NuGet does not serve):
// Telerik.Windows.Persistence, which saves and restores settings of objects. An object whose type
// has an ICustomPropertyProvider registered is saved as XML, each custom property with the value
// the provider gives (filter descriptors each with its member, operator, and value and its type),
// and loaded back through the provider. Other objects (the grids) are saved as an empty stream,
// and Load of any data for them throws NotSupportedException. Load of an empty stream does nothing.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telerik.Windows.Data;
using Telerik.Windows.Persistence.Services;

namespace Telerik.Windows.Persistence
{
    public class PersistenceManager
    {
        public Stream Save(object obj)
        {
            MemoryStream stream = new MemoryStream();
            ICustomPropertyProvider provider = ServiceProvider.ProviderFor(obj);
            // An object with no registered provider is saved here as an empty stream, while
            // Telerik's PersistenceManager serializes the object's own properties.
            if (provider != null)
            {
                XElement properties = new XElement("Properties");
                foreach (CustomPropertyInfo info in provider.GetCustomProperties())
                {
                    properties.Add(PropertyElement(info.Name, provider.ProvideValue(info, obj)));
                }
                properties.Save(stream);
                stream.Position = 0;
            }
            return stream;
        }

        public void Load(object obj, Stream stream)
        {
            if (stream.Position == stream.Length)
            {
                return;
            }
            ICustomPropertyProvider provider = ServiceProvider.ProviderFor(obj);
            if (provider == null)
            {
                // Data saved for an object with no registered provider throws here, where
                // Telerik's PersistenceManager restores that object's properties from the stream.
                throw new NotSupportedException("The Telerik stand-in cannot read saved control settings.");
            }
            XElement properties = XElement.Load(stream);
            provider.InitializeObject(obj);
            foreach (CustomPropertyInfo info in provider.GetCustomProperties())
            {
                XElement element = properties.Elements("Property").First(e => (string)e.Attribute("Name") == info.Name);
                provider.RestoreValue(info, obj, PropertyValue(info.PropertyType, element));
            }
        }

        private static XElement PropertyElement(string name, object value)
        {
            XElement element = new XElement("Property", new XAttribute("Name", name));
            if (value is CompositeFilterDescriptorCollection descriptors)
            {
                foreach (FilterDescriptor descriptor in descriptors)
                {
                    element.Add(new XElement("FilterDescriptor",
                        new XAttribute("Member", descriptor.Member),
                        new XAttribute("Operator", descriptor.Operator),
                        descriptor.Value == null ? null : new XAttribute("Value", Convert.ToString(descriptor.Value, CultureInfo.InvariantCulture)),
                        descriptor.Value == null ? null : new XAttribute("Type", descriptor.Value.GetType().FullName)));
                }
            }
            else
            {
                element.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return element;
        }

        private static object PropertyValue(Type type, XElement element)
        {
            if (type == typeof(CompositeFilterDescriptorCollection))
            {
                CompositeFilterDescriptorCollection descriptors = new CompositeFilterDescriptorCollection();
                foreach (XElement descriptor in element.Elements("FilterDescriptor"))
                {
                    string valueType = (string)descriptor.Attribute("Type");
                    descriptors.Add(new FilterDescriptor
                    {
                        Member = (string)descriptor.Attribute("Member"),
                        Operator = (FilterOperator)Enum.Parse(typeof(FilterOperator), (string)descriptor.Attribute("Operator")),
                        Value = valueType == null ? null : Convert.ChangeType((string)descriptor.Attribute("Value"), Type.GetType(valueType), CultureInfo.InvariantCulture),
                    });
                }
                return descriptors;
            }
            return type.IsEnum ? Enum.Parse(type, element.Value) : Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace Telerik.Windows.Persistence.Services
{
    /// <summary>
    /// Keeps the provider last registered for each type.
    /// </summary>
    public static class ServiceProvider
    {
        private static readonly ConcurrentDictionary<Type, object> providers = new ConcurrentDictionary<Type, object>();

        public static void RegisterPersistenceProvider<T>(Type type, T provider)
        {
            providers[type] = provider;
        }

        /// <summary>
        /// The ICustomPropertyProvider registered for obj's type, or null.
        /// </summary>
        internal static ICustomPropertyProvider ProviderFor(object obj)
        {
            object provider;
            providers.TryGetValue(obj.GetType(), out provider);
            return provider as ICustomPropertyProvider;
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
