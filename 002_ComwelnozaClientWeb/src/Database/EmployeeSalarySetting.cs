/*
 * Stores one employee setting as a SettingName and a text SettingValue under an integer
 * SettingType, linked to its Employee by EmployeeId.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class EmployeeSalarySetting
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public int SettingType { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    
        public virtual Employee Employee { get; set; }
    }
}
