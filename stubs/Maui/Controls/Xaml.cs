// Stand-in for MAUI's XAML loader (Microsoft.Maui.Controls.Xaml): builds the element tree of an embedded .xaml
// by reflection. Own code. It knows elements of the MAUI and toolkit xmlns and of clr-namespace, attributes,
// property elements, content, x:Name, events and the markup extensions that the app's files use. What only
// draws (attached layout properties, shapes, brushes, shadows, styles) has no type or property here and is passed over.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var document = XamlFiles.All(callingType.Assembly).Values
                .First(doc => (string)doc.Root.Attribute(XamlLoader.X + "Class") == callingType.FullName);
            new XamlLoader(view, callingType.Assembly).Load(document.Root);
            return view;
        }
    }

    // The .xaml files embedded in an assembly, by their path in the project.
    internal static class XamlFiles
    {
        static readonly Dictionary<Assembly, Dictionary<string, XDocument>> cache = new();

        public static Dictionary<string, XDocument> All(Assembly assembly)
        {
            if (!cache.TryGetValue(assembly, out var files))
            {
                files = assembly.GetManifestResourceNames().Where(name => name.EndsWith(".xaml"))
                    .ToDictionary(name => name, name => XDocument.Load(assembly.GetManifestResourceStream(name)));
                cache[assembly] = files;
            }
            return files;
        }
    }

    internal static class XamlConvert
    {
        public static object To(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            if (value is string text) return FromString(text, type);
            if (value is IConvertible && (type.IsPrimitive || type.IsEnum)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return value;
        }

        public static object FromString(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (type == typeof(ImageSource)) return ImageSource.FromFile(text);
            // Only '#' hex text and names of Colors fields are read here; MAUI's color conversion
            // also takes forms such as rgb(...), which here find no Colors field and throw a
            // NullReferenceException.
            if (type == typeof(Color)) return text.StartsWith("#") ? Color.FromArgb(text) : typeof(Colors).GetField(text).GetValue(null);
            throw new FormatException($"{text} is no {type.Name}");
        }
    }

    internal sealed class XamlLoader
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string Maui = "http://schemas.microsoft.com/dotnet/2021/maui";
        const string Toolkit = "http://schemas.microsoft.com/dotnet/2022/maui/toolkit";

        // A value named by x:Reference, known once the whole tree is built.
        sealed class Deferred
        {
            public Func<object> Resolve;
        }

        readonly object root;
        readonly Assembly assembly;
        readonly Dictionary<string, object> names = new();
        readonly List<Action> deferred = new();
        readonly List<ResourceDictionary> resources = new();
        Type targetType;
        XElement current;

        public XamlLoader(object root, Assembly assembly) { this.root = root; this.assembly = assembly; }

        public void Load(XElement element)
        {
            if (root is Element rootElement) rootElement.NameScope = names;
            Fill(root, element);
            foreach (var action in deferred) action();
        }

        static Type FindType(string xmlns, string name)
        {
            string[] namespaces = xmlns switch
            {
                Maui => new[] { "Microsoft.Maui.Controls", "Microsoft.Maui.Graphics", "Microsoft.Maui" },
                Toolkit => new[] { "CommunityToolkit.Maui.Views", "CommunityToolkit.Maui.Behaviors" },
                _ when xmlns.StartsWith("clr-namespace:") => new[] { xmlns.Substring(14).Split(';')[0] },
                _ => Array.Empty<string>()
            };
            return (from ns in namespaces
                    from asm in AppDomain.CurrentDomain.GetAssemblies()
                    let type = asm.GetType(ns + "." + name)
                    where type != null
                    select type).FirstOrDefault();
        }

        Type FindType(string prefixedName)
        {
            var parts = prefixedName.Split(':');
            var xmlns = parts.Length == 1 ? current.GetDefaultNamespace() : current.GetNamespaceOfPrefix(parts[0]);
            return FindType(xmlns.NamespaceName, parts[^1]);
        }

        object Create(XElement element)
        {
            if (element.Name.Namespace == X)
                return element.Name.LocalName == "Array" ? element.Elements().Select(Create).ToArray() : element.Value;
            var type = FindType(element.Name.NamespaceName, element.Name.LocalName);
            if (type == null) return null;
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().Single();
                return new DataTemplate(() => Create(content));
            }
            var saved = (targetType, current);
            current = element;
            var targetTypeName = (string)element.Attribute("TargetType");
            if (targetTypeName != null) targetType = FindType(targetTypeName);
            var created = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, targetType);
            Fill(created, element);
            (targetType, current) = saved;
            return created;
        }

        void Fill(object target, XElement element)
        {
            current = element;
            if (target is ResourceDictionary dictionary) resources.Add(dictionary);
            foreach (var attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.IsNamespaceDeclaration || name == "TargetType" || name.Contains('.')) continue;
                if (attribute.Name.Namespace == X)
                {
                    if (name != "Name") continue;
                    names[attribute.Value] = target;
                    if (target is Element named) named.Name = attribute.Value;
                }
                else if (target is ResourceDictionary merged && name == "Source")
                    Fill(merged, XamlFiles.All(assembly)[attribute.Value].Root);
                else SetMember(target, name, attribute.Value);
            }
            foreach (var child in element.Elements())
            {
                current = element;
                if (child.Name.LocalName.Contains('.')) FillProperty(target, child);
                else AddContent(target, child);
            }
        }

        void FillProperty(object target, XElement propertyElement)
        {
            var property = target.GetType().GetProperty(propertyElement.Name.LocalName.Split('.')[1]);
            if (property == null) return;
            var children = propertyElement.Elements().ToList();
            var value = property.GetValue(target);
            if (value is ResourceDictionary dictionary && children.All(child => child.Name.LocalName != "ResourceDictionary"))
            {
                resources.Add(dictionary);
                foreach (var child in children) AddContent(dictionary, child);
            }
            else if (value is IList list && value is not ResourceDictionary)
            {
                foreach (var child in children)
                    if (Create(child) is { } item) list.Add(item);
            }
            else if (children.Count == 1 && Create(children[0]) is { } single && property.CanWrite)
                property.SetValue(target, XamlConvert.To(single, property.PropertyType));
        }

        void AddContent(object target, XElement child)
        {
            var value = Create(child);
            if (value == null) return;
            switch (target)
            {
                case ResourceDictionary dictionary:
                    if ((string)child.Attribute(X + "Key") is { } key) dictionary[key] = value;
                    else if (value is ResourceDictionary mergedInto) dictionary.MergedDictionaries.Add(mergedInto);
                    break;
                case Layout layout:
                    layout.Add((IView)value);
                    break;
                case Shell shell:
                    shell.Items.Add((ShellContent)value);
                    break;
                case DataTrigger trigger:
                    trigger.Setters.Add((Setter)value);
                    break;
                default:
                    // Other containers get the child only through a property named Content; MAUI
                    // follows the type's ContentProperty attribute, so a type whose content
                    // property has another name drops the child here.
                    target.GetType().GetProperty("Content")?.SetValue(target, value);
                    break;
            }
        }

        void SetMember(object target, string name, string text)
        {
            if (text.StartsWith("{") && !text.StartsWith("{}"))
            {
                SetMarkup(target, name, ParseMarkup(text));
                return;
            }
            var handler = target.GetType().GetEvent(name);
            if (handler != null)
            {
                var method = root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, method));
                return;
            }
            var property = target.GetType().GetProperty(name);
            if (property == null || !property.CanWrite) return;
            // Text that fails to convert throws FormatException, which is swallowed below so the
            // property keeps its value; MAUI's loader stops with a XamlParseException instead.
            try
            {
                property.SetValue(target, property.PropertyType == typeof(BindableProperty)
                    ? FindBindableProperty(text) : XamlConvert.FromString(text, property.PropertyType));
            }
            catch (FormatException) { }
        }

        BindableProperty FindBindableProperty(string text)
        {
            int dot = text.LastIndexOf('.');
            var owner = dot < 0 ? targetType : FindType(text.Substring(0, dot));
            return (BindableProperty)owner.GetField(text.Substring(dot + 1) + "Property",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
        }

        void SetMarkup(object target, string name, object value)
        {
            var property = target.GetType().GetProperty(name);
            if (value is Binding binding && property?.PropertyType != typeof(BindingBase))
            {
                var bindable = target.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (bindable == null) return;
                void Bind() => ((BindableObject)target).SetBinding((BindableProperty)bindable.GetValue(null), binding);
                if (binding.Source is Deferred source)
                    deferred.Add(() => { binding.Source = source.Resolve(); Bind(); });
                else Bind();
                return;
            }
            if (property == null || !property.CanWrite) return;
            if (value is Deferred later) deferred.Add(() => property.SetValue(target, later.Resolve()));
            else if (value != null) property.SetValue(target, XamlConvert.To(value, property.PropertyType));
        }

        static List<string> SplitArguments(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start).Trim());
            return parts.Where(part => part.Length > 0).ToList();
        }

        object ParseMarkup(string text)
        {
            var inner = text.Substring(1, text.Length - 2).Trim();
            int space = inner.IndexOf(' ');
            var name = space < 0 ? inner : inner.Substring(0, space);
            var arguments = space < 0 ? new List<string>() : SplitArguments(inner.Substring(space + 1));
            switch (name)
            {
                case "Binding":
                    var binding = new Binding();
                    foreach (var argument in arguments)
                    {
                        int equals = argument.IndexOf('=');
                        if (equals < 0 || (argument.IndexOf('{') is int brace && brace >= 0 && brace < equals))
                        {
                            binding.Path = argument;
                            continue;
                        }
                        var valueText = argument.Substring(equals + 1).Trim();
                        object value = valueText.StartsWith("{") ? ParseMarkup(valueText) : valueText;
                        // Only Path, Source and Converter are read, and keys such as Mode,
                        // StringFormat or ConverterParameter are dropped, where a MAUI Binding
                        // honours them.
                        switch (argument.Substring(0, equals).Trim())
                        {
                            case "Path": binding.Path = valueText; break;
                            case "Source": binding.Source = value; break;
                            case "Converter": binding.Converter = (IValueConverter)value; break;
                        }
                    }
                    return binding;
                case "x:Reference":
                    return new Deferred { Resolve = () => names[arguments[0]] };
                case "x:Static":
                    int dot = arguments[0].LastIndexOf('.');
                    var owner = FindType(arguments[0].Substring(0, dot));
                    var member = arguments[0].Substring(dot + 1);
                    return (object)owner.GetField(member)?.GetValue(null) ?? owner.GetProperty(member)?.GetValue(null);
                case "StaticResource":
                // A DynamicResource is looked up once, like a StaticResource, so later changes to
                // the resource are not seen; in MAUI it follows them.
                case "DynamicResource":
                    return FindResource(arguments[0]);
                case "DataTemplate":
                    return new DataTemplate(FindType(arguments[0]));
                // Any other markup extension, such as OnPlatform or AppThemeBinding, yields null
                // here and leaves the property unset, where MAUI evaluates it.
                default:
                    return null;
            }
        }

        object FindResource(string key)
        {
            var dictionaries = resources.AsEnumerable().Reverse().Append(Application.Current?.Resources).Where(d => d != null);
            foreach (var dictionary in dictionaries)
                foreach (var candidate in dictionary.MergedDictionaries.Prepend(dictionary))
                    if (candidate.TryGetValue(key, out var value)) return value;
            return null;
        }
    }
}
