/*
 * Page actions as bit flags; each value is a distinct power of two, so several combine with |, for
 * example 2 | 4 = 6, and are tested with HasFlag or &.
 */
using System;

namespace Com._welnoza.ClientWeb.Models.enums
{
    /// <summary>
    /// 页面操作权限（可组合的标志位）；DCPU3oHFGC 为不含任何操作的默认值
    /// </summary>
    [Flags]
    public enum PermissionAction
    {
        /// <summary>
        /// Zero has no bits set, so HasFlag with it is always true.
        /// </summary>
        DCPU3oHFGC = 0,
        有Bl上1GaI4 = 1,
        查看c5rXEBq = 2,
        新增IkunnT = 4,
        修改Ib0yaDb = 8,
        删除xuM6OUw = 16,
        有EuYmow1 = 32,
        技术BJv5VHX = 64,
        材料UrnIZ5Y = 128,
        库存管理 = 256
    }
}
