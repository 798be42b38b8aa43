namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Data;
    using System.Data.Entity.Core.Objects;
    using System.Data.SqlClient;

    /// <summary>
    /// The stored procedure AddStockInBatchPayment (function import): one payment over several
    /// stock-ins; its result code comes back through the caller's ObjectParameter.
    /// </summary>
    public partial class db9pm2cEntities
    {
        public virtual int AddStockInBatchPayment(string ids, Nullable<decimal> paymentAmount, string paymentType, string paymentMemo, string creator, ObjectParameter result)
        {
            var resultParameter = new SqlParameter("@" + result.Name, SqlDbType.Int) { Direction = ParameterDirection.Output };
            var rows = this.Database.ExecuteSqlCommand("EXEC [dbo].[AddStockInBatchPayment] @Ids, @PaymentAmount, @PaymentType, @PaymentMemo, @Creator, " + resultParameter.ParameterName + " OUTPUT",
                new SqlParameter("@Ids", SqlDbType.NVarChar) { Value = (object)ids ?? DBNull.Value },
                new SqlParameter("@PaymentAmount", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (object)paymentAmount ?? DBNull.Value },
                new SqlParameter("@PaymentType", SqlDbType.NVarChar) { Value = (object)paymentType ?? DBNull.Value },
                new SqlParameter("@PaymentMemo", SqlDbType.NVarChar) { Value = (object)paymentMemo ?? DBNull.Value },
                new SqlParameter("@Creator", SqlDbType.NVarChar) { Value = (object)creator ?? DBNull.Value },
                resultParameter);
            result.Value = resultParameter.Value == DBNull.Value ? null : resultParameter.Value;
            return rows;
        }
    }
}
