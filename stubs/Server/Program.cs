// Stand-in for the event check-in server that the app logs in to: a minimal API over attendees.json
// (operators; attendees with their tickets), with the check-ins kept in memory. Every request is
// {"Value": {...}}, every reply {"success", "errorMessage", "data"}.
using System.Text.Json;

CheckinServer.Build(args).Run();

public static class CheckinServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        var app = builder.Build();
        var data = JsonSerializer.Deserialize<EventData>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "attendees.json")), JsonSerializerOptions.Web)!;

        app.MapPost("/login/", (Request request) =>
            data.Operators.Contains(request.Value.Name?.Trim(), StringComparer.OrdinalIgnoreCase)
                ? Reply(request.Value.Name) : Refuse($"{request.Value.Name} is not an operator of this event"));

        app.MapPost("/search/", (Request request) =>
        {
            var query = request.Value;
            var found = data.Attendees.Where(a => Matches(a.Name, query.Name, true)
                && Matches(a.PersonalId, query.PersonalId, false) && Matches(a.Email, query.Email, false)).ToList();
            return found.Count > 0 ? Reply(found) : Refuse("No attendee found");
        });

        app.MapPost("/checkin/", (Request request) =>
        {
            var id = request.Value.UniqueId?.Trim();
            var ticket = data.Attendees.SelectMany(a => a.Tickets).FirstOrDefault(t => t.UniqueId.Equals(id, StringComparison.OrdinalIgnoreCase));
            if (ticket == null)
                return Refuse($"Ticket {id} not found");
            var first = ticket.Checkins.FirstOrDefault(c => c.Success);
            var entry = first == null
                ? new Checkin(true, $"Checked in at {DateTime.Now:HH:mm:ss}")
                : new Checkin(false, "Already " + first.Message.ToLowerInvariant());
            ticket.Checkins.Add(entry);
            var user = data.Attendees.First(a => a.Tickets.Contains(ticket));
            return Reply(new { user, lastCheckin = entry }, entry.Success ? null : entry.Message);
        });
        return app;
    }

    static bool Matches(string value, string? wanted, bool part) => string.IsNullOrWhiteSpace(wanted)
        || (part ? value.Contains(wanted.Trim(), StringComparison.OrdinalIgnoreCase) : value.Equals(wanted.Trim(), StringComparison.OrdinalIgnoreCase));

    static IResult Reply(object? data, string? errorMessage = null) => Results.Json(new { success = true, errorMessage, data });

    static IResult Refuse(string errorMessage) => Results.Json(new { success = false, errorMessage, data = (object?)null });
}

record Query(string? Name, string? PersonalId, string? Email, string? UniqueId);

record Request(Query Value);

record Checkin(bool Success, string Message);

class Ticket
{
    public string UniqueId { get; set; } = "";
    public List<Checkin> Checkins { get; set; } = [];
}

class Attendee
{
    public string Name { get; set; } = "";
    public string PersonalId { get; set; } = "";
    public string Email { get; set; } = "";
    public List<Ticket> Tickets { get; set; } = [];
}

class EventData
{
    public List<string> Operators { get; set; } = [];
    public List<Attendee> Attendees { get; set; } = [];
}
