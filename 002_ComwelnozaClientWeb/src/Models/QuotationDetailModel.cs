/*
 * Declares a model class that has no members of its own.
 */
namespace Com._welnoza.ClientWeb.Models
{
    public class QuotationDetailModel
    {
    }
}
