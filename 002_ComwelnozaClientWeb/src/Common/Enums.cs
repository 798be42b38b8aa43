/*
 * Defines the integer-backed enumerations that classify employees, orders, payments, partners,
 * stock movements, taxes and salary settings. Every member has an explicit number, so converting
 * between these enums and int depends on those numbers, not on declaration order. Some enums tag
 * their members with DescriptionAttribute, which is why System.ComponentModel is imported. That
 * label is separate from the member name, which is what ToString returns.
 */
using System.ComponentModel;

namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 员工国籍
    /// </summary>
    public enum EmployeeCountry
    {
        /// <summary>
        /// Numbering starts at 1, so an unset EmployeeCountry holds the default 0, which matches no
        /// member. The same holds for every enum here whose lowest member is 1.
        /// </summary>
        中国大陆 = 1,
        港澳台地区 = 2,
        外国 = 3
    }
    /// <summary>
    /// 员工政治面貌
    /// </summary>
    public enum EmployeePoliticsStatus
    {
        群众 = 1,
        党员 = 2,
        其它 = 3,
    }
    /// <summary>
    /// 员工学历
    /// </summary>
    public enum EmployeeQualification
    {
        博士 = 1,
        硕士 = 2,
        本科 = 3,
        大专 = 4,
        高中 = 5,
        初中 = 6,
        其它 = 7,
    }
    /// <summary>
    /// 员工状态
    /// </summary>
    public enum EmployeeStatus
    {
        在职 = 1,
        离职 = 2,
        其它 = 3,
    }
    /// <summary>
    /// 员工婚姻状况
    /// </summary>
    public enum EmployeeMaritalStatus
    {
        未婚 = 1,
        已婚 = 2,
        其它 = 3,
    }
    /// <summary>
    /// 员工工作性质
    /// </summary>
    public enum EmployeeType
    {
        正式员工 = 1,
        试用期员工 = 2,
        实习生 = 3,
        其它 = 4,
    }
    /// <summary>
    /// 员工工资发放状态
    /// </summary>
    public enum EmployeeSalaryStatus
    {
        未发 = 1,
        已发 = 2,
    }
    /// <summary>
    /// 员工民族
    /// </summary>
    public enum EmployeeNationality
    {
        汉族 = 1,
        少数民族 = 2,
        外籍 = 3,
        其它 = 4,
    }
    /// <summary>
    /// 员工紧急联系人关系
    /// </summary>
    public enum EmployeeEmergencyRelation
    {
        配偶 = 1,
        父母 = 2,
        子女 = 3,
        朋友 = 4,
        其它 = 5,
    }
    /// <summary>
    /// 员工账户变更类型
    /// </summary>
    public enum EmployeeLogType
    {
        工资调整 = 1,
        /// <summary>
        /// 其它 is 9 rather than 2, so 2 through 8 are unassigned, and casting any of those numbers
        /// gives a value with no name.
        /// </summary>
        其它 = 9,
    }

    public enum FactoryTemplateType
    {
        客户订单模板 = 1,
        外协订单模板 = 2,
    }

    /// <summary>
    /// 异常类型
    /// </summary>
    public enum ExceptionType
    {
        NoPermission = 1,
        NoEntityFound = 2,
        /// <summary>
        /// Other is set to 99, so 3 through 98 stay free between the specific kinds and this
        /// catch-all.
        /// </summary>
        Other = 99,
    }

    /// <summary>
    /// 邮件发送状态
    /// </summary>
    public enum EmailSendStatus
    {
        SUCCESS = 1,
        FAILED = 2,
    }

    public enum SmsType
    {
        ValidateCode = 1,
    }

    /// <summary>
    /// 公司佣金提成支付状态
    /// </summary>
    public enum CommissionAccountStatus
    {
        正常 = 1,
    }

    /// <summary>
    /// 订单支付状态
    /// </summary>
    public enum OrderPaymentStatus
    {
        /// <summary>
        /// Reading this label needs reflection over the enum field, because ToString gives the
        /// member name. OrderFactoryPaymentStatus and SupplierPaymentStatus use the same three
        /// names and numbers without the attribute.
        /// </summary>
        [Description("未支付")]
        未支付 = 1,
        [Description("部分支付")]
        部分支付 = 2,
        [Description("已支付")]
        已支付 = 3
    }
    /// <summary>
    /// 订单工厂支付状态
    /// </summary>
    public enum OrderFactoryPaymentStatus
    {
        未支付 = 1,
        部分支付 = 2,
        已支付 = 3
    }

    /// <summary>
    /// 公司合作方式
    /// </summary>
    public enum PartnerLevel
    {
        普通 = 1,
    }

    /// <summary>
    /// 公司合作状态
    /// </summary>
    public enum PartnerStatus
    {
        /// <summary>
        /// This enum starts at 0, so a PartnerStatus that is never assigned reads as 待审核.
        /// </summary>
        待审核 = 0,
        已审核 = 1,
        无效 = 2,
        终止合作 = 3,
    }

    /// <summary>
    /// 分润金额结算状态
    /// </summary>
    public enum PartnerPaymentStatus
    {
        /// <summary>
        /// The values run 1, 3, 4, so casting 2 gives a value that matches no member.
        /// </summary>
        未结算 = 1,
        已结算 = 3,
        无需分配 = 4
    }

    /// <summary>
    /// 分润金额结算年份
    /// </summary>
    public enum PartnerPaymentLevel
    {
        第一年 = 1,
        第二年 = 2,
        第三年 = 3
    }

    /// <summary>
    /// 订单计价方式类型
    /// </summary>
    public enum OrderValuationType
    {
        面积 = 1,
        长度 = 2,
        数量 = 3,
        周长 = 4,
    }

    /// <summary>
    /// 公司支付状态
    /// </summary>
    public enum CompanyPaymentStatus
    {
        /// <summary>
        /// 未支付 is 0, so it is the default value of a CompanyPaymentStatus that is never set.
        /// </summary>
        未支付 = 0,
        未确认 = 1,
        已支付 = 2
    }
    /// <summary>
    /// 订单账龄段类型
    /// </summary>
    public enum OrderAgingType
    {
        /// <summary>
        /// The buckets are numbered 0 to 7 from youngest to oldest, so comparing the numbers orders
        /// the age ranges. The Description holds the display range: for example, 一至三个月 (1) carries
        /// "1~3个月".
        /// </summary>
        [Description("1个月内")]
        一个月以内 = 0,
        [Description("1~3个月")]
        一至三个月 = 1,
        [Description("3~6个月")]
        三至六个月 = 2,
        [Description("6~12个月")]
        六至十二个月 = 3,
        [Description("1~2年")]
        一至两年 = 4,
        [Description("2~3年")]
        两至三年 = 5,
        [Description("3~5年")]
        三至五年 = 6,
        [Description("5年以上")]
        五年以上 = 7,
    }
    /// <summary>
    /// 供应商支付状态
    /// </summary>
    public enum SupplierPaymentStatus
    {
        未支付 = 1,
        部分支付 = 2,
        已支付 = 3
    }

    public enum ToDoStatus
    {
        待办 = 1,
        已完结 = 2,
        已过期 = 3,
        无效 = 4
    }

    public enum OrderEditType
    {
        标准开单 = 1,
        极速开单 = 2
    }

    public enum OrderRecordChannel
    {
        PC网页 = 1,
        手机App = 2,
        客户自建 = 3,
    }

    public enum OrderNoClearType
    {
        每日 = 1,
        每月 = 2,
    }

    public enum OrderNoSuffixWidth
    {
        /// <summary>
        /// Each value equals the number of characters after the letter in its name. For example,
        /// A001 has three ("001") and is 3, and A000001 has six and is 6.
        /// </summary>
        A001 = 3,
        A0001 = 4,
        A00001 = 5,
        A000001 = 6
    }

    public enum FactoryOrderEditType
    {
        标准开单 = 1,
        极速开单 = 2
    }


    public enum FactoryOrderStatus
    {
        /// <summary>
        /// 未完工 is 0, so it is the default; OrderInvoiceStatus, OrderCtStatus and
        /// SalaryAllowanceRepeateType likewise default to their first member.
        /// </summary>
        未完工 = 0,
        已完工 = 1
    }

    public enum StockOutType
    {
        生产出库 = 1,
        退货出库 = 2,
        损耗出库 = 3,
        盘亏出库 = 4
    }


    public enum StockOutStatus
    {
        未审核 = 1,
        已审核 = 2
    }

    public enum StockInStatus
    {
        未审核 = 1,
        已审核 = 2
    }

    public enum StockInType
    {
        采购入库 = 1,
        残料入库 = 2,
        盘盈入库 = 3
    }

    public enum OrderInvoiceStatus
    {
        未开票 = 0,
        已开票 = 1
    }

    public enum SalaryInsuranceType
    {
        /// <summary>
        /// Numbers 1 to 6 and 10 match SalarySettingType and CompanySalarySettingType name for
        /// name. An int cast between these three enums therefore keeps the same meaning for those
        /// values.
        /// </summary>
        养老保险 = 1,
        医疗保险 = 2,
        生育保险 = 3,
        工伤保险 = 4,
        失业保险 = 5,
        意外保险 = 6,
        公积金 = 10
    }

    public enum SalarySettingType
    {
        基础配置 = 0,
        养老保险 = 1,
        医疗保险 = 2,
        生育保险 = 3,
        工伤保险 = 4,
        失业保险 = 5,
        意外保险 = 6,
        /// <summary>
        /// 7, 8, 9, 11 and 12 exist only in SalarySettingType, and 0 exists only in
        /// SalarySettingType and CompanySalarySettingType. Casting any of these numbers into an
        /// enum that lacks it gives a value with no name.
        /// </summary>
        保险7 = 7,
        保险8 = 8,
        保险9 = 9,
        公积金 = 10,
        津贴 = 11,
        扣款 = 12,
    }
    public enum CompanySalarySettingType
    {
        基础配置 = 0,
        养老保险 = 1,
        医疗保险 = 2,
        生育保险 = 3,
        工伤保险 = 4,
        失业保险 = 5,
        意外保险 = 6,
        公积金 = 10,
    }
    public enum SalaryCalcuateType
    {
        全部重算 = 1,
        跳过已有 = 2,
    }

    public enum SalaryAllowanceRepeateType
    {
        无 = 0,
        每月 = 1,
        每日 = 2,
    }


    public enum AliPayStatus
    {
        发起 = 1,
        支付成功 = 2,
        交易关闭 = 3,
        非在线支付 = 4,
    }

    public enum CommissionPaymentChannel
    {
        支付宝 = 1,
        微信 = 2,
        银联账号 = 3,
        对公账号 = 4,
        /// <summary>
        /// 其它 is 99, the same catch-all number CompanyPaymentChannel uses. The two channel enums
        /// agree on 1, 2, 4 and 99, but their names for 3 differ.
        /// </summary>
        其它 = 99,
    }
    public enum CompanyPaymentApproveStatus
    {
        未审核 = 1,
        已审核 = 2
    }

    public enum CompanyPaymentType
    {
        按年 = 1,
        按月 = 2
    }

    public enum CompanyPaymentChannel
    {
        支付宝 = 1,
        微信 = 2,
        银联 = 3,
        对公汇款 = 4,
        其它 = 99
    }

    public enum TaxCalculationType
    {
        /// <summary>
        /// Each Description here repeats its member name exactly. Reading the attribute and calling
        /// ToString therefore give the same text for these three values.
        /// </summary>
        [Description("开票含税")]
        开票含税 = 1,
        [Description("开票不含税")]
        开票不含税 = 2,
        [Description("开票不计税")]
        开票不计税 = 3
    }

    public enum OrderCtStatus
    {
        未分配 = 0,
        已分配 = 1,
    }
    public enum OrderCtType
    {
        按订单金额 = 1,
        按订单利润 = 2,
    }
}
