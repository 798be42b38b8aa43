/*
 * Describes one line of a stock-in record: which material it covers, its Price, Number and Amount,
 * an optional Memo, and links back to its StockIn and Material. Every member is a NoInlining
 * property over a private field. The setters store values without checks or calculation, so Amount
 * is not derived from Price and Number anywhere in this class.
 */
namespace Com._welnoza.ClientWeb.Database
{
/// <summary>
/// The constructor is declared after the properties and its body is empty, so every field starts at
/// its default: 0 for the ids and decimals, and null for Memo and both references.
/// </summary>
public class StockInDetail
{
    private int _Id;
    private int _StockInId;
    private int _MaterialId;
    /// <summary>
    /// _Price, _Number and _Amount are independent decimals. Setting Price to 2.5 and Number to 4
    /// on a new line leaves Amount at 0 rather than 10, so a caller that wants 10 has to assign it.
    /// </summary>
    private decimal _Price;
    private decimal _Number;
    private decimal _Amount;
    private string _Memo;
    private Material _Material;
    private StockIn _StockIn;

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
        /// StockInId and the StockIn reference are stored separately. Setting StockIn to a record
        /// whose Id is 7 leaves StockInId at its old value, which is 0 on a new line.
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
        /// MaterialId and the Material reference work the same way: assigning either one leaves the
        /// other unchanged.
        /// </summary>
        public int MaterialId
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._MaterialId;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._MaterialId = value;
            }
        }



        public decimal Price
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Price;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Price = value;
            }
        }



        /// <summary>
        /// Number is a decimal, so fractional quantities such as 0.5 are accepted, and so are zero
        /// and negative values, since the setter checks nothing.
        /// </summary>
        public decimal Number
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Number;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Number = value;
            }
        }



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



        /// <summary>
        /// Virtual, so a derived type can supply the material on first access. On a plain instance
        /// it returns whatever was assigned, or null.
        /// </summary>
        public virtual Material Material
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            get
            {
                return this._Material;
            }
        
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining
            )]
            set
            {
                this._Material = value;
            }
        }



        /// <summary>
        /// The setter does not add this line to StockIn.StockInDetail; putting the line into that
        /// collection is a separate step.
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

        /// <summary>
        /// NoInlining only keeps the JIT from inlining this call; the constructor itself adds
        /// nothing beyond the field defaults.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
        )]
public StockInDetail()
{

}
}

}
