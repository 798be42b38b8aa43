/*
 * Names a material category, with an active flag, creator, creation time and category number, and
 * lists the materials that belong to it.
 */
using System;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Database
{
    public class MaterialCategory
    {
        /// <summary>
        /// Material starts as an empty set, so a new category can take materials without a null
        /// check.
        /// </summary>
        public MaterialCategory()
        {
            this.Material = new HashSet<Material>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreateTime { get; set; }
        public string CategoryNumber { get; set; }

        public virtual ICollection<Material> Material { get; set; }
    }
}
