/*
 * Carries a unit price entry as plain strings, so price is neither parsed nor validated here.
 */
namespace Com._welnoza.ClientWeb.Models
{
    public class OrderTemplateUnitPrice
    {
        public string guid { get; set; }
        public string unit { get; set; }
        public string price { get; set; }
        public string valuationType { get; set; }
    }
}
