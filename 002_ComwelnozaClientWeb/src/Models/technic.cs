namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 材料的一项工艺及其价格（订单页选择工艺用）
    /// </summary>
    public class technic
    {
        public technic(int id, string name, decimal price, decimal cost)
        {
            Id = id;
            Name = name;
            Price = price;
            Cost = cost;
        }

        /// <summary>
        /// 材料工艺ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 工艺名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 工艺售价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 工艺成本
        /// </summary>
        public decimal Cost { get; set; }
    }
}
