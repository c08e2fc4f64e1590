/*
 * Plain data shapes with no behaviour: three request objects, each holding the fields of one query
 * (a name, search filters or a ticket id), and reply types that nest a person's tickets and each
 * ticket's check-in results. Reply properties use lowercase names that match camel-cased JSON keys
 * without renaming attributes, and checkins is the only list that may be null.
 */
namespace DraleRen.Maui.Classes.MainObjects
{
    public class LoginObj
    {
        public string? Name { get; set; }
    }

    public class SearchObj
    {
        public string? Name { get; set; }
        public string? PersonalId { get; set; }
        public string? Email { get; set; }
    }

    public class CheckinObj
    {
        public string? UniqueId { get; set; }
    }

    public class SearchResponce
    {
        public string name { get; set; } = string.Empty;
        public string personalId { get; set; } = string.Empty;
        public string email { get; set; } = string.Empty;
        public List<TicketsResponce> tickets { get; set; } = new();
    }

    public class TicketsResponce
    {
        public string uniqueId { get; set; } = string.Empty;
        public List<CheckinEntry>? checkins { get; set; }
    }

    public class CheckinEntry
    {
        public bool success { get; set; }
        public string? message { get; set; }
    }

    public class CheckinResponse
    {
        public SearchResponce user { get; set; } = new();
        public CheckinEntry? lastCheckin { get; set; }
    }
}
