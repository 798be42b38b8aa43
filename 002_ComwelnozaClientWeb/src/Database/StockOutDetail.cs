/*
 * One line of a stock-out record, giving a material and its quantity and linked to the parent
 * through StockOutId.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class StockOutDetail
    {
        public int Id { get; set; }
        public int StockOutId { get; set; }
        public int MaterialId { get; set; }
        /// <summary>
        /// Number is a decimal, so quantities need not be whole.
        /// </summary>
        public decimal Number { get; set; }
        public string Memo { get; set; }
    
        public virtual Material Material { get; set; }
        public virtual StockOut StockOut { get; set; }
    }
}
