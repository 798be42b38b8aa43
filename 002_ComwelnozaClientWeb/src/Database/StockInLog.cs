/*
 * Holds a single log entry tied to a stock-in record: a message, who recorded it, when, and the
 * parent's id and reference. All members are NoInlining properties over private fields, with no
 * validation and no defaults beyond the type defaults.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
public class StockInLog
{
    /// <summary>
    /// The constructor sets nothing, so a new entry has Id and StockInId 0, null LogMessage,
    /// Operator and StockIn, and LogTime equal to DateTime.MinValue.
    /// </summary>
    private int _Id;
    private int _StockInId;
    private string _LogMessage;
    private string _Operator;
    private System.DateTime _LogTime;
    private StockIn _StockIn;

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
        )]
public StockInLog()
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
        /// StockInId is held apart from the StockIn reference, so the two can disagree until both
        /// are set.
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
        /// LogMessage is stored exactly as given, with no length, empty or null check.
        /// </summary>
        public string LogMessage
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._LogMessage;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._LogMessage = value;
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
        /// LogTime is not stamped automatically. An entry left unset keeps DateTime.MinValue, so
        /// sorting entries by LogTime in ascending order puts those entries first.
        /// </summary>
        public System.DateTime LogTime
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._LogTime;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._LogTime = value;
            }
        }



        /// <summary>
        /// Setting StockIn neither adds this entry to that record's StockInLog collection nor
        /// updates StockInId; each is a separate assignment.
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
