namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 登入客戶入口的客戶 (Session[BaseController.PORTAL_LOGIN_USER])
    /// </summary>
    public class PortalUser
    {
        /// <summary>
        /// 客戶編號
        /// </summary>
        public int CustomerNo { get; set; }

        /// <summary>
        /// 客戶名稱
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 登入帳號
        /// </summary>
        public string LoginId { get; set; }

        /// <summary>
        /// 登入者名稱 (寫入訂單建立者與訂單日誌)
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// 本公司名稱
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 本公司電話
        /// </summary>
        public string CompanyPhone { get; set; }
    }
}
