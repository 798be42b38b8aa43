/*
 * A text and value pair that EnumHelper fills for binding, and EnumHelper never sets the four
 * Addition fields.
 */
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Common
{
    public class SimpleItemList
    {
        public string ItemValue { get; set; }
        public string ItemText { get; set; }

        public string Addition1 { get; set; }
        public string Addition2 { get; set; }
        public string Addition3 { get; set; }
        public string Addition4 { get; set; }
    }
}
