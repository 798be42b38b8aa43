/*
 * Holds machine and license serial numbers, authorization and hardware-change flags, and
 * application and database version strings as settable properties.
 */
namespace Com._welnoza.ClientWeb.Models
{
    public class SoftwareLicenseModel
    {
        public string HarewareMachineSn { get; set; }
        public string MachineSn { get; set; }
        public string LicenseSn { get; set; }
        public bool IsAuthorized { get; set; }
        public bool HardwareChanged { get; set; }

        public string ApplicationVersion { get; set; }
        public string DatabaseVersion { get; set; }
    }
}
