/*
 * Describes a technic by name and memo, linked to any number of MaterialTechnic entries.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System.Collections.Generic;
    
    public partial class Technic
    {
        public Technic()
        {
            // Starts empty so callers can add links without a null check.
            this.MaterialTechnic = new HashSet<MaterialTechnic>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Memo { get; set; }
        public virtual ICollection<MaterialTechnic> MaterialTechnic { get; set; }
    }
}
