/*
 * Represents one employee row as a flat set of properties, each stored in its own private field
 * with no validation, so a setter accepts any value, null strings included. Scalar keys and object
 * references tie the row to others: DepartmentId holds a department key, while Department,
 * EmployeeLog, EmployeeSalary, EmployeeSalarySetting and User hold the related objects themselves.
 * The constructor fills the four collections with empty HashSets, and the single Department
 * reference starts null. Setting DepartmentId does not change Department, and setting Department
 * does not change DepartmentId. Code that moves an employee must therefore update both, and
 * Department.Employee as well, to keep every side in agreement.
 */
namespace Com._welnoza.ClientWeb.Database
{
    #pragma warning disable 1591

    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// As in Department, each accessor is marked NoInlining, so the JIT does not inline property
    /// reads and writes. Results match a plain field.
    /// </summary>
    public class Employee
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Employee()
        {
            // The four collections start empty rather than null, so a new employee can be given
            // log, salary, setting and user entries without creating the sets first. EmployeeLog,
            // the one element type shown, does not override Equals, so the log set keeps two
            // distinct entries even when their Id values match.
            this.EmployeeLog = new HashSet<EmployeeLog>();
            this.EmployeeSalary = new HashSet<EmployeeSalary>();
            this.EmployeeSalarySetting = new HashSet<EmployeeSalarySetting>();
            this.User = new HashSet<User>();
        }
    
        /// <summary>
        /// Id is a plain int, so a new object reads 0 until something assigns it. Nothing here
        /// generates Id values or checks that they are unique.
        /// </summary>
        public int Id { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _id;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _id = value;
            }
        }
        /// <summary>
        /// EmployeeName has no length or null check, so an empty or null name is kept as given.
        /// </summary>
        public string EmployeeName { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeName = value;
            }
        }
        /// <summary>
        /// EmployeeNo is a string separate from the integer Id. No code here ties the two together
        /// or checks that the number is unique or non-empty.
        /// </summary>
        public string EmployeeNo { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeNo = value;
            }
        }
        /// <summary>
        /// DepartmentId is a non-nullable int, so every employee carries a department key. An
        /// unassigned instance reads 0 rather than null, unlike Department.ParentDepartmentId,
        /// which can be empty.
        /// </summary>
        public int DepartmentId { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _departmentId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _departmentId = value;
            }
        }
        public string Position { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _position;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _position = value;
            }
        }
        /// <summary>
        /// Birthday, like the other Nullable&lt;DateTime&gt; dates in this class, is null when not
        /// recorded. The class does not check how the dates relate to each other, for example that
        /// OnboardDate comes before LeaveDate.
        /// </summary>
        public Nullable<System.DateTime> Birthday { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _birthday;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _birthday = value;
            }
        }
        /// <summary>
        /// Gender is a nullable bool with three states: null when not recorded, true and false.
        /// This class does not say which bool value stands for which.
        /// </summary>
        public Nullable<bool> Gender { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _gender;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _gender = value;
            }
        }
        /// <summary>
        /// IdCardNo is a string, so leading zeros and letters in the number survive, which an int
        /// field would drop.
        /// </summary>
        public string IdCardNo { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _idCardNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _idCardNo = value;
            }
        }
        public Nullable<System.DateTime> OnboardDate { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _onboardDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _onboardDate = value;
            }
        }
        /// <summary>
        /// EmployeeType and EmployeeStatus, like the other int properties below, are non-nullable
        /// integers whose codes are not defined in this class. An unset one reads 0, so 0 cannot be
        /// told apart from a value that was never assigned.
        /// </summary>
        public int EmployeeType { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeType = value;
            }
        }
        public int EmployeeStatus { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeStatus;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeStatus = value;
            }
        }
        public Nullable<System.DateTime> PositiveDate { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _positiveDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _positiveDate = value;
            }
        }
        /// <summary>
        /// LeaveDate stays null until assigned. Nothing here updates EmployeeStatus when LeaveDate
        /// is set, so the two can disagree unless the caller sets both.
        /// </summary>
        public Nullable<System.DateTime> LeaveDate { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _leaveDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _leaveDate = value;
            }
        }
        /// <summary>
        /// OfficePhone, Mobile and Email are stored without format checks, so a malformed number or
        /// address is returned exactly as it was set.
        /// </summary>
        public string OfficePhone { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _officePhone;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _officePhone = value;
            }
        }
        public string Mobile { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _mobile;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _mobile = value;
            }
        }
        public string Email { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _email;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _email = value;
            }
        }
        /// <summary>
        /// Qualifications, Country, Nationality, PoliticsStatus and MaritalStatus each hold an
        /// integer code with no range check. Any int, negative values included, is stored and
        /// returned unchanged.
        /// </summary>
        public int Qualifications { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _qualifications;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _qualifications = value;
            }
        }
        public int Country { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _country;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _country = value;
            }
        }
        public int Nationality { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _nationality;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _nationality = value;
            }
        }
        public int PoliticsStatus { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _politicsStatus;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _politicsStatus = value;
            }
        }
        public int MaritalStatus { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _maritalStatus;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _maritalStatus = value;
            }
        }
        /// <summary>
        /// EmergencyContact, EmergencyRelation and EmergencyPhone are independent fields. A contact
        /// can be set with no phone or relation, since nothing requires them to be filled together.
        /// </summary>
        public string EmergencyContact { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _emergencyContact;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _emergencyContact = value;
            }
        }
        public int EmergencyRelation { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _emergencyRelation;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _emergencyRelation = value;
            }
        }
        public string EmergencyPhone { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _emergencyPhone;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _emergencyPhone = value;
            }
        }
        public string FamilyAddress { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _familyAddress;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _familyAddress = value;
            }
        }
        public string HuKou { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _huKou;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _huKou = value;
            }
        }
        public string Memo { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _memo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _memo = value;
            }
        }
        /// <summary>
        /// Face is an ordinary string. The class never reads or changes its contents, so any format
        /// a caller stores is returned as is.
        /// </summary>
        public string Face { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _face;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _face = value;
            }
        }
        /// <summary>
        /// Department is the object counterpart of DepartmentId and starts null. It is virtual so a
        /// derived type can override it. Assigning a Department here does not copy its Id into
        /// DepartmentId.
        /// </summary>
        public virtual Department Department { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _department;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _department = value;
            }
        }
        /// <summary>
        /// These collection properties are virtual and have public setters, so a caller can replace
        /// a whole set, or set it to null. The getter then returns whatever was assigned, not the
        /// empty set made by the constructor.
        /// </summary>
        public virtual ICollection<EmployeeLog> EmployeeLog { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeLog;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeLog = value;
            }
        }
        public virtual ICollection<EmployeeSalary> EmployeeSalary { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeSalary;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeSalary = value;
            }
        }
        public virtual ICollection<EmployeeSalarySetting> EmployeeSalarySetting { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeSalarySetting;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeSalarySetting = value;
            }
        }
        /// <summary>
        /// User holds the related User objects. The class keeps no count or limit on this set.
        /// </summary>
        public virtual ICollection<User> User { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _user;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _user = value;
            }
        }

        /// <summary>
        /// There is one backing field per property, in the same order as the properties. The
        /// accessors are the only code in this class that touches them, so a field always holds the
        /// last value set through its property.
        /// </summary>
        private int _id;

        private string _employeeName;

        private string _employeeNo;

        private int _departmentId;

        private string _position;

        private Nullable<System.DateTime> _birthday;

        private Nullable<bool> _gender;

        private string _idCardNo;

        private Nullable<System.DateTime> _onboardDate;

        private int _employeeType;

        private int _employeeStatus;

        private Nullable<System.DateTime> _positiveDate;

        private Nullable<System.DateTime> _leaveDate;

        private string _officePhone;

        private string _mobile;

        private string _email;

        private int _qualifications;

        private int _country;

        private int _nationality;

        private int _politicsStatus;

        private int _maritalStatus;

        private string _emergencyContact;

        private int _emergencyRelation;

        private string _emergencyPhone;

        private string _familyAddress;

        private string _huKou;

        private string _memo;

        private string _face;

        /// <summary>
        /// The constructor does not set _department, so it stays null until a caller or a derived
        /// type assigns the Department property.
        /// </summary>
        private Department _department;

        private ICollection<EmployeeLog> _employeeLog;

        private ICollection<EmployeeSalary> _employeeSalary;

        private ICollection<EmployeeSalarySetting> _employeeSalarySetting;

        private ICollection<User> _user;
    }
}
