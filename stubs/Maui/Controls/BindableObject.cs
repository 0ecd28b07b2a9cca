// Stand-in for MAUI's binding core (Microsoft.Maui.Controls): BindableProperty, BindableObject and Binding.
// Own code: values are held per object, bindings follow INotifyPropertyChanged, BindingContext is inherited.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Microsoft.Maui.Controls
{
    public enum BindingMode { Default, TwoWay, OneWay }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue, DefaultBindingMode = defaultBindingMode, Changed = propertyChanged
            };
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase { }

    public sealed class Binding : BindingBase
    {
        public string Path { get; set; } = ".";
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
    }

    // One live binding: reads Path from its source, follows the source's PropertyChanged and hands the value on.
    internal sealed class BindingExpression
    {
        readonly Binding binding;
        readonly Action<object> push;
        INotifyPropertyChanged watched;
        object source;

        public BindingExpression(Binding binding, Action<object> push) { this.binding = binding; this.push = push; }

        public void Apply(object context)
        {
            if (watched != null) watched.PropertyChanged -= OnSourceChanged;
            source = binding.Source ?? context;
            watched = source as INotifyPropertyChanged;
            if (watched != null) watched.PropertyChanged += OnSourceChanged;
            Push();
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == binding.Path) Push();
        }

        /// <summary>
        /// Resolves only a single property name, so a dotted path or an indexer finds no property
        /// and pushes null, while MAUI walks such paths.
        /// </summary>
        PropertyInfo SourceProperty => source?.GetType().GetProperty(binding.Path);

        void Push()
        {
            if (source == null) return;
            object value = binding.Path == "." ? source : SourceProperty?.GetValue(source);
            // The converter gets object as the target type and a null parameter, whereas MAUI
            // passes the target property's type and the binding's ConverterParameter.
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, typeof(object), null, CultureInfo.CurrentCulture);
            push(value);
        }

        public void PushBack(object value)
        {
            var property = SourceProperty;
            if (property == null || !property.CanWrite) return;
            // ConvertBack is never called here, unlike MAUI, so a two-way binding with a converter
            // writes the unconverted value back.
            property.SetValue(source, Xaml.XamlConvert.To(value, property.PropertyType));
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

        readonly Dictionary<BindableProperty, object> values = new();
        readonly Dictionary<BindableProperty, (BindingExpression expression, BindingMode mode)> bindings = new();
        bool contextSet;
        bool pushing;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set { contextSet = true; SetContext(value); }
        }

        internal void InheritBindingContext(object context)
        {
            if (!contextSet) SetContext(context);
        }

        void SetContext(object context)
        {
            if (ReferenceEquals(GetValue(BindingContextProperty), context)) return;
            values[BindingContextProperty] = context;
            foreach (var binding in bindings.Values) binding.expression.Apply(context);
            OnBindingContextChanged();
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnBindingContextChanged() { }

        public object GetValue(BindableProperty property) =>
            values.TryGetValue(property, out var value) ? value : property.DefaultValue;

        public void SetValue(BindableProperty property, object value)
        {
            value = Xaml.XamlConvert.To(value, property.ReturnType);
            var old = GetValue(property);
            if (Equals(old, value)) return;
            values[property] = value;
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
            if (!pushing && bindings.TryGetValue(property, out var binding) && binding.mode == BindingMode.TwoWay)
                binding.expression.PushBack(value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            // Only the property's default mode is used, since this Binding has no Mode; MAUI takes
            // Binding.Mode when it is not Default.
            var mode = targetProperty.DefaultBindingMode;
            var expression = new BindingExpression((Binding)binding, value =>
            {
                pushing = true;
                try { SetValue(targetProperty, value); }
                finally { pushing = false; }
            });
            bindings[targetProperty] = (expression, mode);
            expression.Apply(BindingContext);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
