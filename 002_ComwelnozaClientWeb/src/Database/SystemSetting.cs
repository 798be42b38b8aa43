/*
 * Holds one named setting: a SettingName with up to ten free-form string values and an integer Id,
 * all plain read-write properties with no checks.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public partial class SystemSetting
    {
        public string SettingName { get; set; }
        public string SettingValue1 { get; set; }
        public string SettingValue2 { get; set; }
        public string SettingValue3 { get; set; }
        public string SettingValue4 { get; set; }
        public string SettingValue5 { get; set; }
        public string SettingValue6 { get; set; }
        public string SettingValue7 { get; set; }
        public string SettingValue8 { get; set; }
        public string SettingValue9 { get; set; }
        public string SettingValue10 { get; set; }
        /// <summary>
        /// Id is the only non-string member and reads 0 until assigned.
        /// </summary>
        public int Id { get; set; }
    }
}
