// Stand-in for the Android phone: starts the app the way Android does (the [Application] class, then the
// MainLauncher activity), runs its code on one UI thread that it pumps until the app is idle, prints the
// screen (top page, popups, alert, keyboard) and takes a person's commands: type, tap, scan, back.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using Android.App;
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Mopups.Services;
using ZXing.Net.Maui.Controls;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

namespace DraleRen.Device;

public sealed class Phone : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
    int running;
    Microsoft.Maui.Controls.Application app;

    public Phone(string storageFolder)
    {
        Directory.CreateDirectory(storageFolder);
        FileSystem.AppDataDirectory = storageFolder;
        var idFile = Path.Combine(storageFolder, "android_id");
        if (!File.Exists(idFile))
            File.WriteAllText(idFile, Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
        var types = Assembly.Load("DraleRen.Maui").GetTypes();
        Do(() =>
        {
            var main = (MauiApplication)Activator.CreateInstance(types.Single(t => t.IsDefined(typeof(ApplicationAttribute))),
                IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            main.ContentResolver.Secure[Android.Provider.Settings.Secure.AndroidId] = File.ReadAllText(idFile);
            main.OnCreate();
            ((Activity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true))).Launch();
            app = main.Application;
        });
    }

    NavigationPage Navigation => (NavigationPage)app.MainPage;

    // The topmost layer: the last popup opened, else the page on top.
    Element Top => MopupService.Instance.PopupStack.LastOrDefault() ?? (Element)Navigation.CurrentPage;

    /// <summary>
    /// Posted callbacks run only while Do pumps this queue, unlike Android's UI thread, whose
    /// message loop keeps running between user actions. Work still queued when Do returns waits for
    /// the next command.
    /// </summary>
    public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

    public override void OperationStarted() => Interlocked.Increment(ref running);

    public override void OperationCompleted() => Interlocked.Decrement(ref running);

    public string Run(string command)
    {
        var verb = command.Split(' ')[0];
        var rest = command[verb.Length..].Trim();
        Do(verb switch
        {
            "type" => () => Type(rest),
            "tap" => () => Tap(rest),
            "scan" => () => All<CameraBarcodeReaderView>(Navigation.CurrentPage).FirstOrDefault()?.Detect(rest),
            "back" => () => Navigation.SendBackButtonPressed(),
            _ => throw new ArgumentException("commands: type <placeholder> <text>, tap [text], scan <text>, back, quit")
        });
        return Screen();
    }

    public string Screen()
    {
        var lines = new List<string> { $"== {Navigation.CurrentPage.GetType().Name} ==" };
        Render(Navigation.CurrentPage, lines);
        foreach (var popup in MopupService.Instance.PopupStack)
        {
            lines.Add($"== popup {popup.GetType().Name} ==");
            Render(popup, lines);
        }
        if (app.Alert is { } alert)
            lines.AddRange(["== alert ==", alert.Title, alert.Message, $"({alert.Accept}) ({alert.Cancel})"]);
        if (Platform.CurrentActivity.CurrentFocus != null)
            lines.Add("keyboard");
        return string.Join(Environment.NewLine, lines.Where(line => line != ""));
    }

    void Do(Action action)
    {
        var previous = Current;
        SetSynchronizationContext(this);
        try
        {
            action();
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline)
                if (queue.TryTake(out var work, 20))
                    work.Callback(work.State);
                else if (running == 0 || app.Alert != null)
                    return;
            // A real device never gives up on a busy app; here 30 seconds without going idle
            // throws.
            throw new TimeoutException("the app is still busy after 30 seconds");
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }

    void Type(string rest)
    {
        var entry = All<Entry>(Top).FirstOrDefault(e => rest == e.Placeholder || rest.StartsWith(e.Placeholder + " "))
            ?? throw new ArgumentException($"no entry shows \"{rest}\"");
        entry.Text = rest[entry.Placeholder.Length..].TrimStart();
        // Typing sets the whole text in one step, with no per-key events, and marks a new view as
        // focused, so the screen shows the keyboard.
        Platform.CurrentActivity.CurrentFocus = new Android.Views.View(Platform.CurrentActivity);
    }

    void Tap(string text)
    {
        if (app.Alert is { } alert)
        {
            if (text != alert.Accept && text != alert.Cancel)
                throw new ArgumentException($"the alert shows no \"{text}\"");
            app.Alert = null;
            alert.Answer.SetResult(text == alert.Accept);
        }
        else if (text == "")
        {
            if (((ContentPage)Navigation.CurrentPage).Content is { } content)
                Fire(content);
        }
        else
            Fire(Tappable(Top, text) ?? throw new ArgumentException($"nothing to tap shows \"{text}\""));
    }

    static void Fire(Element element)
    {
        if (element is Button button)
            button.SendClicked();
        else
            foreach (var tap in ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped((View)element);
    }

    // The innermost tappable element on top: a button with that text, or a view with a tap gesture whose text,
    // image or list item shows it.
    static Element Tappable(Element element, string text)
    {
        if (element is VisualElement { IsVisible: false })
            return null;
        foreach (var child in element.LogicalChildren.Reverse())
            if (Tappable(child, text) is { } found)
                return found;
        return element is Button button && button.Text == text
            || element is View view && view.GestureRecognizers.Count > 0 && Lines(view).Any(line => line.Contains(text)) ? element : null;
    }

    static IEnumerable<T> All<T>(Element element) => element is VisualElement { IsVisible: false }
        ? [] : new[] { element }.OfType<T>().Concat(element.LogicalChildren.SelectMany(All<T>));

    static List<string> Lines(Element element)
    {
        var lines = new List<string>();
        Render(element, lines);
        return lines;
    }

    static void Render(Element element, List<string> lines)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        var line = element switch
        {
            Label label => label.Text,
            Entry entry => $"[{entry.Placeholder}: {entry.Text}]",
            Button button => $"({button.Text})",
            Image image => $"<{image.Source}>",
            CameraBarcodeReaderView camera => $"camera, torch {(camera.IsTorchOn ? "on" : "off")}",
            _ => null
        };
        if (!string.IsNullOrEmpty(line))
            lines.Add(line);
        foreach (var child in element.LogicalChildren)
            if (element is CollectionView)
                lines.Add(string.Join(" ", Lines(child)));
            else
                Render(child, lines);
    }
}
