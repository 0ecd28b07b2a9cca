// Stand-in for MAUI's element tree (Microsoft.Maui.Controls): the views, layouts, gestures and triggers
// that the app's code and XAML use. Own code; it holds values and runs the app's logic, and draws nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui
{
    public interface IView { }

    public interface IApplication { }

    public struct Thickness
    {
        /// <summary>
        /// Stores nothing, so every Thickness, Margin included, is empty here; MAUI's Thickness
        /// keeps all four sides.
        /// </summary>
        public Thickness(double uniformSize) { }
        public static implicit operator Thickness(double uniformSize) => new(uniformSize);
    }
}

namespace Microsoft.Maui.Controls
{
    public enum Aspect { AspectFit, AspectFill, Fill }

    public class Element : BindableObject
    {
        public Element Parent { get; internal set; }
        internal string Name;
        internal Dictionary<string, object> NameScope;
        internal Compatibility.Platform.Android.IRenderer Renderer;

        // Children whose BindingContext follows this element's: content, gestures, behaviors and triggers.
        internal virtual IEnumerable<BindableObject> Dependents => Enumerable.Empty<BindableObject>();

        internal void Adopt(BindableObject child)
        {
            if (child is Element element) element.Parent = this;
            child.InheritBindingContext(BindingContext);
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in Dependents.ToList()) child.InheritBindingContext(BindingContext);
        }

        internal IEnumerable<Element> Descendants()
        {
            foreach (var child in Dependents.OfType<Element>())
            {
                yield return child;
                foreach (var grandChild in child.Descendants()) yield return grandChild;
            }
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) =>
            element.NameScope != null && element.NameScope.TryGetValue(name, out var found) ? (T)found : default;
    }

    // A list that hands its items the owner's BindingContext and parent as they are added.
    internal sealed class OwnedList<T> : Collection<T>
    {
        readonly Element owner;
        readonly Action<T> added;
        public OwnedList(Element owner, Action<T> added = null) { this.owner = owner; this.added = added; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is BindableObject bindable) owner.Adopt(bindable);
            added?.Invoke(item);
        }
    }

    public interface IAnimatable { }

    public class VisualElement : Element, IView, IAnimatable
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement));
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement));
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement));

        public VisualElement()
        {
            // Behaviors receive the element's BindingContext through Adopt here, while MAUI leaves
            // a behavior's BindingContext unset; nor is OnAttachedTo called as MAUI does.
            Behaviors = new OwnedList<Behavior>(this);
            Triggers = new OwnedList<TriggerBase>(this, trigger => trigger.Attach(this));
        }

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public IList<Behavior> Behaviors { get; }
        public IList<TriggerBase> Triggers { get; }
        public ResourceDictionary Resources { get; set; } = new();

        internal override IEnumerable<BindableObject> Dependents => Behaviors.Cast<BindableObject>().Concat(Triggers);
    }

    public class View : VisualElement
    {
        public View() { GestureRecognizers = new OwnedList<IGestureRecognizer>(this); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
        public Thickness Margin { get; set; }
        internal override IEnumerable<BindableObject> Dependents => base.Dependents.Concat(GestureRecognizers.Cast<BindableObject>());
    }

    public abstract class Layout : View
    {
        protected Layout() { Children = new OwnedList<IView>(this); }
        public IList<IView> Children { get; }
        public void Add(IView child) => Children.Add(child);
        internal override IEnumerable<BindableObject> Dependents => Children.Cast<BindableObject>().Concat(base.Dependents);
    }

    public class Grid : Layout { }
    public class StackLayout : Layout { }
    public class VerticalStackLayout : Layout { }
    public class HorizontalStackLayout : Layout { }

    // Holds one view per item of ItemsSource, made from ItemTemplate with the item as its BindingContext.
    public class CarouselView : View
    {
        readonly List<View> items = new();
        IEnumerable itemsSource;
        DataTemplate itemTemplate;

        /// <summary>
        /// A plain property here, so it cannot be bound and changes inside the collection are not
        /// followed; in MAUI ItemsSource is bindable and a collection raising CollectionChanged
        /// updates the view.
        /// </summary>
        public IEnumerable ItemsSource { get => itemsSource; set { itemsSource = value; Build(); } }
        public DataTemplate ItemTemplate { get => itemTemplate; set { itemTemplate = value; Build(); } }

        void Build()
        {
            items.Clear();
            if (itemsSource == null || itemTemplate == null) return;
            foreach (var item in itemsSource)
            {
                var view = (View)itemTemplate.CreateContent();
                view.BindingContext = item;
                Adopt(view);
                items.Add(view);
            }
        }

        internal override IEnumerable<BindableObject> Dependents => base.Dependents.Concat(items);
    }

    public class Border : View
    {
        View content;
        public View Content { get => content; set { content = value; Adopt(value); } }
        internal override IEnumerable<BindableObject> Dependents => base.Dependents.Append(content).Where(x => x != null);
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    }

    public class Slider : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Slider), 0d, BindingMode.TwoWay);
        /// <summary>
        /// Plain properties here, so changing Minimum or Maximum does not re-clamp the current
        /// Value, which MAUI's Slider does.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, Math.Clamp(value, Minimum, Maximum)); }
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = stream };
        /// <summary>
        /// Every string becomes a file source here; MAUI turns an absolute URI with a scheme other
        /// than file into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source) => FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
        public override string ToString() => "stream of " + Stream().Length + " bytes";
    }

    public interface IGestureRecognizer { }

    public sealed class TappedEventArgs : EventArgs
    {
        /// <summary>
        /// Keeps nothing of the parameter, which MAUI's TappedEventArgs exposes as Parameter.
        /// </summary>
        public TappedEventArgs(object parameter) { }
    }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler<TappedEventArgs> Tapped;

        internal void SendTapped(View sender)
        {
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public abstract class Behavior : BindableObject { }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public abstract class TriggerAction
    {
        internal void DoInvoke(object sender) => Invoke(sender);
        protected abstract void Invoke(object sender);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : BindableObject
    {
        protected override void Invoke(object sender) => Invoke((T)sender);
        protected abstract void Invoke(T sender);
    }

    public abstract class TriggerBase : BindableObject
    {
        public IList<TriggerAction> EnterActions { get; } = new List<TriggerAction>();
        public IList<TriggerAction> ExitActions { get; } = new List<TriggerAction>();
        internal abstract void Attach(VisualElement element);
    }

    // Watches its binding in the element's BindingContext; on a match it sets its Setters and runs EnterActions,
    // when the match ends it puts the old values back where its own still stand, and runs ExitActions.
    public sealed class DataTrigger : TriggerBase
    {
        readonly Dictionary<BindableProperty, (object old, object mine)> saved = new();
        VisualElement element;
        BindingExpression expression;
        bool active;

        /// <summary>
        /// The target type is dropped here; MAUI's DataTrigger keeps it as TargetType.
        /// </summary>
        public DataTrigger(Type targetType) { }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal override void Attach(VisualElement target)
        {
            element = target;
            expression = new BindingExpression((Binding)Binding, Evaluate);
            expression.Apply(BindingContext);
        }

        protected override void OnBindingContextChanged() => expression?.Apply(BindingContext);

        void Evaluate(object value)
        {
            bool match = string.Equals(value?.ToString(), Value?.ToString(), StringComparison.OrdinalIgnoreCase);
            if (match == active) return;
            active = match;
            foreach (var setter in Setters)
            {
                if (match)
                {
                    var old = element.GetValue(setter.Property);
                    element.SetValue(setter.Property, setter.Value);
                    saved[setter.Property] = (old, element.GetValue(setter.Property));
                }
                else if (Equals(element.GetValue(setter.Property), saved[setter.Property].mine))
                    element.SetValue(setter.Property, saved[setter.Property].old);
            }
            foreach (var action in match ? EnterActions : ExitActions) action.DoInvoke(element);
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// Lookups through the inherited Dictionary members never search these, while MAUI's
        /// ResourceDictionary also looks in its merged dictionaries.
        /// </summary>
        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();
    }

    public class DataTemplate
    {
        readonly Func<object> create;
        public DataTemplate(Type type) { create = () => AppServices.Create(type); }
        public DataTemplate(Func<object> loadTemplate) { create = loadTemplate; }
        public object CreateContent() => create();
    }

    public sealed class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action execute) { this.execute = _ => execute(); }
        /// <summary>
        /// Subscriptions are dropped and there is no ChangeCanExecute, so no handler is ever
        /// called, unlike MAUI's Command.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }

    public sealed class Command<T> : ICommand
    {
        readonly Action<T> execute;
        public Command(Action<T> execute) { this.execute = execute; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        /// <summary>
        /// Casts straight to T and so throws on a parameter of another type, where MAUI's
        /// Command&lt;T&gt; skips the action for a parameter that is not a valid T.
        /// </summary>
        public void Execute(object parameter) => execute((T)parameter);
    }
}

namespace Microsoft.Maui.Layouts
{
    // Present because RewardPage imports the namespace.
    public enum FlexWrap { NoWrap, Wrap, Reverse }
}
