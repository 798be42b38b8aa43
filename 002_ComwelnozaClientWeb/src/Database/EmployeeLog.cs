/*
 * Stores one log entry for an employee: an int LogType code, a message, the operator text, a
 * creation time, and the employee it belongs to, both by key (EmployeeId) and by object
 * (Employee). Every property wraps a private field with no checks, and the empty constructor
 * leaves each field at its default. Employee.EmployeeLog is the collection on the other side of
 * this link. Adding an entry there sets neither EmployeeId nor Employee here.
 */
namespace Com._welnoza.ClientWeb.Database
{
    #pragma warning disable 1591

    using System;
    
    public class EmployeeLog
    {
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
        /// LogType is an integer code with no range check. Its values are not defined in this
        /// class, and an unset entry reads 0.
        /// </summary>
        public int LogType { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _logType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _logType = value;
            }
        }

        public string LogMessage { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _logMessage;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _logMessage = value;
            }
        }

        public string Operator { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _operator;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _operator = value;
            }
        }

        /// <summary>
        /// CreateDate is not nullable, so an entry that is never given a time holds
        /// default(DateTime), the type's minimum value, rather than null. Nothing here records the
        /// current time automatically.
        /// </summary>
        public System.DateTime CreateDate { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _createDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _createDate = value;
            }
        }

        /// <summary>
        /// EmployeeId reads 0 until assigned and is not updated when Employee is set, so the key
        /// and the object can refer to different employees.
        /// </summary>
        public int EmployeeId { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employeeId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employeeId = value;
            }
        }

        public virtual Employee Employee { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employee;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employee = value;
            }
        }

        /// <summary>
        /// The constructor body is empty, so Employee and all the string properties are null until
        /// assigned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EmployeeLog()
        {
        }

        private int _id;

        private int _logType;

        private string _logMessage;

        private string _operator;

        private System.DateTime _createDate;

        private int _employeeId;

        private Employee _employee;
    }
}
