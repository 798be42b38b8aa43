/*
 * Holds one calendar entry: a type, a date string, a count and item text.
 */
namespace Com._welnoza.ClientWeb.Models
{
    public class ToDoCalendar
    {
        public int type { get; set; }
        public string date { get; set; }
        public int number { get; set; }
        public string items { get; set; }
    }
}
