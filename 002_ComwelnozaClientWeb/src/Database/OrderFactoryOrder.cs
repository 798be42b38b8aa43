namespace Com._welnoza.ClientWeb.Database
{
    /// <summary>
    /// 订单外发单关联
    /// </summary>
    public class OrderFactoryOrder
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 外发单编号
        /// </summary>
        public string FactoryOrderNo { get; set; }

        /// <summary>
        /// Factory order reached by FactoryOrderNo; this row is a link record between orders and
        /// factory orders, so each pairing is a separate row.
        /// </summary>
        public virtual FactoryOrder FactoryOrder { get; set; }

        /// <summary>
        /// Customer order reached by OrderNo; both ends are matched on string numbers, not integer
        /// keys.
        /// </summary>
        public virtual Order Order { get; set; }
    }
}
