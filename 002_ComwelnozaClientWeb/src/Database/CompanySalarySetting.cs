/*
 * Holds one salary setting as an integer type code and a string value.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public partial class CompanySalarySetting
    {
        public int Id { get; set; }
        public int SettingType { get; set; }
        public string SettingValue { get; set; }
    }
}
