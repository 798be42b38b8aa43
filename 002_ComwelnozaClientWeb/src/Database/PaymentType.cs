/*
 * Names a payment type by its number, with an integer IsSystemReversed field.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class PaymentType
    {
        public int PaymentTypeNo { get; set; }
        public string TypeName { get; set; }
        public int IsSystemReversed { get; set; }
    }
}
