namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Data;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;

    /// <summary>
    /// The customer and factory price stored procedures (function imports): QueryCustomerPrices,
    /// SetCustomerPrice, CopyCustomerPrice, QueryFactoryPrices, SetFactoryPrice and CopyFactoryPrice.
    /// </summary>
    public partial class db9pm2cEntities
    {
        public virtual ObjectResult<QueryCustomerPrices_Result> QueryCustomerPrices(string customerNo, Nullable<int> materialId)
        {
            var objectContext = ((IObjectContextAdapter)this).ObjectContext;
            return objectContext.ExecuteStoreQuery<QueryCustomerPrices_Result>("EXEC [dbo].[QueryCustomerPrices] @CustomerNo, @MaterialId",
                PriceInputParameter("@CustomerNo", SqlDbType.NVarChar, customerNo),
                PriceInputParameter("@MaterialId", SqlDbType.Int, materialId));
        }

        public virtual int SetCustomerPrice(string customerNo, Nullable<int> materialId, Nullable<decimal> sailPrice)
        {
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[SetCustomerPrice] @CustomerNo, @MaterialId, @SailPrice",
                PriceInputParameter("@CustomerNo", SqlDbType.NVarChar, customerNo),
                PriceInputParameter("@MaterialId", SqlDbType.Int, materialId),
                PriceInputParameter("@SailPrice", SqlDbType.Decimal, sailPrice));
        }

        public virtual int CopyCustomerPrice(string sourceCustomerNo, string destinationCustomerNo)
        {
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[CopyCustomerPrice] @SourceCustomerNo, @DestinationCustomerNo",
                PriceInputParameter("@SourceCustomerNo", SqlDbType.NVarChar, sourceCustomerNo),
                PriceInputParameter("@DestinationCustomerNo", SqlDbType.NVarChar, destinationCustomerNo));
        }

        public virtual ObjectResult<QueryFactoryPrices_Result> QueryFactoryPrices(string factoryNo, Nullable<int> materialId)
        {
            var objectContext = ((IObjectContextAdapter)this).ObjectContext;
            return objectContext.ExecuteStoreQuery<QueryFactoryPrices_Result>("EXEC [dbo].[QueryFactoryPrices] @FactoryNo, @MaterialId",
                PriceInputParameter("@FactoryNo", SqlDbType.NVarChar, factoryNo),
                PriceInputParameter("@MaterialId", SqlDbType.Int, materialId));
        }

        public virtual int SetFactoryPrice(string factoryNo, Nullable<int> materialId, Nullable<decimal> sailPrice)
        {
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[SetFactoryPrice] @FactoryNo, @MaterialId, @SailPrice",
                PriceInputParameter("@FactoryNo", SqlDbType.NVarChar, factoryNo),
                PriceInputParameter("@MaterialId", SqlDbType.Int, materialId),
                PriceInputParameter("@SailPrice", SqlDbType.Decimal, sailPrice));
        }

        public virtual int CopyFactoryPrice(string sourceFactoryNo, string destinationFactoryNo)
        {
            return this.Database.ExecuteSqlCommand("EXEC [dbo].[CopyFactoryPrice] @SourceFactoryNo, @DestinationFactoryNo",
                PriceInputParameter("@SourceFactoryNo", SqlDbType.NVarChar, sourceFactoryNo),
                PriceInputParameter("@DestinationFactoryNo", SqlDbType.NVarChar, destinationFactoryNo));
        }

        private static SqlParameter PriceInputParameter(string name, SqlDbType type, object value)
        {
            var parameter = new SqlParameter(name, type) { Value = value ?? DBNull.Value };
            if (type == SqlDbType.Decimal)
            {
                parameter.Precision = 18;
                parameter.Scale = 4;
            }
            return parameter;
        }
    }
}
