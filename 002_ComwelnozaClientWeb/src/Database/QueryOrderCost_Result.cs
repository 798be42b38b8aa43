/*
 * Holds one cost entry for an order as settable values: customer and creator text, a date, a
 * required amount, nine optional fee figures, a total, a memo, an optional cost id and the order's
 * number and name. Every property passes straight through to its backing field, with no
 * validation, rounding or derived values. TotalFee is kept like any other field and is never
 * recomputed from the separate fees, so whatever fills an instance decides whether the two agree.
 */
namespace Com._welnoza.ClientWeb.Database {
    public class QueryOrderCost_Result {
        private string customerName;
        private string creator;
        /// <summary>
        /// A value type, so if never set it holds DateTime.MinValue rather than null, and no unset
        /// date can be marked.
        /// </summary>
        private System.DateTime transactionDate;
        /// <summary>
        /// Unlike the fee fields this is a plain decimal: it defaults to 0, and an unset amount
        /// looks the same as a zero one.
        /// </summary>
        private decimal amount;
        /// <summary>
        /// The fee fields are nullable, so null means no figure. C# lifted arithmetic carries that
        /// through: 12.5m + a null fee gives null, not 12.5, so a sum must use GetValueOrDefault or
        /// ?? 0 to count missing fees as zero.
        /// </summary>
        private System.Nullable<decimal> feeCommission;
        private System.Nullable<decimal> feeCommunication;
        private System.Nullable<decimal> feeDesign;
        private System.Nullable<decimal> feeFactory;
        private System.Nullable<decimal> feeInstallation;
        private System.Nullable<decimal> feeMaterial;
        private System.Nullable<decimal> feeOther;
        private System.Nullable<decimal> feeProcessing;
        private System.Nullable<decimal> feeTax;
        /// <summary>
        /// Stored on its own: with FeeCommission 10, FeeTax 5 and TotalFee set to 20, reading
        /// TotalFee still returns 20.
        /// </summary>
        private System.Nullable<decimal> totalFee;
        private string memo;
        /// <summary>
        /// Nullable, so reading .Value while it is null throws InvalidOperationException; check
        /// HasValue first.
        /// </summary>
        private System.Nullable<int> costId;
        private string orderNo;
        private string orderName;
        public string CustomerName {
            // NoInlining keeps the JIT from inlining this accessor, so each get or set runs as its
            // own call; every accessor in this class has it.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.customerName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.customerName = value;
            }
        }
        /// <summary>
        /// Stored as given; null and empty strings are both accepted.
        /// </summary>
        public string Creator {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.creator;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.creator = value;
            }
        }
        /// <summary>
        /// DateTime is a value type, so the getter returns a copy, and its Kind is kept as set,
        /// with no conversion to local or UTC time.
        /// </summary>
        public System.DateTime TransactionDate {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.transactionDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.transactionDate = value;
            }
        }
        /// <summary>
        /// Any decimal is accepted, including negatives; nothing ties this amount to the fee fields
        /// or to TotalFee.
        /// </summary>
        public decimal Amount {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.amount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.amount = value;
            }
        }
        /// <summary>
        /// Each fee setter takes any decimal or null without a sign or range check, so a negative
        /// fee is kept as is.
        /// </summary>
        public System.Nullable<decimal> FeeCommission {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeCommission;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeCommission = value;
            }
        }
        public System.Nullable<decimal> FeeCommunication {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeCommunication;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeCommunication = value;
            }
        }
        public System.Nullable<decimal> FeeDesign {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeDesign;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeDesign = value;
            }
        }
        public System.Nullable<decimal> FeeFactory {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeFactory;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeFactory = value;
            }
        }
        public System.Nullable<decimal> FeeInstallation {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeInstallation;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeInstallation = value;
            }
        }
        /// <summary>
        /// Like the other fees, a null here is kept as null and is not turned into 0.
        /// </summary>
        public System.Nullable<decimal> FeeMaterial {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeMaterial;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeMaterial = value;
            }
        }
        public System.Nullable<decimal> FeeOther {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeOther;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeOther = value;
            }
        }
        public System.Nullable<decimal> FeeProcessing {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeProcessing;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeProcessing = value;
            }
        }
        /// <summary>
        /// A tax figure is stored as an amount like the other fees; this class does not compute it
        /// from Amount or any rate.
        /// </summary>
        public System.Nullable<decimal> FeeTax {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.feeTax;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.feeTax = value;
            }
        }
        /// <summary>
        /// No getter logic adds the fees, so a change to any fee property leaves this value as it
        /// was.
        /// </summary>
        public System.Nullable<decimal> TotalFee {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.totalFee;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.totalFee = value;
            }
        }
        /// <summary>
        /// Free text that may be null; no length limit or trimming is applied.
        /// </summary>
        public string Memo {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.memo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.memo = value;
            }
        }
        /// <summary>
        /// The setter takes null as well as any int, 0 and negatives included.
        /// </summary>
        public System.Nullable<int> CostId {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.costId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.costId = value;
            }
        }
        /// <summary>
        /// Kept as a string, so any leading zeros or letters in the number survive unchanged.
        /// </summary>
        public string OrderNo {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.orderNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.orderNo = value;
            }
        }
        /// <summary>
        /// Stored as given; it is not checked against OrderNo or any other field.
        /// </summary>
        public string OrderName {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.orderName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.orderName = value;
            }
        }
    }
}
