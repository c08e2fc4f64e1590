// Stand-in for MAUI's XAML loader: makes the elements of a page's XAML at run time, sets attributes
// (typed where the stand-in has the property, else kept as a value), property elements, content, events,
// {Binding}, {StaticResource} and {x:Reference}.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Maui.Controls.Xaml;

public static class Extensions
{
    public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml) where TXaml : Element
    {
        new Loader(view).Fill(view, XElement.Parse(xaml));
        return view;
    }
}

public class XamlParseException(string message) : Exception(message);

class Loader(Element root)
{
    const string X = "http://schemas.microsoft.com/winfx/2009/xaml";

    object Create(XElement element)
    {
        if (element.Name.LocalName == nameof(DataTemplate))
            return new DataTemplate(() => Create(element.Elements().Single()));
        var ns = element.Name.NamespaceName;
        // Any element whose namespace is not clr-namespace is looked up in
        // Microsoft.Maui.Controls, unlike MAUI, which resolves the XML namespace through its xmlns
        // mappings.
        var name = (ns.StartsWith("clr-namespace:") ? ns[14..].Split(';')[0] : "Microsoft.Maui.Controls") + "." + element.Name.LocalName;
        var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new XamlParseException($"Type {name} not found");
        var created = Activator.CreateInstance(type);
        Fill(created, element);
        return created;
    }

    public void Fill(object target, XElement element)
    {
        if (element.Attribute(XName.Get("Name", X)) is { } name)
            root.Names[name.Value] = target;
        foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName != X))
        {
            var property = attribute.Name.LocalName;
            var value = attribute.Value.StartsWith('{') ? Markup(attribute.Value) : attribute.Value;
            if (target.GetType().GetEvent(property) is { } handler)
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, attribute.Value));
            else if (value is Binding binding)
                ((BindableObject)target).SetBinding(property, binding);
            else
                SetValue(target, property, value);
        }
        foreach (var child in element.Elements())
        {
            var parts = child.Name.LocalName.Split('.');
            if (parts.Length == 2)
                foreach (var value in child.Elements())
                    Add(target, parts[1], Create(value));
            else if (target is IDictionary dictionary)
                dictionary[child.Attribute(XName.Get("Key", X)).Value] = Create(child);
            else
                Add(target, target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name, Create(child));
        }
    }

    static void Add(object target, string property, object value)
    {
        if (target.GetType().GetProperty(property)?.GetValue(target) is IList list)
            list.Add(value);
        else
            SetValue(target, property, value);
    }

    internal static void SetValue(object target, string property, object value)
    {
        var info = target.GetType().GetProperty(property);
        if (info?.CanWrite == true)
            info.SetValue(target, Convert(value, info.PropertyType));
        else if (target is BindableObject bindable)
            bindable.Set(value, property);
    }

    internal static object Convert(object value, Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (value == null || type.IsInstanceOfType(value))
            return value;
        if (type.IsEnum)
            return Enum.Parse(type, value.ToString());
        // Attribute text is turned into the property's type by Convert.ChangeType, with no type
        // converters, unlike MAUI, which parses text such as colors and thicknesses through
        // converters.
        return type == typeof(string) ? value.ToString() : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    object Markup(string text)
    {
        var body = text.Trim()[1..^1].Trim();
        var space = body.IndexOf(' ');
        var kind = space < 0 ? body : body[..space];
        var rest = space < 0 ? "" : body[(space + 1)..].Trim();
        switch (kind)
        {
            case "StaticResource":
                // Looks only in the application's resources, unlike MAUI, which first searches the
                // resources of the element and its parents.
                return Application.Current.Resources.TryGetValue(rest, out var resource)
                    ? resource : throw new XamlParseException($"StaticResource not found for key {rest}");
            case "x:Reference":
                return root.Names[rest];
            case "Binding":
                var binding = new Binding();
                foreach (var argument in Split(rest))
                {
                    var equals = argument.IndexOf('=');
                    if (equals < 0)
                    {
                        binding.Path = argument;
                        continue;
                    }
                    var value = argument[(equals + 1)..].Trim();
                    SetValue(binding, argument[..equals].Trim(), value.StartsWith('{') ? Markup(value) : value);
                }
                return binding;
        }
        // Only StaticResource, x:Reference and Binding are known here, and others such as x:Static
        // and DynamicResource throw; MAUI also handles those.
        throw new XamlParseException($"Markup extension {kind} not known");
    }

    static IEnumerable<string> Split(string text)
    {
        int depth = 0, start = 0;
        for (var i = 0; i <= text.Length; i++)
        {
            if (i == text.Length || (text[i] == ',' && depth == 0))
            {
                if (i > start)
                    yield return text[start..i].Trim();
                start = i + 1;
            }
            else if (text[i] == '{')
                depth++;
            else if (text[i] == '}')
                depth--;
        }
    }
}
