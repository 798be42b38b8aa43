namespace Com._welnoza.ClientWeb.Database
{
    using System.Data;
    using System.Data.Entity.Core.Objects;

    /// <summary>
    /// The batch order payment stored procedure (function import) AddOrderBatchPayment. Its
    /// ErrorCode output comes back through the caller's ObjectParameter.
    /// </summary>
    public partial class db9pm2cEntities
    {
        public virtual int AddOrderBatchPayment(string orderNos, System.Nullable<decimal> paymentAmount, string paymentType, string paymentMemo, string creator, ObjectParameter errorCode)
        {
            var errorCodeParameter = CostOutputParameter(errorCode, SqlDbType.Int);
            var result = this.Database.ExecuteSqlCommand("EXEC [dbo].[AddOrderBatchPayment] @OrderNos, @PaymentAmount, @PaymentType, @PaymentMemo, @Creator, " + errorCodeParameter.ParameterName + " OUTPUT",
                CostInputParameter("@OrderNos", SqlDbType.NVarChar, orderNos),
                CostInputParameter("@PaymentAmount", SqlDbType.Decimal, paymentAmount),
                CostInputParameter("@PaymentType", SqlDbType.NVarChar, paymentType),
                CostInputParameter("@PaymentMemo", SqlDbType.NVarChar, paymentMemo),
                CostInputParameter("@Creator", SqlDbType.NVarChar, creator),
                errorCodeParameter);
            errorCode.Value = CostOutputValue(errorCodeParameter);
            return result;
        }
    }
}
