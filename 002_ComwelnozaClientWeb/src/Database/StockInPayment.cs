/*
 * Holds one payment against a stock-in record: its Amount, a free-text PaymentType, a Memo, who
 * created it and when, plus the parent's id and reference. The members are NoInlining properties
 * over private fields, and no setter validates or computes anything. A payment therefore does not
 * change the parent's Paid or PaymentStatus by itself.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
public class StockInPayment
{
    private int _Id;
    private int _StockInId;
    private decimal _Amount;
    private string _PaymentType;
    private string _Memo;
    private string _Creator;
    private System.DateTime _CreateTime;
    private StockIn _StockIn;

    /// <summary>
    /// The constructor is empty, so a new payment has Amount 0, null strings and StockIn, and
    /// CreateTime DateTime.MinValue until they are set.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public StockInPayment()
{

}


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
        /// StockInId is the stored numeric link to the parent record and is independent of the
        /// StockIn reference.
        /// </summary>
        public int StockInId
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._StockInId;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._StockInId = value;
            }
        }



        /// <summary>
        /// Amount has no sign or range check, so 0 and negative values are stored as given. Three
        /// payments of 40, 30 and 30 are not summed into a total of 100 anywhere in this class.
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



        /// <summary>
        /// PaymentType is a string rather than a number, so any text is accepted, and ordinary
        /// string equality on it depends on exact spelling and case.
        /// </summary>
        public string PaymentType
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._PaymentType;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._PaymentType = value;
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



        /// <summary>
        /// CreateTime is not set automatically; it keeps whatever DateTime is assigned, Kind
        /// included.
        /// </summary>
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
        /// Assigning StockIn does not put this payment into StockIn.StockInPayment or copy the
        /// parent's Id into StockInId; each link has to be set separately.
        /// </summary>
        public virtual StockIn StockIn
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._StockIn;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._StockIn = value;
            }
        }   
}

}
