namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Data;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;

    /// <summary>
    /// The order cost stored procedures (function imports): QueryOrderCost, UpdateOrderCost and
    /// AutoGetOrderCostFee. Output parameters are handed back through the callers' ObjectParameter.
    /// </summary>
    public partial class db9pm2cEntities
    {
        public virtual ObjectResult<QueryOrderCost_Result> QueryOrderCost(Nullable<DateTime> beginDate, Nullable<DateTime> endDate, string key)
        {
            var objectContext = ((IObjectContextAdapter)this).ObjectContext;
            return objectContext.ExecuteStoreQuery<QueryOrderCost_Result>("EXEC [dbo].[QueryOrderCost] @BeginDate, @EndDate, @Key",
                CostInputParameter("@BeginDate", SqlDbType.DateTime, beginDate),
                CostInputParameter("@EndDate", SqlDbType.DateTime, endDate),
                CostInputParameter("@Key", SqlDbType.NVarChar, key));
        }

        public virtual int UpdateOrderCost(string orderNo, Nullable<decimal> cost, string memo, Nullable<int> type, ObjectParameter resultFee)
        {
            var resultFeeParameter = CostOutputParameter(resultFee, SqlDbType.Decimal);
            var result = this.Database.ExecuteSqlCommand("EXEC [dbo].[UpdateOrderCost] @OrderNo, @Cost, @Memo, @Type, " + resultFeeParameter.ParameterName + " OUTPUT",
                CostInputParameter("@OrderNo", SqlDbType.NVarChar, orderNo),
                CostInputParameter("@Cost", SqlDbType.Decimal, cost),
                CostInputParameter("@Memo", SqlDbType.NVarChar, memo),
                CostInputParameter("@Type", SqlDbType.Int, type),
                resultFeeParameter);
            resultFee.Value = CostOutputValue(resultFeeParameter);
            return result;
        }

        public virtual int AutoGetOrderCostFee(string orderNo, Nullable<int> type, ObjectParameter resultCost, ObjectParameter resultFee, ObjectParameter resultUserName)
        {
            var resultCostParameter = CostOutputParameter(resultCost, SqlDbType.Decimal);
            var resultFeeParameter = CostOutputParameter(resultFee, SqlDbType.Decimal);
            var resultUserNameParameter = CostOutputParameter(resultUserName, SqlDbType.NVarChar);
            var result = this.Database.ExecuteSqlCommand("EXEC [dbo].[AutoGetOrderCostFee] @OrderNo, @Type, "
                    + resultCostParameter.ParameterName + " OUTPUT, " + resultFeeParameter.ParameterName + " OUTPUT, " + resultUserNameParameter.ParameterName + " OUTPUT",
                CostInputParameter("@OrderNo", SqlDbType.NVarChar, orderNo),
                CostInputParameter("@Type", SqlDbType.Int, type),
                resultCostParameter,
                resultFeeParameter,
                resultUserNameParameter);
            resultCost.Value = CostOutputValue(resultCostParameter);
            resultFee.Value = CostOutputValue(resultFeeParameter);
            resultUserName.Value = CostOutputValue(resultUserNameParameter);
            return result;
        }

        private static SqlParameter CostInputParameter(string name, SqlDbType type, object value)
        {
            return new SqlParameter(name, type) { Value = value ?? DBNull.Value };
        }

        /// <summary>An output parameter named like the ObjectParameter (ResultFee -> @ResultFee).</summary>
        private static SqlParameter CostOutputParameter(ObjectParameter parameter, SqlDbType type)
        {
            var sqlParameter = new SqlParameter("@" + parameter.Name, type) { Direction = ParameterDirection.Output };
            if (type == SqlDbType.Decimal)
            {
                sqlParameter.Precision = 18;
                sqlParameter.Scale = 4;
            }
            else
            {
                sqlParameter.Size = 100;
            }
            return sqlParameter;
        }

        /// <summary>DBNull (no value from the procedure) becomes null, as the callers check.</summary>
        private static object CostOutputValue(SqlParameter parameter)
        {
            return parameter.Value == DBNull.Value ? null : parameter.Value;
        }
    }
}
