/*
 * Holds the permission codes as string constants. Each group code is "P" plus two digits, from P01
 * to P08. Each detail code adds two more digits to its group code, so P0103 starts with P01. Three
 * special codes sit outside every group. Because these are const, their values are compiled into
 * callers, and changing one means rebuilding every assembly that uses it.
 */
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 用户权限
    /// </summary>
    public class PT_PermissionType
    {

        /// <summary>
        /// Each group code is the prefix of every detail code in its block below.
        /// </summary>
        public const string PG_客户订单 = "P01";
        public const string PG_外协订单 = "P02";
        public const string PG_客户外协 = "P03";
        public const string PG_财务收支 = "P04";
        public const string PG_人力资源 = "P05";
        public const string PG_统计报表 = "P06";
        public const string PG_系统配置 = "P07";
        public const string PG_库存管理 = "P08";

        /// <summary>
        /// These codes start with P99 or P00, so none of them begins with a group code from P01 to
        /// P08.
        /// </summary>
        public const string P0_超级用户 = "P9999";
        public const string P0_公司删除 = "P9998";
        public const string P0_仅记录日志 = "P0000";

        /// <summary>
        /// Detail codes under group P01.
        /// </summary>
        public const string P1_客户订单_订单查询 = "P0101";
        public const string P1_客户订单_订单创建 = "P0102";
        public const string P1_客户订单_订单编辑 = "P0103";
        public const string P1_客户订单_订单删除 = "P0104";
        public const string P1_客户订单_订单支付 = "P0105";
        public const string P1_客户订单_订单流转 = "P0106";
        public const string P1_客户订单_价格查询 = "P0107";
        public const string P1_客户订单_订单回收站 = "P0109";
        public const string P1_客户订单_订单金额显示 = "P0110";
        public const string P1_客户订单_附件上传 = "P0111";
        public const string P1_客户订单_附件删除 = "P0112";
        public const string P1_客户订单_报价单管理 = "P0113";
        public const string P1_客户订单_显示联系人 = "P0114";

        /// <summary>
        /// Detail codes under group P02, with item numbers matching those of the P01 block where
        /// the names match.
        /// </summary>
        public const string P2_外协订单_订单查询 = "P0201";
        public const string P2_外协订单_订单创建 = "P0202";
        public const string P2_外协订单_订单编辑 = "P0203";
        public const string P2_外协订单_订单删除 = "P0204";
        public const string P2_外协订单_订单支付 = "P0205";
        public const string P2_外协订单_完工设置 = "P0206";
        public const string P2_外协订单_价格查询 = "P0207";
        public const string P2_外协订单_订单回收站 = "P0209";
        public const string P2_外协订单_订单金额显示 = "P0210";
        public const string P2_外协订单_附件上传 = "P0211";
        public const string P2_外协订单_附件删除 = "P0212";


        /// <summary>
        /// Detail codes under group P03.
        /// </summary>
        public const string P3_客户管理 = "P0301";
        public const string P3_客户创建 = "P0302";
        public const string P3_客户编辑 = "P0303";
        public const string P3_客户删除 = "P0304";
        public const string P3_联系人查询 = "P0305";
        public const string P3_联系人创建 = "P0306";
        public const string P3_联系人编辑 = "P0307";
        public const string P3_联系人删除 = "P0308";
        public const string P3_客户密码重置 = "P0309";
        public const string P3_客户充值 = "P0310";
        public const string P3_客户导入 = "P0311";
        public const string P3_外协管理 = "P0312";
        public const string P3_客户报价 = "P0313";
        public const string P3_外协报价 = "P0314";


        /// <summary>
        /// Detail codes under group P04.
        /// </summary>
        public const string P4_科目管理 = "P0401";
        public const string P4_收支明细查询 = "P0402";
        public const string P4_收支报表 = "P0403";
        public const string P4_客户对账 = "P0404";
        public const string P4_外协对账 = "P0405";
        public const string P4_供应商对账 = "P0406";
        public const string P4_订单成本核算 = "P0407";
        public const string P4_订单账龄统计 = "P0408";
        public const string P4_订单收款明细 = "P0409";
        public const string P4_客户欠款统计 = "P0410";
        public const string P4_绩效分配 = "P0411";
        public const string P4_收支明细新增 = "P0412";
        public const string P4_收支明细编辑 = "P0413";
        public const string P4_收支明细删除 = "P0414";


        /// <summary>
        /// Detail codes under group P05.
        /// </summary>
        public const string P5_部门管理 = "P0501";
        public const string P5_员工管理 = "P0502";
        public const string P5_薪酬配置 = "P0503";
        public const string P5_工资管理 = "P0504";


        /// <summary>
        /// Detail codes under group P06.
        /// </summary>
        public const string P6_分类统计 = "P0601";
        public const string P6_客户排名 = "P0602";
        public const string P6_客户趋势 = "P0603";
        public const string P6_逐月业绩 = "P0604";
        public const string P6_员工绩效 = "P0605";
        public const string P6_订单成本分析 = "P0606";


        /// <summary>
        /// Detail codes under group P07, starting from item 02.
        /// </summary>
        public const string P7_参数设置 = "P0702";
        public const string P7_软件授权 = "P0703";
        public const string P7_模板配置 = "P0704";
        public const string P7_流程配置 = "P0705";
        public const string P7_支付方式 = "P0706";
        public const string P7_客户订单状态 = "P0707";
        public const string P7_计价单位 = "P0708";
        public const string P7_数据库备份 = "P0709";


        /// <summary>
        /// Detail codes under group P08.
        /// </summary>
        public const string P8_材料管理 = "P0801";
        public const string P8_进货管理 = "P0802";
        public const string P8_出库管理 = "P0803";
        public const string P8_进货单审核 = "P0804";
        public const string P8_出库单审核 = "P0805";
        public const string P8_供应商管理 = "P0806";
        public const string P8_库存查询 = "P0807";
    }
}
