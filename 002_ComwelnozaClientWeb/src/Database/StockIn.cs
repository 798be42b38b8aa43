/*
 * Holds one stock-in record as a plain mutable object with a supplier reference and three child
 * collections: detail lines, log entries and payments. Every member is a property over a private
 * backing field. Each accessor and the constructor carry MethodImplOptions.NoInlining, so the JIT
 * keeps them as separate calls instead of inlining them. The constructor fills the three
 * collections with empty HashSet instances, so code can add children to a new record without a
 * null check. No accessor validates, computes or cross-updates anything; for example, setting
 * SupplierId does not change Supplier, and the decimal totals are stored exactly as given.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    
/// <summary>
/// Scalar properties come first, then the virtual Supplier reference and the three virtual
/// collections. With Entity Framework's System.Data.Entity in scope, virtual navigation properties
/// are the ones its proxy types can override to load related data lazily when proxy creation is
/// enabled.
/// </summary>
public class StockIn
{
    /// <summary>
    /// Before any setter runs, these fields hold their type defaults: 0 for the ints, shorts and
    /// decimals, null for the strings, _Supplier and the nullable decimals, and DateTime.MinValue
    /// for both times. The three collection fields are the exception, because the constructor
    /// assigns them.
    /// </summary>
    private int _Id;
    private string _SN;
    private int _SupplierId;
    private int _Type;
    private int _Status;
    private short _PaymentStatus;
    private string _Memo;
    private string _Operator;
    private System.DateTime _StockInTime;
    private decimal _Amount;
    private decimal _MarketAmount;
    /// <summary>
    /// _Discount and _Paid are nullable, so "no value" (null) stays distinct from an explicit 0m,
    /// and code reading them has to handle null, for example with GetValueOrDefault().
    /// </summary>
    private Nullable<decimal> _Discount;
    private Nullable<decimal> _Paid;
    private string _Creator;
    private System.DateTime _CreateTime;
    private Supplier _Supplier;
    private ICollection<StockInDetail> _StockInDetail;
    private ICollection<StockInLog> _StockInLog;
    private ICollection<StockInPayment> _StockInPayment;

        /// <summary>
        /// NoInlining only stops the JIT from inlining this constructor; it does not change what
        /// the constructor does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
        )]
public StockIn()
{

    // Each collection gets its own empty HashSet, so a new StockIn starts with zero details, logs
    // and payments rather than null ones. The child classes do not override Equals or GetHashCode,
    // so two distinct child objects with equal values both stay in the set, while adding the same
    // instance twice keeps only one.
    this.StockInDetail = new HashSet<StockInDetail>();

    this.StockInLog = new HashSet<StockInLog>();

    this.StockInPayment = new HashSet<StockInPayment>();

}


        /// <summary>
        /// Id is a plain int with no generation logic here; a new object reports 0 until something
        /// assigns it.
        /// </summary>
        public int Id
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Id;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Id = value;
            }
        }



        /// <summary>
        /// SN is stored as given, with no format, length or uniqueness check in the setter, and it
        /// is null on a new object.
        /// </summary>
        public string SN
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._SN;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._SN = value;
            }
        }



        /// <summary>
        /// SupplierId and the Supplier reference are set separately; assigning one leaves the other
        /// as it was.
        /// </summary>
        public int SupplierId
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._SupplierId;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._SupplierId = value;
            }
        }



        /// <summary>
        /// Type and Status are raw ints with no range check, so any int, negative values included,
        /// is accepted; this class defines no meaning for particular values.
        /// </summary>
        public int Type
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Type;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Type = value;
            }
        }



        public int Status
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Status;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Status = value;
            }
        }



        /// <summary>
        /// PaymentStatus is a short rather than an int like Status, so it only holds -32768 to
        /// 32767, and assigning an int to it needs an explicit cast.
        /// </summary>
        public short PaymentStatus
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._PaymentStatus;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._PaymentStatus = value;
            }
        }



        public string Memo
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Memo;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Memo = value;
            }
        }



        public string Operator
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Operator;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Operator = value;
            }
        }



        /// <summary>
        /// StockInTime and CreateTime are separate DateTime values that are never filled in
        /// automatically, so a new object holds DateTime.MinValue in both; the setters store the
        /// value, including its Kind, unchanged.
        /// </summary>
        public System.DateTime StockInTime
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._StockInTime;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._StockInTime = value;
            }
        }



        /// <summary>
        /// Amount and MarketAmount are stored totals. Nothing here sums the detail lines into them,
        /// so adding a StockInDetail with Amount 50 to a record whose Amount is 0 still leaves
        /// Amount at 0.
        /// </summary>
        public decimal Amount
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Amount;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Amount = value;
            }
        }



        public decimal MarketAmount
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._MarketAmount;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._MarketAmount = value;
            }
        }



        /// <summary>
        /// Discount accepts null as "no discount recorded", which differs from 0m. C# lifted
        /// operators carry the null through: Amount - Discount is null when Discount is null, and
        /// 100 - 5 gives 95 when it is 5.
        /// </summary>
        public Nullable<decimal> Discount
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Discount;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Discount = value;
            }
        }



        /// <summary>
        /// Paid is separate from the StockInPayment collection; adding a payment of 100 does not
        /// move Paid from null or from any earlier value.
        /// </summary>
        public Nullable<decimal> Paid
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Paid;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Paid = value;
            }
        }



        public string Creator
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Creator;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Creator = value;
            }
        }



        public System.DateTime CreateTime
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._CreateTime;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._CreateTime = value;
            }
        }



        /// <summary>
        /// Virtual, so a derived type can override the getter to supply the supplier on first
        /// access. On a plain instance it returns the field, which is null unless assigned.
        /// </summary>
        public virtual Supplier Supplier
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Supplier;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Supplier = value;
            }
        }



        /// <summary>
        /// The setter replaces the whole collection, including the HashSet from the constructor,
        /// and accepts null, after which the getter returns null. Adding items to the existing
        /// collection keeps the original instance.
        /// </summary>
        public virtual ICollection<StockInDetail> StockInDetail
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._StockInDetail;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._StockInDetail = value;
            }
        }



        /// <summary>
        /// Like the detail collection, StockInLog starts as an empty HashSet and can be swapped out
        /// through the setter. Each log entry has its own StockInId and StockIn fields, and adding
        /// it here updates neither.
        /// </summary>
        public virtual ICollection<StockInLog> StockInLog
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._StockInLog;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._StockInLog = value;
            }
        }



        /// <summary>
        /// Payments are collected here independently of Paid and PaymentStatus; adding one changes
        /// neither value on this object.
        /// </summary>
        public virtual ICollection<StockInPayment> StockInPayment
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._StockInPayment;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._StockInPayment = value;
            }
        }   
}

}
