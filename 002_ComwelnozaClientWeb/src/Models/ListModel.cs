/*
 * Bundles order status and payment type records from the database layer into one object.
 */
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    public class ListModel
    {
        public List<OrderStatus> OrderStatus { get; set; }
        public List<PaymentType> PaymentTypes { get; set; }
    }
}
