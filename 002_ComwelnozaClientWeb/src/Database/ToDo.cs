/*
 * Represents one to-do item with a title, memo, status, execution and creation times, owned by a
 * user.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
    public partial class ToDo
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// UserId and User describe the same owner; nothing here keeps them in step.
        /// </summary>
        public int UserId { get; set; }
        public int Status { get; set; }
        public System.DateTime ExecuteDate { get; set; }
        public System.DateTime CreateTime { get; set; }
        public virtual User User { get; set; }
    }
}
