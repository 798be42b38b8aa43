/*
 * Entity Framework entity for a role group, keyed by its string number and linked to many
 * permissions.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using Com._welnoza.ClientWeb.Models.enums;


namespace Com._welnoza.ClientWeb.Database {
	/// <summary>
	/// 角色组
	/// </summary>
	public class RoleGroup
	{
		public RoleGroup () {
		    // Starts with an empty set so that permissions can be added before any load without a
		    // null check.
		    this.Permission = new HashSet<Permission>();
		}
		
		/// <summary>
		/// 角色组编号
		/// </summary>
		[Key]
		public string RoleGroupNo { get; set; }
	    
	    /// <summary>
	    /// 角色组名称
	    /// </summary>
		public string RoleGroupName { get; set; }
	
	    public virtual ICollection<Permission> Permission { get; set; }
	}
}
