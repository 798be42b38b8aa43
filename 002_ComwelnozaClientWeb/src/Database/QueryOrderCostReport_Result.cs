/*
 * Holds one report entry as four settable values: a text name, an optional amount, an optional
 * percentage and an integer type code. Each property reads and writes only its own backing field,
 * with no checks, rounding or conversion, so a caller gets back exactly what it set.
 */
namespace Com._welnoza.ClientWeb.Database {
    public class QueryOrderCostReport_Result {
        private string itemName;
        /// <summary>
        /// Nullable, so a missing amount stays null instead of becoming 0; any code that sums or
        /// formats it must handle null first.
        /// </summary>
        private System.Nullable<decimal> itemValue;
        private System.Nullable<decimal> itemPercent;
        /// <summary>
        /// Not nullable, so an entry whose type was never set reports 0 and cannot be told apart
        /// from one set to 0.
        /// </summary>
        private int itemType;
        public string ItemName {
            // NoInlining stops the JIT from inlining this accessor, so each get or set runs as a
            // real call; every accessor in this class carries the same attribute.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.itemName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.itemName = value;
            }
        }
        public System.Nullable<decimal> ItemValue {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.itemValue;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.itemValue = value;
            }
        }
        /// <summary>
        /// The setter accepts any decimal or null; no range such as 0 to 100 is enforced here.
        /// </summary>
        public System.Nullable<decimal> ItemPercent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.itemPercent;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.itemPercent = value;
            }
        }
        public int ItemType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.itemType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.itemType = value;
            }
        }
    }
}
