/*
 * Carries two to-do lists, unprocessed and expired; neither list is created here, so both start
 * null until a caller assigns them.
 */
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class ToDoModel
    {
        /// <summary>
        /// 未处理待办
        /// </summary>
        public List<ToDo> UnProcessedToDos { get; set; }

        /// <summary>
        /// 过期待办
        /// </summary>
        public List<ToDo> ExpiredToDos { get; set; }
    }
}
