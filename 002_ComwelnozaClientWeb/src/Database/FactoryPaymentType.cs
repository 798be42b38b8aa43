/*
 * Plain data shape for a factory payment type record, without behaviour.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class FactoryPaymentType
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
        public int IsSystemReserved { get; set; }
    }
}
