/*
 * Maps the application's entity classes to the tables of an existing SQL Server database through
 * Entity Framework 6. Each DbSet property names one entity type. OnModelCreating reads those
 * properties by reflection to learn the entity set, and tells the builder to skip every other type
 * in the assembly that derives from one of them. It then hands over to OnModelKeys for primary
 * keys and relationships the conventions cannot infer. The static constructor runs once, before
 * the first context is built, so its setting is in place before any model is used.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Data.Entity.ModelConfiguration.Conventions;

    /// <summary>
    /// The database context over the tables of schema dbo, one set per entity, and the stored
    /// procedures the code calls. The schema comes from Database/SqlScripts, so no initializer runs.
    /// </summary>
    public partial class db9pm2cEntities : DbContext
    {
        /// <summary>
        /// A static constructor runs exactly once, before the first instance or static member is
        /// used, so every context created afterwards shares this setting.
        /// </summary>
        static db9pm2cEntities()
        {
            // With a null initializer EF neither creates the database nor compares the model with
            // it, so a mismatch between a class and its table only shows up as an error when a
            // query or save runs.
            System.Data.Entity.Database.SetInitializer<db9pm2cEntities>(null);
        }

        /// <summary>
        /// The "name=" prefix makes EF require a connection string of exactly that name in the
        /// config file; if it is missing, construction throws instead of treating the text as a
        /// database name.
        /// </summary>
        public db9pm2cEntities()
            : base("name=db9pm2cEntities")
        {
        }

        /// <summary>
        /// EF calls this once per context type per AppDomain and caches the built model, so a
        /// change here takes effect only after the application restarts.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables with no explicit schema resolve to dbo.
            modelBuilder.HasDefaultSchema("dbo");
            // Without pluralizing, DbSet<Order> maps to table Order rather than Orders; that is
            // why Quotation needs the explicit ToTable call in OnModelKeys.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Page models derive from the entities (OrderInfo : Order, ...); they are no tables.
            var entityTypes = GetType().GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)).Select(p => p.PropertyType.GetGenericArguments()[0]).ToList();
            // Example: OrderInfo is not in entityTypes, but Order.IsAssignableFrom(OrderInfo) is
            // true, so it is ignored and EF does not map it as an inheritance subtype of Order,
            // which would call for a discriminator column. The Contains check keeps the entities
            // themselves from being ignored.
            modelBuilder.Ignore(GetType().Assembly.GetTypes().Where(t => !entityTypes.Contains(t) && entityTypes.Any(e => e.IsAssignableFrom(t))));
            // Explicit HasKey and foreign-key calls made here take precedence over what the
            // conventions would infer for the same entities.
            OnModelKeys(modelBuilder);
        }

        /// <summary>
        /// Each set is virtual with a setter so DbContext can fill it on construction and a test
        /// double can override it. This list also drives the reflection in OnModelCreating, so a
        /// new entity needs a property here to be mapped and not ignored.
        /// </summary>
        public virtual DbSet<AccountTitle> AccountTitle { get; set; }
        public virtual DbSet<CompanyAccount> CompanyAccount { get; set; }
        public virtual DbSet<CompanyConfiguration> CompanyConfiguration { get; set; }
        public virtual DbSet<CompanySalarySetting> CompanySalarySetting { get; set; }
        public virtual DbSet<Configuration> Configuration { get; set; }
        public virtual DbSet<Contact> Contact { get; set; }
        public virtual DbSet<Customer> Customer { get; set; }
        public virtual DbSet<CustomerCategory> CustomerCategory { get; set; }
        public virtual DbSet<CustomerDeposit> CustomerDeposit { get; set; }
        public virtual DbSet<CustomerMaterial> CustomerMaterial { get; set; }
        public virtual DbSet<Department> Department { get; set; }
        public virtual DbSet<Employee> Employee { get; set; }
        public virtual DbSet<EmployeeLog> EmployeeLog { get; set; }
        public virtual DbSet<EmployeeSalary> EmployeeSalary { get; set; }
        public virtual DbSet<EmployeeSalaryAllowance> EmployeeSalaryAllowance { get; set; }
        public virtual DbSet<EmployeeSalaryDeduct> EmployeeSalaryDeduct { get; set; }
        public virtual DbSet<EmployeeSalaryInsurance> EmployeeSalaryInsurance { get; set; }
        public virtual DbSet<EmployeeSalarySetting> EmployeeSalarySetting { get; set; }
        public virtual DbSet<Factory> Factory { get; set; }
        public virtual DbSet<FactoryMaterial> FactoryMaterial { get; set; }
        public virtual DbSet<FactoryOrder> FactoryOrder { get; set; }
        public virtual DbSet<FactoryOrderAttachment> FactoryOrderAttachment { get; set; }
        public virtual DbSet<FactoryOrderDetail> FactoryOrderDetail { get; set; }
        public virtual DbSet<FactoryOrderLog> FactoryOrderLog { get; set; }
        public virtual DbSet<FactoryOrderPayment> FactoryOrderPayment { get; set; }
        public virtual DbSet<FactoryPaymentType> FactoryPaymentType { get; set; }
        public virtual DbSet<FactoryTemplate> FactoryTemplate { get; set; }
        public virtual DbSet<Material> Material { get; set; }
        public virtual DbSet<MaterialCategory> MaterialCategory { get; set; }
        public virtual DbSet<MaterialTechnic> MaterialTechnic { get; set; }
        public virtual DbSet<Order> Order { get; set; }
        public virtual DbSet<OrderAttachment> OrderAttachment { get; set; }
        public virtual DbSet<OrderCost> OrderCost { get; set; }
        public virtual DbSet<OrderDetail> OrderDetail { get; set; }
        public virtual DbSet<OrderFactoryOrder> OrderFactoryOrder { get; set; }
        public virtual DbSet<OrderFlow> OrderFlow { get; set; }
        public virtual DbSet<OrderLog> OrderLog { get; set; }
        public virtual DbSet<OrderMemo> OrderMemo { get; set; }
        public virtual DbSet<OrderPayment> OrderPayment { get; set; }
        public virtual DbSet<OrderStatus> OrderStatus { get; set; }
        public virtual DbSet<OrderTemplate> OrderTemplate { get; set; }
        public virtual DbSet<OrderUser> OrderUser { get; set; }
        public virtual DbSet<PaymentType> PaymentType { get; set; }
        public virtual DbSet<Permission> Permission { get; set; }
        public virtual DbSet<PriceUnit> PriceUnit { get; set; }
        public virtual DbSet<Quotation> Quotation { get; set; }
        public virtual DbSet<QuotationDetail> QuotationDetail { get; set; }
        public virtual DbSet<QuotationLog> QuotationLog { get; set; }
        public virtual DbSet<RoleGroup> RoleGroup { get; set; }
        public virtual DbSet<Stock> Stock { get; set; }
        public virtual DbSet<StockIn> StockIn { get; set; }
        public virtual DbSet<StockInDetail> StockInDetail { get; set; }
        public virtual DbSet<StockInLog> StockInLog { get; set; }
        public virtual DbSet<StockInPayment> StockInPayment { get; set; }
        public virtual DbSet<StockOut> StockOut { get; set; }
        public virtual DbSet<StockOutDetail> StockOutDetail { get; set; }
        public virtual DbSet<StockOutLog> StockOutLog { get; set; }
        public virtual DbSet<Supplier> Supplier { get; set; }
        public virtual DbSet<SystemSetting> SystemSetting { get; set; }
        public virtual DbSet<Technic> Technic { get; set; }
        public virtual DbSet<ToDo> ToDo { get; set; }
        public virtual DbSet<User> User { get; set; }
        public virtual DbSet<WorkFlow> WorkFlow { get; set; }
        public virtual DbSet<WorkFlowStep> WorkFlowStep { get; set; }
    
        /// <summary>Keys that are neither Id nor the class name followed by Id.</summary>
        private static void OnModelKeys(DbModelBuilder modelBuilder)
        {
            // An entity type must have a key, so without these calls EF fails model validation on
            // first use for any type whose key is named ...No.
            modelBuilder.Entity<AccountTitle>().HasKey(e => e.AccountTitleNo);
            modelBuilder.Entity<CompanyAccount>().HasKey(e => e.CompanyAccountNo);
            // Both settings tables are keyed by the setting's name, so one context cannot track
            // two rows with the same SettingName.
            modelBuilder.Entity<CompanyConfiguration>().HasKey(e => e.SettingName);
            modelBuilder.Entity<Configuration>().HasKey(e => e.SettingName);
            modelBuilder.Entity<Contact>().HasKey(e => e.ContactNo);
            modelBuilder.Entity<Customer>().HasKey(e => e.CustomerNo);
            modelBuilder.Entity<FactoryOrder>().HasKey(e => e.FactoryOrderNo);
            modelBuilder.Entity<OrderAttachment>().HasKey(e => e.AttachmentNo);
            modelBuilder.Entity<OrderFlow>().HasKey(e => e.OrderFlowNo);
            modelBuilder.Entity<OrderLog>().HasKey(e => e.OrderLogNo);
            modelBuilder.Entity<OrderMemo>().HasKey(e => e.MemoNo);
            modelBuilder.Entity<OrderPayment>().HasKey(e => e.PaymentNo);
            modelBuilder.Entity<OrderStatus>().HasKey(e => e.StatusNo);
            modelBuilder.Entity<OrderTemplate>().HasKey(e => e.TemplateNo);
            modelBuilder.Entity<PaymentType>().HasKey(e => e.PaymentTypeNo);
            modelBuilder.Entity<Permission>().HasKey(e => e.PermissionNo);
            modelBuilder.Entity<RoleGroup>().HasKey(e => e.RoleGroupNo);
            modelBuilder.Entity<WorkFlow>().HasKey(e => e.WorkFlowNo);
            modelBuilder.Entity<WorkFlowStep>().HasKey(e => e.WorkFlowStepNo);
            modelBuilder.Entity<Order>().HasKey(e => e.OrderNo);
            modelBuilder.Entity<Factory>().HasKey(e => e.FactoryNo);
            // Because pluralizing is off, this is the one entity here whose table name differs
            // from its class name.
            modelBuilder.Entity<Quotation>().ToTable("Quotations");

            // Foreign keys whose names the conventions don't find.
            modelBuilder.Entity<Customer>().HasOptional(e => e.CustomerCategory).WithMany(e => e.Customer).HasForeignKey(e => e.CategoryId);
            // Required, unlike the optional customer category above: CategoryId is treated as
            // non-nullable, whereas a null Customer.CategoryId means the customer has no category.
            modelBuilder.Entity<Material>().HasRequired(e => e.MaterialCategory).WithMany(e => e.Material).HasForeignKey(e => e.CategoryId);
            // Self-reference: if material A has StockMaterialId equal to B's key, then A.Material2
            // is B and A appears in B.Material1.
            modelBuilder.Entity<Material>().HasOptional(e => e.Material2).WithMany(e => e.Material1).HasForeignKey(e => e.StockMaterialId);
            // The user of a factory order is found through TrackUser, not a UserId column, and is
            // required.
            modelBuilder.Entity<FactoryOrder>().HasRequired(e => e.User).WithMany(e => e.FactoryOrder).HasForeignKey(e => e.TrackUser);
            // A null TemplateId means the factory order uses no template.
            modelBuilder.Entity<FactoryOrder>().HasOptional(e => e.FactoryTemplate).WithMany(e => e.FactoryOrder).HasForeignKey(e => e.TemplateId);
            // Order, Quotation and FactoryOrder each point at User, so User holds three separate
            // collections, one per relationship.
            modelBuilder.Entity<Order>().HasRequired(e => e.User).WithMany(e => e.Order).HasForeignKey(e => e.CreatorId);
            // The foreign key is OrderStatusNo while OrderStatus is keyed by StatusNo, so the
            // names do not match and convention would not pair them.
            modelBuilder.Entity<Order>().HasRequired(e => e.OrderStatus).WithMany(e => e.Order).HasForeignKey(e => e.OrderStatusNo);
            modelBuilder.Entity<Quotation>().HasRequired(e => e.User).WithMany(e => e.Quotation).HasForeignKey(e => e.CreatorId);
        }
    }
}
