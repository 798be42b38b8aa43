/*
 * Calls the database's stored procedures through raw SQL on the context's connection. Procedures
 * that return rows go through Query, which maps each row onto a *_Result type. The others go
 * through ExecuteSqlCommand, either directly or through Execute when they have output parameters.
 * Input builds every parameter and turns null into DBNull. Output pairs each caller's
 * ObjectParameter with an output SqlParameter, which Execute places after the inputs and copies
 * back once the command has run.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Data;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;

    /// <summary>
    /// The stored procedures the code calls (the function imports), sent as EXEC [dbo].[Name] with
    /// SqlParameter values. Output parameters are named like the caller's ObjectParameter
    /// (ResultFee -> @ResultFee) and their values are handed back through it.
    /// </summary>
    public partial class db9pm2cEntities
    {
        public virtual ObjectResult<QueryCustomerPrices_Result> QueryCustomerPrices(string customerNo, Nullable<int> materialId)
        {
            // A null materialId is sent as DBNull by Input, and each row comes back as a
            // QueryCustomerPrices_Result whose properties are matched to the columns by name.
            return Query<QueryCustomerPrices_Result>("EXEC [dbo].[QueryCustomerPrices] @CustomerNo, @MaterialId",
                Input("@CustomerNo", SqlDbType.NVarChar, customerNo),
                Input("@MaterialId", SqlDbType.Int, materialId));
        }

        public virtual int SetCustomerPrice(string customerNo, Nullable<int> materialId, Nullable<decimal> sailPrice)
        {
            // Returns the rows-affected count that the server reports, not a price.
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[SetCustomerPrice] @CustomerNo, @MaterialId, @SailPrice",
                Input("@CustomerNo", SqlDbType.NVarChar, customerNo),
                Input("@MaterialId", SqlDbType.Int, materialId),
                Input("@SailPrice", SqlDbType.Decimal, sailPrice));
        }

        public virtual int CopyCustomerPrice(string sourceCustomerNo, string destinationCustomerNo)
        {
            // Both customer numbers are passed by position, source before destination, in the
            // order the EXEC text gives.
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[CopyCustomerPrice] @SourceCustomerNo, @DestinationCustomerNo",
                Input("@SourceCustomerNo", SqlDbType.NVarChar, sourceCustomerNo),
                Input("@DestinationCustomerNo", SqlDbType.NVarChar, destinationCustomerNo));
        }

        public virtual ObjectResult<QueryFactoryPrices_Result> QueryFactoryPrices(string factoryNo, Nullable<int> materialId)
        {
            return Query<QueryFactoryPrices_Result>("EXEC [dbo].[QueryFactoryPrices] @FactoryNo, @MaterialId",
                Input("@FactoryNo", SqlDbType.NVarChar, factoryNo),
                Input("@MaterialId", SqlDbType.Int, materialId));
        }

        public virtual int SetFactoryPrice(string factoryNo, Nullable<int> materialId, Nullable<decimal> sailPrice)
        {
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[SetFactoryPrice] @FactoryNo, @MaterialId, @SailPrice",
                Input("@FactoryNo", SqlDbType.NVarChar, factoryNo),
                Input("@MaterialId", SqlDbType.Int, materialId),
                Input("@SailPrice", SqlDbType.Decimal, sailPrice));
        }

        public virtual int CopyFactoryPrice(string sourceFactoryNo, string destinationFactoryNo)
        {
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[CopyFactoryPrice] @SourceFactoryNo, @DestinationFactoryNo",
                Input("@SourceFactoryNo", SqlDbType.NVarChar, sourceFactoryNo),
                Input("@DestinationFactoryNo", SqlDbType.NVarChar, destinationFactoryNo));
        }

        public virtual ObjectResult<QueryOrderCost_Result> QueryOrderCost(Nullable<DateTime> beginDate, Nullable<DateTime> endDate, string key)
        {
            // A null date or a null key is sent as DBNull.
            return Query<QueryOrderCost_Result>("EXEC [dbo].[QueryOrderCost] @BeginDate, @EndDate, @Key",
                Input("@BeginDate", SqlDbType.DateTime, beginDate),
                Input("@EndDate", SqlDbType.DateTime, endDate),
                Input("@Key", SqlDbType.NVarChar, key));
        }

        public virtual ObjectResult<QueryOrderCostReport_Result> QueryOrderCostReport(Nullable<DateTime> beginDate, Nullable<DateTime> endDate)
        {
            return Query<QueryOrderCostReport_Result>("EXEC [dbo].[QueryOrderCostReport] @BeginDate, @EndDate",
                Input("@BeginDate", SqlDbType.DateTime, beginDate),
                Input("@EndDate", SqlDbType.DateTime, endDate));
        }

        public virtual int UpdateOrderCost(string orderNo, Nullable<decimal> cost, string memo, Nullable<int> type, ObjectParameter resultFee)
        {
            // With an ObjectParameter named ResultFee, this runs EXEC [dbo].[UpdateOrderCost]
            // @OrderNo, @Cost, @Memo, @Type, @ResultFee OUTPUT. Afterwards, resultFee.Value holds
            // the decimal or null.
            return Execute("UpdateOrderCost", new[] { Output(resultFee, SqlDbType.Decimal) },
                Input("@OrderNo", SqlDbType.NVarChar, orderNo),
                Input("@Cost", SqlDbType.Decimal, cost),
                Input("@Memo", SqlDbType.NVarChar, memo),
                Input("@Type", SqlDbType.Int, type));
        }

        public virtual int AutoGetOrderCostFee(string orderNo, Nullable<int> type, ObjectParameter resultCost, ObjectParameter resultFee, ObjectParameter resultUserName)
        {
            // The three outputs follow the inputs in this order: cost, then fee, then user name.
            // The user name comes back as an NVarChar of at most 100 characters.
            return Execute("AutoGetOrderCostFee", new[] { Output(resultCost, SqlDbType.Decimal), Output(resultFee, SqlDbType.Decimal), Output(resultUserName, SqlDbType.NVarChar) },
                Input("@OrderNo", SqlDbType.NVarChar, orderNo),
                Input("@Type", SqlDbType.Int, type));
        }

        public virtual int AddOrderBatchPayment(string orderNos, Nullable<decimal> paymentAmount, string paymentType, string paymentMemo, string creator, ObjectParameter errorCode)
        {
            // orderNos travels as one NVarChar string, and errorCode receives an int, or null when
            // the procedure sets none.
            return Execute("AddOrderBatchPayment", new[] { Output(errorCode, SqlDbType.Int) },
                Input("@OrderNos", SqlDbType.NVarChar, orderNos),
                Input("@PaymentAmount", SqlDbType.Decimal, paymentAmount),
                Input("@PaymentType", SqlDbType.NVarChar, paymentType),
                Input("@PaymentMemo", SqlDbType.NVarChar, paymentMemo),
                Input("@Creator", SqlDbType.NVarChar, creator));
        }

        public virtual int AddStockInBatchPayment(string ids, Nullable<decimal> paymentAmount, string paymentType, string paymentMemo, string creator, ObjectParameter result)
        {
            return Execute("AddStockInBatchPayment", new[] { Output(result, SqlDbType.Int) },
                Input("@Ids", SqlDbType.NVarChar, ids),
                Input("@PaymentAmount", SqlDbType.Decimal, paymentAmount),
                Input("@PaymentType", SqlDbType.NVarChar, paymentType),
                Input("@PaymentMemo", SqlDbType.NVarChar, paymentMemo),
                Input("@Creator", SqlDbType.NVarChar, creator));
        }

        public virtual int BatchProcessOrderPerformance(string orderNos, string separator, ObjectParameter result)
        {
            return Execute("BatchProcessOrderPerformance", new[] { Output(result, SqlDbType.Int) },
                Input("@OrderNos", SqlDbType.NVarChar, orderNos),
                Input("@Separator", SqlDbType.NVarChar, separator));
        }

        private ObjectResult<T> Query<T>(string sql, params SqlParameter[] parameters)
        {
            // The returned ObjectResult reads rows as it is enumerated and can be enumerated only
            // once, so a caller that needs the rows twice should copy them into a list.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteStoreQuery<T>(sql, parameters);
        }

        /// <summary>
        /// EXEC [dbo].[procedure] with the inputs in order and then the outputs; each output's value
        /// goes back to its ObjectParameter, DBNull (no value from the procedure) as null.
        /// </summary>
        private int Execute(string procedure, Tuple<ObjectParameter, SqlParameter>[] outputs, params SqlParameter[] inputs)
        {
            // names and parameters are built in step: first the inputs in the order given, then
            // each output with OUTPUT appended to its name.
            var names = new System.Collections.Generic.List<string>();
            var parameters = new System.Collections.Generic.List<SqlParameter>(inputs);
            foreach (SqlParameter input in inputs) names.Add(input.ParameterName);
            foreach (var output in outputs)
            {
                names.Add(output.Item2.ParameterName + " OUTPUT");
                parameters.Add(output.Item2);
            }
            // EXEC binds these arguments by position, so the order of inputs in each caller must
            // match the procedure's parameter list.
            int rows = this.Database.ExecuteSqlCommand("EXEC [dbo].[" + procedure + "] " + string.Join(", ", names), parameters.ToArray());
            // Output values are only available after ExecuteSqlCommand has returned, so the copy
            // back has to come after it.
            foreach (var output in outputs)
            {
                output.Item1.Value = output.Item2.Value == DBNull.Value ? null : output.Item2.Value;
            }
            // rows is the server's rows-affected count, which can be -1 when the procedure
            // suppresses counts.
            return rows;
        }

        /// <summary>Decimals go as (18,4), the columns' precision.</summary>
        private static SqlParameter Input(string name, SqlDbType type, object value)
        {
            // A SqlParameter whose Value is null is not sent at all, so null is swapped for DBNull
            // to pass SQL NULL.
            var parameter = new SqlParameter(name, type) { Value = value ?? DBNull.Value };
            if (type == SqlDbType.Decimal)
            {
                parameter.Precision = 18;
                parameter.Scale = 4;
            }
            return parameter;
        }

        private static Tuple<ObjectParameter, SqlParameter> Output(ObjectParameter parameter, SqlDbType type)
        {
            // Building each output through Input gives it a DBNull start value and, for a decimal,
            // the same precision as the inputs. Its SQL name is the ObjectParameter's Name with @
            // in front.
            var sqlParameter = Input("@" + parameter.Name, type, null);
            sqlParameter.Direction = ParameterDirection.Output;
            if (type == SqlDbType.NVarChar)
            {
                // Variable-length outputs need a Size, and 100 caps the text that an NVarChar
                // output can return.
                sqlParameter.Size = 100;
            }
            return Tuple.Create(parameter, sqlParameter);
        }
    }
}
