// Stand-in for Microsoft.Maui.Controls: the elements, pages, bindings and commands that the app and its
// XAML use. Nothing is drawn; stubs/Device reads the element tree to print the screen.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Controls.Xaml;

namespace Microsoft.Maui.Controls;

public class BindableObject : INotifyPropertyChanged
{
    internal readonly Dictionary<string, object> Values = [];
    readonly List<Action> bindings = [];

    public event PropertyChangedEventHandler PropertyChanged;

    public object BindingContext
    {
        get => Values.TryGetValue(nameof(BindingContext), out var context) ? context : (this as Element)?.Parent?.BindingContext;
        set { Set(value); Refresh(); }
    }

    public object GetValue(BindableProperty property) => Values.TryGetValue(property.PropertyName, out var value) ? value : property.DefaultValue;

    public void SetValue(BindableProperty property, object value) => Set(value, property.PropertyName);

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    internal object Get([CallerMemberName] string name = null) => Values.GetValueOrDefault(name);

    internal void Set(object value, [CallerMemberName] string name = null)
    {
        if (Values.TryGetValue(name, out var old) && Equals(old, value))
            return;
        Values[name] = value;
        OnPropertyChanged(name);
    }

    internal void SetBinding(string property, Binding binding)
    {
        INotifyPropertyChanged source = null;
        void Push(object from, PropertyChangedEventArgs e)
        {
            var value = Eval(from, binding.Path);
            // The converter gets object as its target type and a null parameter, whereas MAUI
            // passes the target property's type and the binding's ConverterParameter. ConvertBack
            // is never called here.
            Loader.SetValue(this, property, binding.Converter == null ? value : binding.Converter.Convert(value, typeof(object), null, CultureInfo.CurrentCulture));
        }
        void Apply()
        {
            if (source != null)
                source.PropertyChanged -= Push;
            var from = binding.Source ?? BindingContext;
            source = from as INotifyPropertyChanged;
            if (source != null)
                source.PropertyChanged += Push;
            Push(from, null);
        }
        // Only an explicit TwoWay writes back here. In MAUI, Default takes the property's own
        // default mode, which is TwoWay for Entry.Text.
        if (binding.Mode == BindingMode.TwoWay)
            PropertyChanged += (_, e) =>
            {
                if (e.PropertyName != property)
                    return;
                var dot = binding.Path.LastIndexOf('.');
                var owner = Eval(binding.Source ?? BindingContext, dot < 0 ? "." : binding.Path[..dot]);
                if (owner?.GetType().GetProperty(binding.Path[(dot + 1)..]) is { } target)
                    target.SetValue(owner, Loader.Convert(GetType().GetProperty(property).GetValue(this), target.PropertyType));
            };
        bindings.Add(Apply);
        Apply();
    }

    static object Eval(object from, string path) =>
        path == "." ? from : path.Split('.').Aggregate(from, (value, name) => value?.GetType().GetProperty(name)?.GetValue(value));

    internal void Refresh()
    {
        bindings.ForEach(apply => apply());
        if (this is Element element)
            foreach (var child in element.LogicalChildren.Where(c => !c.Values.ContainsKey(nameof(BindingContext))).ToList())
                child.Refresh();
    }
}

public class BindableProperty
{
    public string PropertyName { get; private init; }
    public object DefaultValue { get; private init; }

    /// <summary>
    /// The return and declaring types are ignored, and no binding mode or change callbacks can be
    /// given, unlike MAUI's Create.
    /// </summary>
    public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null) =>
        new() { PropertyName = propertyName, DefaultValue = defaultValue };
}

public class Element : BindableObject
{
    internal readonly Dictionary<string, object> Names = [];

    public Element Parent { get; private set; }

    internal virtual IEnumerable<Element> LogicalChildren => [];

    public T FindByName<T>(string name) => (T)Names[name];

    internal void Adopt(Element child)
    {
        if (child == null)
            return;
        child.Parent = this;
        child.Refresh();
    }
}

class ElementCollection<T>(Element owner) : Collection<T> where T : Element
{
    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        owner.Adopt(item);
    }
}

public class VisualElement : Element
{
    public event EventHandler Loaded;

    public bool IsVisible { get => (bool)(Get() ?? true); set => Set(value); }
    public double HeightRequest { get => (double)(Get() ?? -1d); set => Set(value); }
    /// <summary>
    /// Always -1 here because nothing is laid out; in MAUI it is -1 only until the first layout.
    /// </summary>
    public double Height => -1;

    public Style Style
    {
        get => (Style)Get();
        set
        {
            Set(value);
            value?.Setters.ForEach(setter => Loader.SetValue(this, setter.Property, setter.Value));
        }
    }

    internal void SendLoaded() => Loaded?.Invoke(this, EventArgs.Empty);
}

public class View : VisualElement
{
    public View() => GestureRecognizers = new ElementCollection<GestureRecognizer>(this);

    public IList<GestureRecognizer> GestureRecognizers { get; }

    internal override IEnumerable<Element> LogicalChildren => GestureRecognizers;
}

[ContentProperty(nameof(Children))]
public class Layout : View
{
    public Layout() => Children = new ElementCollection<View>(this);

    public IList<View> Children { get; }

    internal override IEnumerable<Element> LogicalChildren => Children.Concat(base.LogicalChildren);
}

public class Grid : Layout { }

public class StackLayout : Layout { }

[ContentProperty(nameof(Content))]
public class ContentView : View
{
    public View Content { get => (View)Get(); set { Set(value); Adopt(value); } }

    internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content).OfType<Element>();
}

public class Frame : ContentView { }

public class ScrollView : ContentView { }

public class Label : View
{
    public string Text { get => (string)Get(); set => Set(value); }
}

public class Entry : View
{
    public string Text { get => (string)Get(); set => Set(value); }
    public string Placeholder { get => (string)Get(); set => Set(value); }
}

public class Button : View
{
    public event EventHandler Clicked;

    public string Text { get => (string)Get(); set => Set(value); }
    public ICommand Command { get => (ICommand)Get(); set => Set(value); }
    public object CommandParameter { get => Get(); set => Set(value); }

    internal void SendClicked()
    {
        Clicked?.Invoke(this, EventArgs.Empty);
        Command?.Execute(CommandParameter);
    }
}

public class Image : View
{
    public string Source { get => (string)Get(); set => Set(value); }
}

public class BoxView : View { }

public class CollectionView : View
{
    List<View> items = [];

    public DataTemplate ItemTemplate { get; set; }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)Get();
        // Item views are built once per assignment. Later changes inside an ObservableCollection
        // are not picked up, unlike MAUI's CollectionView.
        set
        {
            if (Equals(value, ItemsSource))
                return;
            Set(value);
            items = [];
            foreach (var item in value ?? Array.Empty<object>())
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                items.Add(view);
                Adopt(view);
            }
        }
    }

    internal override IEnumerable<Element> LogicalChildren => items.Concat(base.LogicalChildren);
}

public class DataTemplate(Func<object> loadTemplate)
{
    public object CreateContent() => loadTemplate();
}

public class GestureRecognizer : Element { }

public class TapGestureRecognizer : GestureRecognizer
{
    public event EventHandler Tapped;

    public ICommand Command { get => (ICommand)Get(); set => Set(value); }
    public object CommandParameter { get => Get(); set => Set(value); }

    internal void SendTapped(View view)
    {
        Tapped?.Invoke(view, EventArgs.Empty);
        Command?.Execute(CommandParameter);
    }
}

public class Page : VisualElement
{
    /// <summary>
    /// Nothing is drawn here: the alert is stored on Application.Current, and the task completes
    /// only when its Answer is set, which Phone.Tap does.
    /// </summary>
    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    {
        Application.Current.Alert = new Alert(title, message, accept, cancel);
        return Application.Current.Alert.Answer.Task;
    }

    protected virtual bool OnBackButtonPressed() => false;

    public bool SendBackButtonPressed() => OnBackButtonPressed();
}

[ContentProperty(nameof(Content))]
public class ContentPage : Page
{
    public View Content { get => (View)Get(); set { Set(value); Adopt(value); } }

    internal override IEnumerable<Element> LogicalChildren => new[] { Content }.OfType<Element>();
}

public class NavigationPage : Page
{
    readonly List<Page> stack = [];

    public NavigationPage(Page root) => PushAsync(root);

    public Page CurrentPage => stack[^1];

    /// <summary>
    /// Pushes at once with no animation and raises Loaded immediately, whereas MAUI raises Loaded
    /// once the page's platform view is attached.
    /// </summary>
    public Task PushAsync(Page page)
    {
        stack.Add(page);
        page.SendLoaded();
        return Task.CompletedTask;
    }

    public Task<Page> PopAsync(bool animated = true)
    {
        var page = CurrentPage;
        stack.RemoveAt(stack.Count - 1);
        return Task.FromResult(page);
    }

    protected override bool OnBackButtonPressed()
    {
        if (CurrentPage.SendBackButtonPressed())
            return true;
        if (stack.Count < 2)
            return false;
        PopAsync();
        return true;
    }
}

record Alert(string Title, string Message, string Accept, string Cancel)
{
    public TaskCompletionSource<bool> Answer { get; } = new();
}

public class Application : Element
{
    internal Alert Alert;

    public Application() => Current = this;

    public static Application Current { get; private set; }

    public ResourceDictionary Resources { get; set; } = new();

    public Page MainPage { get; set; }
}

public class ResourceDictionary : Dictionary<string, object> { }

[ContentProperty(nameof(Setters))]
public class Style
{
    public string TargetType { get; set; }
    public List<Setter> Setters { get; } = [];
}

public class Setter
{
    public string Property { get; set; }
    public object Value { get; set; }
}

public enum BindingMode { Default, OneWay, TwoWay }

public class Binding
{
    public string Path { get; set; } = ".";
    public BindingMode Mode { get; set; }
    public object Source { get; set; }
    public IValueConverter Converter { get; set; }
}

public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

public class Command(Action<object> execute) : ICommand
{
    public Command(Action execute) : this(_ => execute()) { }

    /// <summary>
    /// Handlers are dropped and CanExecute is always true, unlike MAUI's Command, which can take a
    /// can-execute function and raise CanExecuteChanged.
    /// </summary>
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => execute(parameter);
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ContentPropertyAttribute(string name) : Attribute
{
    public string Name => name;
}
