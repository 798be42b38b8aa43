/*
 * Generic four-field item whose field types the caller picks. Unset properties keep their type
 * defaults.
 */
namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 带类型的下拉/列表项：编号、名称、是否主要、电话（如客户联系人列表）
    /// </summary>
    public class SimpleItemList<TId, TName, TIsMain, TPhone>
    {
        public TId Id { get; set; }

        public TName Name { get; set; }

        public TIsMain IsMain { get; set; }

        public TPhone Phone { get; set; }
    }
}
