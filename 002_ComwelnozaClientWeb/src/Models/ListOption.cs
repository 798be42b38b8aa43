/*
 * A plain holder of three strings with no logic; nothing restricts AdditionalValue to the two
 * states.
 */
namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 可勾选的选项：显示文字、值，AdditionalValue 为勾选状态（"On"/"Off"）
    /// </summary>
    public class ListOption
    {
        public string OptionText { get; set; }

        public string OptionValue { get; set; }

        public string AdditionalValue { get; set; }
    }
}
