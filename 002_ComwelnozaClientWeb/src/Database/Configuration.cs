/*
 * Holds one general setting as a name and its string value.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public partial class Configuration
    {
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
