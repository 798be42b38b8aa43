using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    ///  类主要用于编辑员工信息时使用
    /// </summary>
    public class EmployeeDetailModel
    {
        /// <summary>
        /// 定义字段保存是否设置了工资
        /// </summary>
        public bool HasSalary { get; set; }

        /// <summary>
        /// 定义字段保存是否设置了社保
        /// </summary>
        public bool HasInsurance { get; set; }

        /// <summary>
        /// 定义字段保存是否设置了公积金
        /// </summary>
        public bool HasHouseFund { get; set; }

        /// <summary>
        /// 定义字段保存是否设置了个税
        /// </summary>
        public bool HasTax { get; set; }

        /// <summary>
        /// 基本工资
        /// </summary>
        public float BaseSalary { get; set; }

        /// <summary>
        /// 社保基数
        /// </summary>
        public float InsuranceBase { get; set; }

        /// <summary>
        /// 公积金基数
        /// </summary>
        public float HouseFundBase { get; set; }

        /// <summary>
        /// 员工Id，主要用于保存第一次创建的员工Id，方便在为员工设置项目时使用
        /// </summary>
        public int EmployeeId { get; set; }

        /// <summary>
        /// 员工实体，保存员工信息
        /// </summary>
        public Database.Employee Employee { get; set; }

        /// <summary>
        /// 用户实体，用于修改登录密码依赖
        /// </summary>
        public Database.User User { get; set; }

        /// <summary>
        /// 部门下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlDepartment { get; set; }

        /// <summary>
        /// 员工类型下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlEmployeeType { get; set; }

        /// <summary>
        /// 员工状态下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlEmployeStatus { get; set; }

        /// <summary>
        /// 员工学历下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlQualifications { get; set; }

        /// <summary>
        /// 国籍下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlCountry { get; set; }

        /// <summary>
        /// 政治面貌下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlPoliticsStatus { get; set; }

        /// <summary>
        /// 婚姻状况下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlMaritalStatus { get; set; }

        /// <summary>
        /// 民族下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlNationality { get; set; }

        /// <summary>
        /// 紧急联系人下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlEmergencyRelation { get; set; }

        /// <summary>
        /// 补贴下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlAllowance { get; set; }

        /// <summary>
        /// 扣减下拉框数据集
        /// </summary>
        public List<Common.SimpleItemList> DdlDeduct { get; set; }

        /// <summary>
        /// 养老1
        /// </summary>
        public float YangLao1 { get; set; }

        /// <summary>
        /// 养老2
        /// </summary>
        public float YangLao2 { get; set; }

        /// <summary>
        /// 医疗1
        /// </summary>
        public float YiLiao1 { get; set; }

        /// <summary>
        /// 医疗2
        /// </summary>
        public float YiLiao2 { get; set; }

        /// <summary>
        /// 生育1
        /// </summary>
        public float ShengYu1 { get; set; }

        /// <summary>
        /// 生育2
        /// </summary>
        public float ShengYu2 { get; set; }

        /// <summary>
        /// 工伤1
        /// </summary>
        public float GongShang1 { get; set; }

        /// <summary>
        /// 工伤2
        /// </summary>
        public float GongShang2 { get; set; }

        /// <summary>
        /// 失业1
        /// </summary>
        public float ShiYe1 { get; set; }

        /// <summary>
        /// 失业2
        /// </summary>
        public float ShiYe2 { get; set; }

        /// <summary>
        /// 公积金个人缴纳(%)
        /// </summary>
        public float HouseFund1 { get; set; }

        /// <summary>
        /// 公积金公司缴纳(%)
        /// </summary>
        public float HouseFund2 { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public EmployeeDetailModel()
        {
            //初始化实体
            Employee = new Database.Employee();
            // The collection is assigned here because a new Employee built with new is not
            // guaranteed to have it set, and code that adds salary settings to the model would
            // otherwise hit a null reference.
            Employee.EmployeeSalarySetting = new List<Database.EmployeeSalarySetting>();
            // User starts as an empty object so that code changing the login password can assign
            // its fields without checking for null first; it is not yet tied to any stored user.
            User = new Database.User();
        }
    }
}
