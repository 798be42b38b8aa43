/*
 * Holds one template string with its creation date and creator, plus the factory orders that refer
 * to it.
 */
using System;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Database
{
    public class FactoryTemplate
    {
        /// <summary>
        /// FactoryOrder starts as an empty set, so a new template can take orders without a null
        /// check.
        /// </summary>
        public FactoryTemplate()
        {
            this.FactoryOrder = new HashSet<FactoryOrder>();
        }
        public int Id { get; set; }
        public string Template { get; set; }
        public System.DateTime CreateDate { get; set; }
        public string Creator { get; set; }

        public virtual ICollection<FactoryOrder> FactoryOrder { get; set; }
    }
}
