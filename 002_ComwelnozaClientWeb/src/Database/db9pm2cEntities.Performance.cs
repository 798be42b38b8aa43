namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Data;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;

    /// <summary>
    /// The report and commission stored procedures (function imports): QueryOrderCostReport and
    /// BatchProcessOrderPerformance. The output parameter is handed back through the caller's
    /// ObjectParameter.
    /// </summary>
    public partial class db9pm2cEntities
    {
        public virtual ObjectResult<QueryOrderCostReport_Result> QueryOrderCostReport(Nullable<DateTime> beginDate, Nullable<DateTime> endDate)
        {
            var objectContext = ((IObjectContextAdapter)this).ObjectContext;
            return objectContext.ExecuteStoreQuery<QueryOrderCostReport_Result>("EXEC [dbo].[QueryOrderCostReport] @BeginDate, @EndDate",
                new SqlParameter("@BeginDate", SqlDbType.DateTime) { Value = (object)beginDate ?? DBNull.Value },
                new SqlParameter("@EndDate", SqlDbType.DateTime) { Value = (object)endDate ?? DBNull.Value });
        }

        public virtual int BatchProcessOrderPerformance(string orderNos, string separator, ObjectParameter result)
        {
            var resultParameter = new SqlParameter("@" + result.Name, SqlDbType.Int) { Direction = ParameterDirection.Output };
            var rows = this.Database.ExecuteSqlCommand("EXEC [dbo].[BatchProcessOrderPerformance] @OrderNos, @Separator, " + resultParameter.ParameterName + " OUTPUT",
                new SqlParameter("@OrderNos", SqlDbType.NVarChar) { Value = (object)orderNos ?? DBNull.Value },
                new SqlParameter("@Separator", SqlDbType.NVarChar) { Value = (object)separator ?? DBNull.Value },
                resultParameter);
            result.Value = resultParameter.Value == DBNull.Value ? null : resultParameter.Value;
            return rows;
        }
    }
}
