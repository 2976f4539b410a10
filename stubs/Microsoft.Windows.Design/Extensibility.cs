// Stand-in for Microsoft.Windows.Design.Extensibility, the extensibility API of the Visual Studio
// XAML designer (the host, which is not rebuilt): only the members that the design assembly, its
// tests and the designer example call, each doing the plain work its name says.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;

[assembly: CLSCompliant(true)]

namespace Microsoft.Windows.Design
{
    /// <summary>
    /// This EditingContext is empty in this stub, unlike the designer's EditingContext, which
    /// carries the Items and Services of the editing session.
    /// </summary>
    public class EditingContext
    {
    }
}

namespace Microsoft.Windows.Design.Features
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FeatureAttribute : Attribute
    {
        public FeatureAttribute(Type featureProviderType)
        {
            FeatureProviderType = featureProviderType;
        }

        public Type FeatureProviderType { get; private set; }
    }
}

namespace Microsoft.Windows.Design.Interaction
{
    public abstract class ViewItem
    {
        public abstract object PlatformObject { get; }
    }
}

namespace Microsoft.Windows.Design.Metadata
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ProvideMetadataAttribute : Attribute
    {
        public ProvideMetadataAttribute(Type metadataProviderType)
        {
            MetadataProviderType = metadataProviderType;
        }

        public Type MetadataProviderType { get; private set; }
    }

    public interface IProvideAttributeTable
    {
        AttributeTable AttributeTable { get; }
    }

    public class AttributeTableBuilder
    {
        private readonly List<Tuple<Type, string, Attribute>> _entries = new List<Tuple<Type, string, Attribute>>();

        public void AddCustomAttributes(Type type, params Attribute[] attributes)
        {
            AddCustomAttributes(type, null, attributes);
        }

        public void AddCustomAttributes(Type ownerType, string memberName, params Attribute[] attributes)
        {
            foreach (Attribute attribute in attributes)
            {
                _entries.Add(Tuple.Create(ownerType, memberName, attribute));
            }
        }

        public AttributeTable CreateTable()
        {
            return new AttributeTable(_entries.ToArray());
        }
    }

    public sealed class AttributeTable
    {
        private readonly Tuple<Type, string, Attribute>[] _entries;

        internal AttributeTable(Tuple<Type, string, Attribute>[] entries)
        {
            _entries = entries;
        }

        public IEnumerable GetCustomAttributes(Type type)
        {
            return GetCustomAttributes(type, null);
        }

        public IEnumerable GetCustomAttributes(Type ownerType, string memberName)
        {
            foreach (Tuple<Type, string, Attribute> entry in _entries)
            {
                if (entry.Item1 == ownerType && entry.Item2 == memberName)
                {
                    yield return entry.Item3;
                }
            }
        }
    }

    public class TypeIdentifier
    {
        public TypeIdentifier(string xmlNamespace, string name)
        {
            XmlNamespace = xmlNamespace;
            Name = name;
        }

        public string XmlNamespace { get; private set; }
        public string Name { get; private set; }
    }
}

namespace Microsoft.Windows.Design.Model
{
    /// <summary>
    /// This ModelItem declares only two abstract members in this stub. The designer's ModelItem
    /// also exposes Properties, Parent, Name and more, which a derived item must implement there.
    /// </summary>
    public abstract class ModelItem
    {
        public abstract Type ItemType { get; }
        public abstract ViewItem View { get; }
    }

    public abstract class DefaultInitializer
    {
        public virtual void InitializeDefaults(ModelItem item, EditingContext context)
        {
        }
    }

    public class PropertyIdentifier
    {
        public PropertyIdentifier(Type declaringType, TypeIdentifier declaringTypeIdentifier, string name)
        {
            DeclaringType = declaringType;
            DeclaringTypeIdentifier = declaringTypeIdentifier;
            Name = name;
        }

        public Type DeclaringType { get; private set; }
        public TypeIdentifier DeclaringTypeIdentifier { get; private set; }
        public string Name { get; private set; }
    }

    public class PropertyIdentifierCollection : Collection<PropertyIdentifier>
    {
        public void Add(Type declaringType, string name)
        {
            Add(new PropertyIdentifier(declaringType, null, name));
        }

        public void Add(TypeIdentifier declaringTypeIdentifier, string name)
        {
            Add(new PropertyIdentifier(null, declaringTypeIdentifier, name));
        }
    }

    public class DesignModeValueProvider
    {
        private readonly PropertyIdentifierCollection _properties = new PropertyIdentifierCollection();

        public PropertyIdentifierCollection Properties
        {
            get { return _properties; }
        }

        public virtual object TranslatePropertyValue(ModelItem item, PropertyIdentifier identifier, object value)
        {
            return value;
        }
    }
}

namespace Microsoft.Windows.Design.PropertyEditing
{
    public class PropertyValueEditor
    {
        public PropertyValueEditor()
        {
        }

        public PropertyValueEditor(DataTemplate inlineEditorTemplate)
        {
            InlineEditorTemplate = inlineEditorTemplate;
        }

        public DataTemplate InlineEditorTemplate { get; set; }
    }

    public abstract class PropertyEntry
    {
        public abstract Type PropertyType { get; }
    }

    public abstract class PropertyValue
    {
        public abstract PropertyEntry ParentProperty { get; }
        public abstract object Value { get; set; }
    }
}

namespace Microsoft.Windows.Design.Services
{
    // The design assembly imports this namespace and uses none of its types.
    public abstract class ModelService
    {
    }
}
