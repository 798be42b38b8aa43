/*
 * Holds one company's configuration as plain auto-properties, with no methods, validation or
 * cross-property logic. The settings cover report and document header text and logos, empty-row
 * padding for delivery, order and install printouts, which columns appear on printed statements,
 * print font and margin strings, list paging and totals, workflow display and performance
 * calculation. Several settings come as a flag plus a count, such as PrintDeliveryEmptyRow with
 * PrintDeliveryEmptyRowNumber. The class does not tie each pair together, so a count can hold a
 * value while its flag is false, and readers must check both. The only namespace import supplies
 * List<string> for the delivery bottom-text list.
 */
using System.Collections.Generic;
namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// The class declares no constructor and no property initializers. A new instance therefore
    /// starts with every bool false, every int 0, the float 0 and every string and the list null.
    /// Code that reads a setting before it has been loaded or assigned gets these defaults. For
    /// example, PageSize reads 0 and PrintInstallMethod reads 0, which its own comment maps to unit
    /// prices for all orders. Callers should check strings and the list for null before using them.
    /// </summary>
    public class CompanySetting
    {
        #region 打印配置
        /// <summary>获取或设置导出报表上的企业名称</summary>
        public string CompanyNameOnReport { get; set; }
        /// <summary>获取或设置导出报表上的企业电话传真</summary>
        public string PhoneFaxOnReport { get; set; }
       	/// <summary>废弃！获取或设置导出报表上的企业地址</summary>
        public string AddressOnReport { get; set; }

       	/// <summary>获取或设置导出报表上的企业邮编</summary>
         public string PostCodeOnReport { get; set; }
       	/// <summary>获取或设置导出报表上的企业Logo</summary>
        public string LogoOnReport { get; set; }
        #endregion
        //2017.05.15发货单控制

        /// <summary>
        /// 是否按照邮件接收工作流通知
        /// </summary>
        public bool ReceiveNoticeByMail { get; set; }

        /// <summary>获取或设置发货单是否打印补充空行</summary>
        public bool PrintDeliveryEmptyRow { get; set; }

        /// <summary>获取或设置发货单打印列表补充空行数目</summary>
        public int PrintDeliveryEmptyRowNumber { get; set; }

        //2017.05.15订单控制
        /// <summary>获取或设置订单是否打印补充空行</summary>
        public bool PrintOrderEmptyRow { get; set; }

        /// <summary>获取或设置订单打印列表补充空行数目</summary>
        public int PrintOrderEmptyRowNumber { get; set; }

        /// <summary>获取或设置列表每页显示的行数</summary>
        public int PageSize { get; set; }
        
        /// <summary>废弃！无型规格订单是否启用</summary>
        public bool EnableStandarOrder { get; set; }
        
        /// <summary>废弃！简易规格订单是否启用</summary>
        public bool EnableSimpleOrder { get; set; }
        
        /// <summary>废弃！无型规格加工订单是否启用</summary>
        public bool EnableStandarFactoryOrder { get; set; }
       
        /// <summary>废弃！简易规格加工订单是否启用</summary>
        public bool EnableSimpleFactoryOrder { get; set; }

        /// <summary>
        /// 订单编辑模式
        /// </summary>
        public int OrderEditDefaultModel { get; set; }


        /// <summary>废弃！1显示成套产品，2显示利润单价</summary>
        public int PrintDeliveryMethod { get; set; }

        /// <summary>废弃！1显示成套产品，2显示利润单价</summary>
        public int PrintOrderMethod { get; set; }

        /// <summary>获取或设置单据上的企业Logo显示</summary>
        public string ImgOnDeliveryPrint { get; set; }

        /// <summary>获取或设置单据上的企业Logo显示</summary>
        public string ImgOnOrderPrint { get; set; }


        /// <summary>获取或设置是否在对账查询打印减库存</summary> 
        public bool DeductStock { get; set; }

        /// <summary>获取或设置是否在对账查询打印库存小于0减库存</summary>
        public bool DeductStockLessThenZero { get; set; }

        /// <summary>获取或设置是否在对账查询打印发货订单号</summary>
        public bool PrintDeliveryOrderNo { get; set; }

        /// <summary>获取或设置是否在对账查询打印发货物料编号</summary>
        public bool PrintDeliveryMaterial { get; set; }

        /// <summary>获取或设置是否在对账查询打印发货单位</summary>
        public bool PrintDeliveryUnit { get; set; }

        /// <summary>获取或设置是否在对账查询打印发货备注/规格详解Lockup</summary>
        public bool PrintDeliveryMemo { get; set; }

        /// <summary>获取或设置是否在对账查询打印发货订单备注</summary>
        public bool PrintDeliveryOrderMemo { get; set; }

        /// <summary>获取或设置是否在对账查询打印发货类别</summary>
        public bool PrintDeliveryCategory { get; set; }

        /// <summary>获取或设置是否在对账查询显示个人联系信息</summary>
        public bool PrintDeliveryShowPersonalPhone { get; set; }

        /// <summary>获取或设置是否在对账查询显示发货交易日期</summary>
        public bool PrintDeliveryTransactionDate { get; set; }

        /// <summary>获取或设置是否在对账查询显示发货单详情</summary>
        public bool PrintDeliveryDetail { get; set; }


        /// <summary>获取或设置是否在对账查询打印订单编号</summary>
        public bool PrintOrderOrderNo { get; set; }

        /// <summary>获取或设置是否在对账查询打印订单物料编号</summary>
        public bool PrintOrderMaterial { get; set; }

        /// <summary>获取或设置是否在对账查询打印订单单位</summary>
        public bool PrintOrderUnit { get; set; }

        /// <summary>获取或设置是否在对账查询打印订单备注/规格详解Lockup</summary>
        public bool PrintOrderMemo { get; set; }

        /// <summary>获取或设置是否在对账查询打印订单订单备注</summary>
        public bool PrintOrderOrderMemo { get; set; }

        /// <summary>获取或设置是否在对账查询打印订单类别</summary>
        public bool PrintOrderCategory { get; set; }


        /// <summary>获取或设置是否在对账查询打印安装订单号</summary>
        public bool PrintInstallOrderNo { get; set; }

        /// <summary>获取或设置是否在对账查询打印安装物料号</summary>
        public bool PrintInstallMaterial { get; set; }

        /// <summary>获取或设置是否在对账查询打印安装单位</summary>
        public bool PrintInstallUnit { get; set; }

        /// <summary>获取或设置是否在对账查询打印安装订单备注/规格详解Memo</summary>
        public bool PrintInstallMemo { get; set; }

        /// <summary>获取或设置是否在对账查询打印安装订单备注</summary>
        public bool PrintInstallOrderMemo { get; set; }

        /// <summary>获取或设置是否在对账查询打印安装类别，显示供应商成本价</summary>
        public bool PrintInstallCategory { get; set; }

        /// <summary>获取或设置是否在对账查询打印补充空行</summary>
        public bool PrintInstallEmptyRow { get; set; }

        /// <summary>获取或设置是否在对账查询打印列表补充空行数目</summary>
        public int PrintInstallEmptyRowNumber { get; set; }

        /// <summary>
        /// 获取或设置安装清单打印的时候的数据类型
        /// 0为全部订单显示批价单价
        /// 1为加工订单安装订单，两种类型结合打印
        /// 非以上两种值显示方式同2
        /// </summary>
        public int PrintInstallMethod { get; set; }
        /// <summary>废弃！获取或设置是否在对账查询打印补充空行显示图片</summary>
        public string ImgOnInstallPrint { get; set; }

        /// <summary>
        /// 打印相关设置
        /// </summary>
        /// <summary>获取或设置打印字体大小</summary>
        public string PrintCommonFontSize { get; set; }

        /// <summary>获取或设置打印单据间距</summary>
        public string PrintCommonMargin { get; set; }

        /// <summary>获取或设置打印单据间距CSS长表达式</summary>
        public string PrintCommonMarginCss { get; set; }

        /// <summary>获取或设置打印单据字体名称</summary>
        public string PrintCommonFontName { get; set; }


        /// <summary>
        /// 简单规格订单是否启用批价档
        /// </summary>
        public bool ShowSimpleFactoryItem { get; set; }

        /// <summary>
        /// 右方格规格是否启用批价档
        /// </summary>
        public bool ShowRightFactoryItem { get; set; }

        /// <summary>
        /// WidthUnit is a free-form string with no documentation, default or allowed set of values
        /// in this class. It stays null until assigned. Any unit handling depends entirely on the
        /// code that reads it, so check those readers before changing how it is stored or filled.
        /// </summary>
        public string WidthUnit { get; set; }

        #region 系统设置
        /// <summary>
        /// 是否显示客户类别设置
        /// </summary>
        public bool ShowCustomerCategory { get; set; }
        #endregion


        /// <summary>
        /// The single delivery bottom-text string is stored apart from the list on the next line.
        /// Nothing here derives one from the other or keeps them consistent, so assigning this
        /// string leaves the list unchanged. Code that fills or prints the bottom text must decide
        /// which of the two it uses.
        /// </summary>
        public string PrintDeliveryBottomText { get; set; }
        /// <summary>
        /// The list is null until a caller assigns an instance, so calling Add on a fresh
        /// CompanySetting throws a NullReferenceException. An empty list and a null list are
        /// distinct states here, and readers may need to treat both as "no bottom text."
        /// </summary>
        public List<string> PrintDeliveryBottomTextList { get; set; }


        /// <summary>获取或设置是否显示签收列</summary>
        public bool EnableWorkFlow { get; set; }

        /// <summary>获取或设置是否在列表中显示单据总价</summary>
        public bool ShowOrderTotalAmount { get; set; }

        /// <summary>是否在列表中显示单据交期</summary>
        public bool ShowOrderDueDay { get; set; }

        /// <summary>
        /// 非简单加工订单绩效计算类别
        /// 1是按销售额绩效计算
        /// 需要获取Ratio属性
        /// 2是按照产量绩效计算
        /// </summary>
        public int PerformanceCalculationType { get; set; }

        /// <summary>
        /// The ratio has no range check or default beyond 0. Going by the comment on
        /// PerformanceCalculationType, it matters only when that type is 1. Because it is a float,
        /// a value such as 0.1 is stored as the nearest binary fraction rather than exactly.
        /// Results computed from it can therefore show small rounding differences unless the
        /// consumer rounds them.
        /// </summary>
        public float PerformanceCalculationRatio { get; set; }

    }
    


}
