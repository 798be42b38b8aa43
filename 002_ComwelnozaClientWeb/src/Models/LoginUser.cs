using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    public class LoginUser
    {
        public int UserId { get; set; }

        public string GUID { get; set; }

        public string UserName { get; set; }

        public string Permissions { get; set; }

        public string AccountExpiredMessage { get; set; }

        /// <summary>
        /// Holds permissions as a list alongside the Permissions string; nothing here keeps the two
        /// consistent.
        /// </summary>
        public List<string> PermissionList { get; set; }

        public bool MustChangePassword { get; set; }
        
        public string CompanyName { get; set; }

        public int PageSize { get; set; }
        
        /// <summary>
        /// 启用标准单
        /// </summary>
        public bool EnableStandarOrder { get; set; }
        
        /// <summary>
        /// 启用简易单
        /// </summary>
        public bool EnableSimpleOrder { get; set; }
        
        /// <summary>
        /// 启用标准制令单
        /// </summary>
        public bool EnableStandarFactoryOrder { get; set; }
        
        /// <summary>
        /// 启用简易制令单
        /// </summary>
        public bool EnableSimpleFactoryOrder { get; set; }
        
        /// <summary>
        /// 打印配送单默认打印方式 1：直接打印 2：套打  3：都打
        /// </summary>
        public int PrintDeliveryMethod { get; set; }
        
        /// <summary>
        /// 打印报价单默认打印方式 1：直接打印 2：套打  3：都打
        /// </summary>
        public int PrintOrderMethod { get; set; }
        
        /// <summary>
        /// 打印安装单默认打印方式 1：直接打印 2：套打  3：都打
        /// </summary>
        public int PrintInstallMethod { get; set; }
        
        /// <summary>
        /// 宽度单位, 统一为：厘米，毫米
        /// </summary>
        public string WidthUnit { get; set; }
        
        /// <summary>
        /// 是否经过授权允许使用该软件
        /// </summary>
        public bool SoftwareIsAuthorized { get; set; }

        /// <summary>
        /// 是否显示小票金额
        /// </summary>
        public bool ShowOrderTotalAmount { get; set; }
        
        /// <summary>
        /// Defaults for a fresh login: empty permission list, no forced password change, and 20
        /// rows per page for paged lists.
        /// </summary>
        public LoginUser()
        {
            PermissionList = new List<string>();
            MustChangePassword = false;
            PageSize = 20;
        }
    }
}
