/*
 * Holds one department record as plain get/set state: an integer key, a name, an optional parent
 * key, root and active flags, a memo and the employees that belong to it. Each property reads and
 * writes its own private backing field with no checks, so every value, null strings included, is
 * stored as given. The constructor gives Employee an empty HashSet so callers can add to it at
 * once. The link to Employee runs through Employee.DepartmentId and Employee.Department, and
 * nothing here keeps those in step with this set.
 */
namespace Com._welnoza.ClientWeb.Database
{
    #pragma warning disable 1591

    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Every accessor carries MethodImplOptions.NoInlining, so the JIT keeps each get and set as a
    /// separate call instead of folding it into the caller. Apart from that, each behaves like
    /// reading or writing a plain field.
    /// </summary>
    public class Department
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Department()
        {
            // Starting from an empty set means Employee is non-null on a new instance, but the
            // public setter can still replace it with null later. The HashSet uses Employee's
            // reference equality, so adding the same object twice keeps one entry, while two
            // separate objects with equal Id both stay.
            this.Employee = new HashSet<Employee>();
        }
    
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
        public string DepartmentName { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _departmentName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _departmentName = value;
            }
        }
        /// <summary>
        /// Null means no parent key. No code here checks that a value names an existing department
        /// or that it agrees with IsRoot, so a row can have IsRoot set to true and still carry a
        /// parent id.
        /// </summary>
        public Nullable<int> ParentDepartmentId { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _parentDepartmentId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _parentDepartmentId = value;
            }
        }
        public bool IsRoot { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _isRoot;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _isRoot = value;
            }
        }
        public bool IsActive { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _isActive;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _isActive = value;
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
        /// Virtual, so a derived type may override how the set is read or stored.
        /// </summary>
        public virtual ICollection<Employee> Employee { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _employee;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                _employee = value;
            }
        }

        private int _id;

        private string _departmentName;

        private Nullable<int> _parentDepartmentId;

        private bool _isRoot;

        private bool _isActive;

        private string _memo;

        private ICollection<Employee> _employee;
    }
}
