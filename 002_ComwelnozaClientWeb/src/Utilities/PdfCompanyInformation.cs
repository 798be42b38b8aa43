/*
 * Plain data holder for a company's name, logo path, address, phone/fax and post code.
 */
namespace Com._welnoza.ClientWeb.Utilities
{
    public class PdfCompanyInformation
    {
        public string Name { get; set; }
        public string LogoPath { get; set; }
        public string Address { get; set; }
        public string PhoneFax { get; set; }
        public string PostCode { get; set; }
    }
}
