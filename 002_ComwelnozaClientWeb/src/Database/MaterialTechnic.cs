/*
 * Pairs one Material with one Technic by their ids and stores three decimal prices for that
 * pairing.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class MaterialTechnic
    {
        public int Id { get; set; }
        public int MaterialId { get; set; }
        public int TechnicId { get; set; }
        public decimal SailPrice { get; set; }
        public decimal FactoryPrice { get; set; }
        public decimal CostPrice { get; set; }

        /// <summary>
        /// References to the records that MaterialId and TechnicId identify.
        /// </summary>
        public virtual Material Material { get; set; }
        public virtual Technic Technic { get; set; }
    }
}
