using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers.FilterHandles
{
    /// <summary>The values the filter drop-down lists post for account types, to-do states and material states.</summary>
    public static class DataFilters
    {
        public static readonly string _AccountItemType1 = AccountTitleType.In.ToString();
        public static readonly string _AccountItemType2 = AccountTitleType.Out.ToString();

        public static readonly string _ToDoStatus1 = ((int)ToDoStatus.待办).ToString();
        public static readonly string _ToDoStatus2 = ((int)ToDoStatus.已完结).ToString();
        public static readonly string _ToDoStatus3 = ((int)ToDoStatus.已过期).ToString();

        // The material list reads 1 as active and any other value as inactive.
        public const string _MaterialStatusKey1 = "1";
        public const string _MaterialStatusName1 = "启用";
        public const string _MaterialStatusKey2 = "0";
        public const string _MaterialStatusName2 = "停用";
    }
}
