/*
 * Extends the material technic database entity with a technic display name.
 */
using Com._welnoza.ClientWeb.Database;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class MaterialTechnicInfo : MaterialTechnic
    {
        public string TechnicName { get; set; }
    }
}
