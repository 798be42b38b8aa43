/*
 * Holds one company setting as a name and its string value.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public partial class CompanyConfiguration
    {
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
