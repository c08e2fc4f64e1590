/*
 * xUnit tests that steer the app only through Phone text commands (type, tap, scan, back) and
 * check the screen text that each command returns: a page header such as "== HomePage ==",
 * "[Label: value]" fields, "(Label)" buttons and "== popup ..." dialogs. Every test instance owns
 * its own running CheckinServer and temporary storage folder, so check-ins that the server holds
 * in memory never carry over from one test to the next.
 */
using System.Text.RegularExpressions;
using DraleRen.Device;
using DraleRen.Maui.Platforms;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xunit;

// The app keeps static state (Application.Current, SystemResources.OnScanResult, MopupService).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraleRen.Maui.Tests;

// Each test drives the app on a new phone against a fresh check-in server on a free loopback port.
public sealed class AppTests : IDisposable
{
    /// <summary>
    /// Passing --urls with port 0 makes Build skip its fixed 5080 default, so Kestrel picks a free
    /// port instead.
    /// </summary>
    readonly WebApplication server = CheckinServer.Build(["--urls", "http://127.0.0.1:0"]);
    /// <summary>
    /// Serves as the phone's storage; opening a second Phone on the same folder shows what the app
    /// has persisted.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly string url;
    readonly Phone phone;

    public AppTests()
    {
        server.Start();
        // Urls holds the bound address with its real port only after Start has run; Single throws
        // if there is more than one address.
        url = server.Urls.Single();
        phone = new Phone(folder);
    }

    public void Dispose()
    {
        // Dispose is synchronous, so it blocks until the asynchronous shutdown has finished.
        server.DisposeAsync().AsTask().Wait();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// The server trims the name and ignores case when it matches operators, so "Door" and "door"
    /// both log in.
    /// </summary>
    string LogIn(string name = "Door")
    {
        phone.Run("type URL " + url);
        phone.Run("type Name " + name);
        return phone.Run("tap Login");
    }

    /// <summary>
    /// Returns only the last command's screen and drops the earlier outputs; for example, Run("tap
    /// Close", "tap Check in") gives the screen after Check in.
    /// </summary>
    string Run(params string[] commands) => commands.Aggregate("", (_, command) => phone.Run(command));

    [Fact]
    public void StartsOnLoginPage()
    {
        var screen = phone.Screen();
        Assert.StartsWith("== LoginPage ==", screen);
        Assert.Contains("[URL: ]", screen);
        Assert.Contains("[Name: ]", screen);
        Assert.Contains("(Login)", screen);
    }

    [Fact]
    public void TappingTheBackgroundHidesTheKeyboard()
    {
        Assert.EndsWith("keyboard", phone.Run("type URL http://127.0.0.1:5080"));
        Assert.DoesNotContain("keyboard", phone.Run("tap"));
    }

    [Fact]
    public void LogsInOperatorsOnlyAndKeepsTheUrl()
    {
        Assert.DoesNotContain("popup", Run("type URL " + url, "tap Login"));

        var refused = LogIn("Nobody");
        Assert.Contains("== popup CustomAlertPage ==\n<fail>\nNobody is not an operator of this event\n(Close)", refused.ReplaceLineEndings("\n"));
        Assert.DoesNotContain("popup", phone.Run("tap Close"));

        var home = LogIn("door");
        Assert.StartsWith("== HomePage ==", home);
        // A fresh Phone opened on the same folder still shows the URL, which proves the URL is
        // persisted.
        Assert.Contains($"[URL: {url}]", new Phone(folder).Screen());
    }

    [Fact]
    public void LogsOutOnlyWhenConfirmed()
    {
        LogIn();
        Assert.StartsWith("== HomePage ==", phone.Run("back"));
        Assert.Contains("Do you want to log out?", phone.Run("tap Logout"));
        var stayed = phone.Run("tap No");
        Assert.StartsWith("== HomePage ==", stayed);
        Assert.DoesNotContain("alert", stayed);

        var login = Run("tap Logout", "tap Yes");
        Assert.StartsWith("== LoginPage ==", login);
        Assert.Contains("[URL: ]", login);
        Assert.Contains("[Name: ]", login);
        // Logging out also clears the stored URL, not just the visible field.
        Assert.Contains("[URL: ]", new Phone(folder).Screen());
    }

    [Fact]
    public void SearchesByEveryFilledField()
    {
        LogIn();
        Assert.DoesNotContain("popup", phone.Run("tap Search"));

        // Name matches as a case-insensitive substring, so ANNA finds both Anna Berg and Hanna
        // Strand.
        var users = Run("type Name ANNA", "tap Search");
        Assert.StartsWith("== UsersPage ==", users);
        Assert.Contains("Anna Berg 19850312 anna.berg@example.com", users);
        Assert.Contains("Hanna Strand", users);
        Assert.DoesNotContain("Jonas", users);

        var none = Run("tap Back", "type Personal ID 19900704", "tap Search");
        Assert.StartsWith("== HomePage ==", none);
        Assert.Contains("No attendee found", none);
    }

    [Fact]
    public void ChecksInByHandOnce()
    {
        LogIn();
        var tickets = Run("type Email jonas.ek@example.com", "tap Search", "tap Jonas Ek");
        Assert.StartsWith("== TicketsPage ==", tickets);
        Assert.Contains("TKT2003", tickets);
        Assert.StartsWith("== CheckinsPage ==", phone.Run("tap TKT2002"));

        var done = phone.Run("tap Check in");
        Assert.Contains("<success>\nCheckin Successful", done.ReplaceLineEndings("\n"));
        Assert.Matches(@"Checked in at [\d:]+ True", done);

        var again = Run("tap Close", "tap Check in");
        // The server finds the earlier success and replies "Already " plus its message in
        // lowercase, so "Checked in at 14:02:33" becomes "Already checked in at 14:02:33".
        Assert.Contains("<fail>\nCheckin Failed\nAlready checked in at", again.ReplaceLineEndings("\n"));
        Assert.Matches(@"Already checked in at [\d:]+ False", again);

        // Closes the popup, then goes Back three times: from CheckinsPage to TicketsPage, then to
        // UsersPage, then to HomePage.
        Assert.StartsWith("== HomePage ==", Run("tap Close", "tap Back", "tap Back", "tap Back"));
    }

    [Fact]
    public void ChecksInByScanOnceAlsoAfterLoggingInAgain()
    {
        LogIn();
        Assert.Contains("camera, torch off", phone.Run("tap qrcode"));
        Assert.Contains("camera, torch on", phone.Run("tap Flash"));

        var done = phone.Run("scan TKT1002");
        Assert.StartsWith("== CheckinsPage ==", done);
        Assert.Contains("Checkin Successful", done);

        // Lowercase tkt1002 still matches TKT1002 because ticket ids are compared without regard
        // to case, and the server keeps its in-memory check-ins between scans.
        var again = Run("tap Close", "tap Back", "tap qrcode", "scan tkt1002");
        Assert.Contains("Checkin Failed\nAlready checked in", again.ReplaceLineEndings("\n"));

        Run("tap Close", "tap Back", "tap Logout", "tap Yes");
        LogIn();
        var once = Run("tap qrcode", "scan TKT3001");
        // Finding exactly one popup header shows that a single scan is handled only once after
        // logging in again.
        Assert.Single(Regex.Matches(once, "== popup"));
        Assert.Contains("Checkin Successful", once);
        Assert.StartsWith("== HomePage ==", Run("tap Close", "tap Back"));
    }

    [Fact]
    public void ScanRefusesInvalidAndUnknownCodes()
    {
        LogIn();
        var invalid = Run("tap qrcode", "scan !!!");
        Assert.StartsWith("== HomePage ==", invalid);
        Assert.Contains("QR code not valid", invalid);

        // A well-formed but unknown code reaches the server, whose refusal names the ticket.
        Assert.Contains("Ticket NOSUCH1 not found", Run("tap Close", "tap qrcode", "scan NOSUCH1"));
        Assert.StartsWith("== HomePage ==", Run("tap Close", "tap qrcode", "tap Cancel"));
    }

    [Fact]
    public void DeviceIdIsThePhonesAndroidId() =>
        Assert.Equal(File.ReadAllText(Path.Combine(folder, "android_id")), GetDeviceInfo.GetDeviceID());
}
