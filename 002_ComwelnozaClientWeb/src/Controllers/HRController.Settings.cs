/*
 * Gathers the controller's private string constants in one place: a separator for permission
 * number lists, the hyphen found in GUID text, and seven system setting names read for
 * new-employee salary defaults.
 */
namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 新建员工时用到的分隔符及默认薪资设置项名称
    /// </summary>
    public partial class HRController
    {
        /// <summary>
        /// 权限编号之间的分隔符（User.Permissions）
        /// </summary>
        private const string INTEGER_ARRAY_SEPARATOR = ",";

        /// <summary>
        /// GUID 中的连字符
        /// </summary>
        private const string CHAR_CENTER_LINE = "-";

        /// <summary>
        /// 新员工薪资设置的默认值所在的系统设置项（SystemSetting.SettingName，取 SettingValue2）
        /// </summary>
        private const string SYSTEM_SETTING_CAO_LAO = "养老保险";
        /// <summary>
        /// The six insurance names here are spelled exactly like the SalaryInsuranceType members
        /// that FormatInsurance switches on, while the tax base name has no matching member there.
        /// </summary>
        private const string SYSTEM_SETTING_HOUSE_FUND = "公积金";
        private const string SYSTEM_SETTING_YI_LIAO = "医疗保险";
        private const string SYSTEM_SETTING_SHENG_YU = "生育保险";
        private const string SYSTEM_SETTING_GONG_SHANG = "工伤保险";
        private const string SYSTEM_SETTING_SHI_YE = "失业保险";
        private const string SYSTEM_SETTING_TAX_BASE = "个税起征点";
    }
}
