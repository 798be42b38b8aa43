/*
 * Integration tests for the site's order pages and JSON actions, sharing one fixture, OrderRows.
 * OrderRows builds a customer, a factory and a material with its own customer and factory prices,
 * then enters a standard and a simple order through the order controller. xUnit creates that one
 * instance for the "Orders" collection, hands it to every OrderTests test, and disposes it after
 * the last one, deleting every order of the customer through RealDelete. Tests drive pages and
 * actions, then read rows back with Load or a fresh context. They cover listing, editing, prices,
 * work flow steps, payments, memos, attachments, the recycle bin, installation printing and report
 * categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>
/// Rows the order tests share: a customer with its own material price, a factory, and two orders
/// entered through the order form's actions (a standard one with a factory line and a simple one).
/// The tests of both order classes share them, each reading only what it changed itself.
/// The orders are deleted for good afterwards: the unlicensed site holds 30 orders in all.
/// </summary>
public class OrderRows : IDisposable
{
    /// <summary>
    /// Suffix for every name the fixture creates, so lookups by name pick only this run's rows: the
    /// sKey search, the OrderName queries and the memo checks.
    /// </summary>
    public readonly string Tag = Unique();
    public readonly int CustomerNo, FactoryNo, MaterialId, TemplateNo;
    public readonly string Standard, Simple;
    /// <summary>
    /// Begin point of an active work flow; the simple order is entered on it, and the work flow
    /// test expects the order to still be there.
    /// </summary>
    public readonly WorkFlowStep Begin;

    public OrderRows()
    {
        using (var db = new db9pm2cEntities())
        {
            var customer = new Customer { CustomerFullName = "Cust" + Tag + " Ltd", CustomerShortName = "Cust" + Tag, IsActive = true, CreatedDate = DateTime.Now, Balance = 50 };
            var factory = new Factory { FactoryName = "Fac" + Tag, IsActive = true };
            var category = new MaterialCategory { Name = "Cat" + Tag, IsActive = true, Creator = "t", CreateTime = DateTime.Now };
            db.Customer.Add(customer); db.Factory.Add(factory); db.MaterialCategory.Add(category);
            // The first SaveChanges fills in the generated keys; category.Id, customer.CustomerNo
            // and factory.FactoryNo are read after it.
            db.SaveChanges();
            var material = new Material { Name = "Mat" + Tag, CategoryId = category.Id, CostPrice = 2, SailPrice = 5, PriceUnitId = 3, ForOrder = true, Creator = "t", CreateTime = DateTime.Now, IsActive = true };
            db.Material.Add(material);
            db.SaveChanges();
            // Customer price 7 and factory price 3 differ from the material's own sale price 5;
            // the price lookups must return 7 and 3, not 5.
            db.CustomerMaterial.Add(new CustomerMaterial { CustomerNo = customer.CustomerNo, MaterialId = material.Id, SailPrice = 7 });
            db.FactoryMaterial.Add(new FactoryMaterial { FactoryNo = factory.FactoryNo, MaterialId = material.Id, SailPrice = 3 });
            db.Contact.Add(new Contact { ContactName = "Li" + Tag, CustomerNo = customer.CustomerNo, IsActive = true, IsMain = true, Mobile = "13900000000" });
            db.SaveChanges();
            CustomerNo = customer.CustomerNo; FactoryNo = factory.FactoryNo; MaterialId = material.Id;
            // First throws when no active flow has a begin step, so the fixture needs at least one
            // in the database.
            Begin = db.WorkFlowStep.First(w => w.IsBeginPoint && w.WorkFlow.IsActive);
        }
        // The order template currently in effect; Basic puts it into every order header the tests
        // send.
        TemplateNo = Controller<OrderController>().GetOrderTemplate().TemplateNo;
        // Standard order totalling 30: Door is 2 × 5 = 10 with a factory line of 2 × 3 = 6 at the
        // fixture's factory, and Window is 4 × 5 = 20. The 6 comes back as ProductionAmount, and
        // the 30 appears in the change log after the edit to 15.
        Standard = Add("Add", 30, "", "[{\"MaterialId\":" + MaterialId + ",\"OrderName\":\"Door" + Tag + "\",\"Category\":\"c" + Tag + "\",\"Number\":2,\"Price\":5,\"Amount\":10,\"PriceUnitId\":3,\"FactoryNo\":" + FactoryNo
            + ",\"FactoryNumber\":2,\"FactoryPrice\":3,\"FactoryAmount\":6,\"MarketAmount\":10},{\"MaterialId\":" + MaterialId + ",\"OrderName\":\"Window" + Tag + "\",\"Category\":\"c" + Tag + "\",\"Number\":4,\"Price\":5,\"Amount\":20}]");
        // Simple order with one line of 3 × 4 = 12, placed on Begin's flow and step through the
        // extra header fields.
        Simple = Add("SimpleAdd", 12, ",\"WorkFlowNo\":" + Begin.WorkFlowNo + ",\"WorkFlowStepNo\":" + Begin.WorkFlowStepNo, "[{\"OrderName\":\"Sign" + Tag + "\",\"Category\":\"s" + Tag + "\",\"Number\":3,\"Price\":4,\"Amount\":12}]");
    }

    /// <summary>
    /// Builds the order header JSON: customer, contact, today's date, RealAmount and MarketAmount
    /// both set to amount, address "Road" + Tag, and the template. extra is spliced in just before
    /// the closing brace, so it must start with a comma; for example, ",\"OrderNo\":\"…\"" turns
    /// the header into an update payload for an existing order.
    /// </summary>
    public string Basic(int amount, string extra = "")
    {
        return "{\"CustomerNo\":" + CustomerNo + ",\"Contact\":\"Li" + Tag + "\",\"TransactionDate\":\"" + DateTime.Today.ToString("yyyy-MM-dd") + "\",\"RealAmount\":" + amount
            + ",\"MarketAmount\":" + amount + ",\"DeliveryAddress\":\"Road " + Tag + "\",\"TemplateNo\":" + TemplateNo + extra + "}";
    }

    /// <summary>
    /// Saves through the named action, then takes the customer's order with the latest CreatedTime
    /// as the new one. This only holds while no other order of this customer is created in between,
    /// which the constructor's two sequential calls keep.
    /// </summary>
    string Add(string action, int amount, string extra, string lines)
    {
        SaveOrder(action, Basic(amount, extra), lines);
        using (var db = new db9pm2cEntities())
            return db.Order.Where(o => o.CustomerNo == CustomerNo).OrderByDescending(o => o.CreatedTime).First().OrderNo;
    }

    /// <summary>
    /// ToList ends the query before the first RealDelete runs. Every order of the customer still
    /// present is removed, including any a test added and left behind.
    /// </summary>
    public void Dispose()
    {
        using (var db = new db9pm2cEntities())
            foreach (var no in db.Order.Where(o => o.CustomerNo == CustomerNo).Select(o => o.OrderNo).ToList())
                Json("/Order/RealDelete", "OrderNumber=" + no);
    }
}

/// <summary>
/// Ties OrderRows to the "Orders" collection: one instance is built before the first test of a
/// class marked with this collection and disposed after the last.
/// </summary>
[CollectionDefinition("Orders")]
public class OrderCollection : ICollectionFixture<OrderRows> { }

/// <summary>Orders: list, entry, simple entry, prices, work flow, payments, memos, attachments, recycle bin.</summary>
[Collection("Orders")]
public class OrderTests
{
    readonly OrderRows rows;
    public OrderTests(OrderRows rows) { this.rows = rows; }

    /// <summary>
    /// Each call uses a fresh context and eager-loads details, flows, memos and payments, so those
    /// collections stay readable after the context is disposed and always show the current rows.
    /// </summary>
    static Order Load(string no)
    {
        using (var db = new db9pm2cEntities())
            return db.Order.Include("OrderDetail").Include("OrderFlow").Include("OrderMemo").Include("OrderPayment").First(o => o.OrderNo == no);
    }

    [Fact]
    public void Order_list_filters_by_customer_and_key_and_pages()
    {
        string list = Page("/Order/Index?sCustomerNo=" + rows.CustomerNo);
        Assert.Contains(rows.Standard, list);
        Assert.Contains(rows.Simple, list);
        // The count must read 2; the Type and Bin orders other tests enter for this customer are
        // deleted before those tests end.
        Assert.Contains("共 2 条", list);
        // The total is computed from the current amounts, because other tests edit both orders.
        // For example, 30 + 12 shows as "42.0000", and after the edits 15 + 18 shows as "33.0000".
        Assert.StartsWith("合计 " + (Load(rows.Standard).Amount + Load(rows.Simple).Amount).ToString("0.0000") + " ", Text(list, "合计"));   // the amounts are shown
        // The key search matches the line name Sign + Tag, which only the simple order carries.
        string found = Page("/Order/Index?sKey=Sign" + rows.Tag);
        Assert.Contains(rows.Simple, found);
        Assert.DoesNotContain(rows.Standard, found);
        // Both orders fit on the first page, so page 2 must not list the standard order.
        Assert.DoesNotContain(rows.Standard, Page("/Order/Index?sCustomerNo=" + rows.CustomerNo + "&page=2"));
    }

    [Fact]
    public void Standard_order_is_entered_with_its_factory_order_shown_and_edited()
    {
        Assert.Contains("/Order/Add", Page("/Order/Create"));
        Assert.Contains("Window" + rows.Tag, Page("/Order/Edit?OrderNo=" + rows.Standard));
        Assert.Contains(rows.Standard, Page("/Order/OrderDetailInfo?orderNo=" + rows.Standard));
        // ProductionAmount 6 is Door's factory line, 2 × 3.
        var detail = D(Json("/Order/GetDetail", "OrderNo=" + rows.Standard)["Data"]);
        Assert.Equal(new[] { "Door" + rows.Tag, "Window" + rows.Tag }, ((object[])detail["OrderDetails"]).Select(d => (string)D(d)["OrderName"]).OrderBy(n => n));
        var factory = D(((object[])detail["Factories"]).Single());
        Assert.Equal("Fac" + rows.Tag, factory["FactoryName"]);
        Assert.Equal(6m, Convert.ToDecimal(factory["ProductionAmount"]));
        Assert.Equal(0, Json("/Order/GetOrderDetail", "OrderNo=" + rows.Standard)["IntResult"]);

        // A prepayment above the amount is refused and nothing is stored.
        var refused = Data(Licensed<OrderController>().Add(rows.Basic(5, ",\"PrePaid\":9,\"PrePaidPaymentType\":\"现金\""), "[]", "[]"));
        // A prepayment of 9 against an amount of 5 is answered with status 1.
        Assert.Equal(1, refused["status"]);
        // with product-type processing, an order sent without a workflow starts on the default one
        Jobs.SetCompanySetting("ProduceProcessType", "ProductType");
        try { Assert.Equal(0, Data(Licensed<OrderController>().Add(rows.Basic(5), "[{\"OrderName\":\"Type" + rows.Tag + "\",\"Number\":1,\"Price\":5,\"Amount\":5}]", "[]"))["status"]); }
        finally { Jobs.SetCompanySetting("ProduceProcessType", "WorkFlow"); }
        // The Type order is removed for good, keeping the customer's list at the two fixture
        // orders.
        using (var db = new db9pm2cEntities())
            Assert.Equal(0, Json("/Order/RealDelete", "OrderNumber=" + db.OrderDetail.First(d => d.OrderName == "Type" + rows.Tag).OrderNo)["Code"]);

        var order = Load(rows.Standard);
        var door = order.OrderDetail.First(d => d.OrderName.StartsWith("Door"));
        // Only Door is sent, keeping its Id and raising its number to 3 (3 × 5 = 15). Window is
        // left out, and afterwards one detail row remains.
        string lines = "[{\"Id\":" + door.Id + ",\"OrderName\":\"Door" + rows.Tag + "\",\"Category\":\"c" + rows.Tag + "\",\"Number\":3,\"Price\":5,\"Amount\":15,\"MaterialId\":" + rows.MaterialId + "}]";
        var basic = rows.Basic(15, ",\"OrderNo\":\"" + rows.Standard + "\"");
        Assert.NotEqual(1, Data(Licensed<OrderController>().Update(basic, lines))["IntResult"]); // 9: saved, no "报表查看" entry in the permission list
        order = Load(rows.Standard);
        Assert.Equal(15m, order.Amount);
        Assert.Equal(3m, order.OrderDetail.Single().Number);
        // The newest log entry of the order records the amount change from 30.00 to 15.00.
        using (var db = new db9pm2cEntities())
            Assert.EndsWith("30.00修改为¤15.00", db.OrderLog.Where(l => l.OrderNo == rows.Standard).OrderByDescending(l => l.OrderLogNo).First().Operation);
        // The same payload with an order number that does not exist comes back with the no-entity
        // message.
        Assert.Equal(BaseController.MSG_NoEntityFound, Data(Licensed<OrderController>().Update(basic.Replace(rows.Standard, "none"), lines))["StringResult"]);
    }

    [Fact]
    public void Simple_order_is_entered_and_edited()
    {
        Assert.Contains("/Order/SimpleAdd", Page("/Order/SimpleCreate"));
        string page = Page("/Order/SimpleEdit?OrderNo=" + rows.Simple);
        Assert.Contains("Sign" + rows.Tag, page);
        Assert.Contains("/Order/SimpleUpdate", page);
        var line = Load(rows.Simple).OrderDetail.Single();
        // Sign keeps its Id and is updated; Pole has no Id and is added. The new total is 12 + 6 =
        // 18.
        string lines = "[{\"Id\":" + line.Id + ",\"OrderName\":\"Sign" + rows.Tag + "\",\"Number\":3,\"Price\":4,\"Amount\":12},{\"OrderName\":\"Pole" + rows.Tag + "\",\"Number\":1,\"Price\":6,\"Amount\":6}]";
        var answer = Data(Licensed<OrderController>().SimpleUpdate(rows.Basic(18, ",\"OrderNo\":\"" + rows.Simple + "\""), lines, "[]"));
        Assert.Equal(0, answer["Code"]);
        var order = Load(rows.Simple);
        Assert.Equal(18m, order.Amount);
        // Only rows not flagged IsDeleted are counted.
        Assert.Equal(2, order.OrderDetail.Count(d => !d.IsDeleted));
    }

    [Fact]
    public void Order_form_helpers_answer_prices_history_customers_and_contacts()
    {
        var price = Json("/Order/GetCustomerAndFactoryPrice", "CustomerNo=" + rows.CustomerNo + "&FactoryNo=" + rows.FactoryNo + "&MaterialId=" + rows.MaterialId);
        Assert.Equal(7m, Convert.ToDecimal(price["CustomerPrice"]));
        Assert.Equal(3m, Convert.ToDecimal(price["FactoryPrice"]));
        Assert.Equal(7m, Convert.ToDecimal(Json("/Order/GetCustomerPrice", "CustomerNo=" + rows.CustomerNo + "&MaterialId=" + rows.MaterialId)["Data"]));
        Assert.Equal(0, Json("/Order/GetMaterialTechnicsWithCFPrice", "MaterialId=" + rows.MaterialId + "&CustomerNo=" + rows.CustomerNo + "&FactoryNo=" + rows.FactoryNo)["a"]);
        // The history price is 5, taken from the standard order's lines in category "c" + Tag,
        // which were priced at 5.
        Assert.Equal(5m, Convert.ToDecimal(Json("/Order/GetOrderHistoryPrice", "CustomerNo=" + rows.CustomerNo + "&CategoryNo=c" + rows.Tag)["Price"]));
        Assert.NotEmpty((object[])Json("/Order/GetOrderHistoryByCategoryAndCustomer", "CustomerNo=" + rows.CustomerNo + "&CategoryNo=c" + rows.Tag)["data"]);
        Assert.Contains("Cust" + rows.Tag, ToJson(Json("/Order/GetAutoCompleteCustomer", "orderNo=" + rows.Simple)));
        Assert.Contains("Fac" + rows.Tag, ToJson(Json("/Order/GetJsonCustomerFactoryPriceUnit", "orderNo=" + rows.Simple)["FactoryList"]));
        // an order number or quotation that is not there leaves only the active choices
        Assert.Contains("Fac" + rows.Tag, ToJson(Json("/Order/GetJsonCustomerFactoryPriceUnit", "orderNo=none" + rows.Tag)["FactoryList"]));
        // int.MaxValue stands for a quotation that does not exist.
        Assert.Contains("Fac" + rows.Tag, ToJson(Json("/Order/GetJsonCustomerFactoryPriceUnit", "quotationId=" + int.MaxValue)["FactoryList"]));
        Assert.Contains("Li" + rows.Tag, ToJson(Json("/Order/GetContactAndPaymentType", "CustomerNo=" + rows.CustomerNo)["ContactList"]));
        // An empty technic list adds no price.
        Assert.Equal(0m, Licensed<OrderController>().GetTechnicPriceFromTechnicObject(rows.MaterialId, "[]"));
        Assert.Contains(rows.Standard, Page("/Order/QueryPrice?sCustomerNo=" + rows.CustomerNo));
    }

    [Fact]
    public void Order_moves_to_the_next_work_flow_step_with_a_cooperator()
    {
        // The order still sits on the begin step, so StepName is that step's name. FollowUps lists
        // the steps that may follow, and the first one is used as the target.
        var next = D(Json("/Order/GetOrderNextStep", "OrderNo=" + rows.Simple)["Model"]);
        Assert.Equal(rows.Begin.WorkFlowStepName, next["StepName"]);
        string step = (string)At(next, "FollowUps", 0, "ItemValue");
        Assert.Equal(0, Json("/Order/GetWorkFlowNextSteps", "WorkFlowNo=" + rows.Begin.WorkFlowNo + "&WorkFlowStepNo=" + rows.Begin.WorkFlowStepNo)["Code"]);
        Assert.Equal(0, Json("/Order/GetWorkFlowStepUsers", "WorkFlowStepNo=" + step)["Code"]);
        // The cooperator list is JSON of ItemValue/ItemText pairs, URL-escaped because it travels
        // in the form body.
        Assert.Equal(0, Json("/Order/ChangeCurrentStepCooperators", "OrderNo=" + rows.Simple + "&cooperators=" + Uri.EscapeDataString("[{\"ItemValue\":\"1\",\"ItemText\":\"admin\"}]"))["result"]);
        using (var db = new db9pm2cEntities())
            Assert.True(db.OrderUser.Any(u => u.OrderNo == rows.Simple && u.UserId == 1 && u.IsCooperator));
        // With NextType empty and no WorkFlowStepNo given, the call is followed by the current
        // step showing user 1 as its handler.
        Assert.Equal(0, Json("/Order/OrderFlowToNext", "OrderNo=" + rows.Simple + "&UserId=1&NextType=&cooperators=[]")["result"]);
        Assert.Equal(1, D(Json("/Order/GetOrderCurrentStep", "OrderNo=" + rows.Simple)["Model"])["UserId"]);
        // Handing the step on to the step it is already at is refused.
        Assert.Equal(1, Json("/Order/OrderFlowToNext", "OrderNo=" + rows.Simple + "&WorkFlowStepNo=" + rows.Begin.WorkFlowStepNo + "&UserId=1&NextType=CompleteStatus&cooperators=[]")["result"]);
        // Moving on to the follow-up step with CompleteStatus succeeds.
        Assert.Equal(0, Json("/Order/OrderFlowToNext", "OrderNo=" + rows.Simple + "&WorkFlowStepNo=" + step + "&UserId=1&NextType=CompleteStatus&cooperators=[]")["result"]);
        var order = Load(rows.Simple);
        // Exactly two flow rows lie on the begin step and the new step together.
        Assert.Equal(2, order.OrderFlow.Count(f => f.WorkFlowStepNo == int.Parse(step) || f.WorkFlowStepNo == rows.Begin.WorkFlowStepNo));
        using (var db = new db9pm2cEntities())
            Assert.Equal(db.WorkFlowStep.Find(int.Parse(step)).StatusNo, order.OrderStatusNo);
    }

    [Fact]
    public void Payments_and_invoices_set_the_payment_status()
    {
        // The amount is read now, because the simple-order test may already have raised it to 18;
        // paying one more than it is refused.
        decimal amount = Load(rows.Simple).Amount;
        Assert.Equal("收款金额大于欠款金额，请检查", Json("/Order/PaymentAdd", "OrderNo=" + rows.Simple + "&PaymentAmount=" + (amount + 1) + "&PaymentType=现金&PaymentMemo=")["Message"]);
        // An unknown payment type is answered with the no-entity message.
        Assert.Equal(BaseController.MSG_NoEntityFound, Json("/Order/PaymentAdd", "OrderNo=" + rows.Simple + "&PaymentAmount=1&PaymentType=none&PaymentMemo=")["Message"]);
        Assert.Equal(0, Json("/Order/PaymentAdd", "OrderNo=" + rows.Simple + "&PaymentAmount=2&PaymentType=现金&PaymentMemo=first" + rows.Tag)["ErrorCode"]);
        // Paying 2 of the amount leaves the order part-paid, status "2".
        Assert.Equal("2", Load(rows.Simple).PaymentStatus);
        // The batch payment covers the remaining amount − 2, so the order becomes paid in full
        // ("3"), Paid equals Amount, and there are two payment rows.
        Assert.Equal(0, Json("/Order/BatchPaymentAdd", "OrderNos=" + rows.Simple + "&PaymentAmount=" + (Load(rows.Simple).Amount - 2) + "&PaymentType=现金&PaymentMemo=rest")["ErrorCode"]);
        var order = Load(rows.Simple);
        Assert.Equal("3", order.PaymentStatus);
        Assert.Equal(order.Amount, order.Paid);
        Assert.Equal(2, order.OrderPayment.Count);
        var detail = D(Json("/Order/GetPaymentDetail", "OrderNo=" + rows.Simple)["Data"]);
        Assert.Equal("已支付", detail["PaymentStatus"]);
        Assert.Contains("first" + rows.Tag, (string)detail["History"]);
        // Order numbers are comma-separated, and both orders end up invoiced.
        Assert.Equal(0, Json("/Order/BatchInvoiceAdd", "OrderNos=" + rows.Simple + "," + rows.Standard)["ErrorCode"]);
        Assert.True(Load(rows.Standard).IsInvoiced && Load(rows.Simple).IsInvoiced);
    }

    [Fact]
    public void Memos_are_added_and_shown_with_the_delivery_details()
    {
        // The memo is sent with surrounding spaces, and Addition1 holds it trimmed.
        var memo = D(Json("/Order/AddOrderMemo", "OrderNo=" + rows.Standard + "&Memo=" + Uri.EscapeDataString(" call first " + rows.Tag + " "))["ObjResult"]);
        Assert.Equal("call first " + rows.Tag, memo["Addition1"]);
        // An unknown order number gives IntResult 1.
        Assert.Equal(1, Json("/Order/AddOrderMemo", "OrderNo=none&Memo=x")["IntResult"]);
        var detail = D(Json("/Order/GetDetail", "OrderNo=" + rows.Standard)["Data"]);
        Assert.Contains("call first " + rows.Tag, ToJson(detail["OrderMemos"]));
        var install = Json("/Order/GetInstallationMemo?OrderNos=" + rows.Standard);
        Assert.Equal("Road " + rows.Tag, install["DeliveryAddress"]);
    }

    /// <summary>Server.MapPath in-process answers under the site folder, as the hosted site would.</summary>
    class SiteContext : System.Web.HttpContextWrapper
    {
        /// <summary>
        /// Path.Combine drops the base when the last part is rooted, so leading '~' and '/' are
        /// trimmed to keep "~/x" under the site folder beside the test binaries.
        /// </summary>
        class SiteServer : System.Web.HttpServerUtilityWrapper
        {
            public SiteServer() : base(System.Web.HttpContext.Current.Server) { }
            public override string MapPath(string path) { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../002_ComwelnozaClientWeb/src", path.TrimStart('~', '/')); }
        }
        public SiteContext() : base(System.Web.HttpContext.Current) { }
        /// <summary>
        /// Each access returns a new wrapper around the current request's server object.
        /// </summary>
        public override System.Web.HttpServerUtilityBase Server { get { return new SiteServer(); } }
    }

    /// <summary>
    /// Signs in, then gives the controller the SiteContext, so Server.MapPath through its context
    /// resolves into the site folder.
    /// </summary>
    static OrderController Uploader()
    {
        Site.SignIn();
        var controller = new OrderController();
        controller.ControllerContext = new ControllerContext(new SiteContext(), new System.Web.Routing.RouteData(), controller);
        return controller;
    }

    [Fact]
    public void Attachments_are_uploaded_listed_downloaded_and_deleted()
    {
        // An .aspx file is refused with an error message in Data.ErrorInfo.
        var refused = Data(Uploader().FileUpload(new Upload("page.aspx", System.Text.Encoding.UTF8.GetBytes("x")), rows.Standard));
        Assert.Equal("文件类型不支持上传", D(refused["Data"])["ErrorInfo"]);
        var uploaded = D(Data(Uploader().FileUpload(new Upload("plan.txt", System.Text.Encoding.UTF8.GetBytes("plan " + rows.Tag)), rows.Standard))["Data"]);
        Assert.Equal(0, uploaded["Flag"]);
        var listed = D(((object[])Json("/Order/GetOrderAttachments", "OrderNo=" + rows.Standard)["Attachments"]).Single());
        Assert.Equal("plan.txt", listed["ItemText"]);
        // The download points at the stored file on disk, whose text is checked, and whose removal
        // is checked after the delete.
        var file = (FilePathResult)Site.Controller<OrderController>().DownLoadAttachment(int.Parse((string)listed["ItemValue"]));
        Assert.Equal("plan " + rows.Tag, System.IO.File.ReadAllText(file.FileName));
        // a link (a GET) deletes nothing; the page's button posts
        Assert.Equal(404, Site.Page("/Order/DeleteAttachment?OrderNo=" + rows.Standard + "&FileNo=" + listed["ItemValue"]).Status);
        Assert.NotEmpty((object[])Json("/Order/GetOrderAttachments", "OrderNo=" + rows.Standard)["Attachments"]);
        // The POST deletes the attachment: Flag 0, an empty list, and the file gone from disk.
        Assert.Equal(0, Json("/Order/DeleteAttachment", "OrderNo=" + rows.Standard + "&FileNo=" + listed["ItemValue"])["Flag"]);
        Assert.Empty((object[])Json("/Order/GetOrderAttachments", "OrderNo=" + rows.Standard)["Attachments"]);
        Assert.False(System.IO.File.Exists(file.FileName));
    }

    [Fact]
    public void Deleted_order_goes_to_the_recycle_bin_is_restored_and_deleted_for_good()
    {
        Assert.Equal(0, Data(Licensed<OrderController>().Add(rows.Basic(8), "[{\"OrderName\":\"Bin" + rows.Tag + "\",\"Number\":1,\"Price\":8,\"Amount\":8}]", "[]"))["status"]);
        string no;
        using (var db = new db9pm2cEntities())
            no = db.OrderDetail.First(d => d.OrderName == "Bin" + rows.Tag).OrderNo;
        // Delete only clears IsActive, so the order moves to the recycle bin and leaves the
        // customer's list.
        Assert.Equal(0, Json("/Order/Delete", "OrderNumber=" + no)["Code"]);
        Assert.False(Load(no).IsActive);
        Assert.Contains(no, Page("/Order/Recycle"));
        Assert.DoesNotContain(no, Page("/Order/Index?sCustomerNo=" + rows.CustomerNo));
        // Restore takes a comma-separated list; the already active standard order in it does not
        // make the call fail.
        Assert.Equal(0, Json("/Order/Restore", "OrderNumber=" + no + "," + rows.Standard)["Code"]);
        Assert.True(Load(no).IsActive);
        // A trailing comma in the list is accepted.
        Assert.Equal(0, Json("/Order/RealDelete", "OrderNumber=" + no + ",")["Code"]);
        using (var db = new db9pm2cEntities())
            Assert.False(db.Order.Any(o => o.OrderNo == no));
        // Once the row is gone, Delete answers a non-zero code.
        Assert.NotEqual(0, Json("/Order/Delete", "OrderNumber=" + no)["Code"]);
    }

    [Fact]
    public void Installation_sheet_is_printed_with_the_orders_address_and_memo_or_the_ones_typed()
    {
        // The list and the detail page both call installation('…') and carry the address and memo
        // inputs instead of a direct print link.
        foreach (string page in new[] { Page("/Order/Index?sCustomerNo=" + rows.CustomerNo), Page("/Order/OrderDetailInfo?orderNo=" + rows.Standard) })
        {
            Assert.DoesNotContain("PrintInstallation?OrderNos=", page);
            Assert.Contains("installation('" + rows.Standard + "')", page);
            Assert.Contains("<input name=\"deliveryAddress\" /> 安装备注 <input name=\"installMemo\" />", page);
        }
        // the form opens with the order's own values (GetInstallationMemo) and sends them, changed or not
        var own = Parse(Page("/Order/GetInstallationMemo?OrderNos=" + rows.Standard));
        string address = (string)own["DeliveryAddress"], memo = (string)own["InstallMemo"];
        Assert.Equal("Road " + rows.Tag, address);
        // Printing with the order's own values leaves the stored address unchanged.
        Page("/Order/PrintInstallation?" + Form("OrderNos", rows.Standard, "deliveryAddress", address, "installMemo", memo));
        Assert.Equal(address, Load(rows.Standard).DeliveryAddress);
        // Typed values are stored on the order.
        Page("/Order/PrintInstallation?" + Form("OrderNos", rows.Standard, "deliveryAddress", "New road", "installMemo", "二楼"));
        Assert.Equal("二楼", Load(rows.Standard).InstallMemo);
        Assert.Equal("New road", Load(rows.Standard).DeliveryAddress);
        // The PDF print also stores the address it is given, which puts "Road" + Tag back for the
        // memo test.
        Controller<PdfController>().PrintInstallationPdf(rows.Standard, memo, address);
        Assert.Equal(address, Load(rows.Standard).DeliveryAddress);
    }

    [Fact]
    public void Entry_pages_open_on_the_active_flow_and_offer_its_steps_by_name()
    {
        foreach (var entry in new[] { "Create", "SimpleCreate" })
        {
            string page = Page("/Order/" + entry);
            // Singleline lets .*? run across line breaks between the select tag and its selected
            // option; group 1 is the flow number.
            string flow = System.Text.RegularExpressions.Regex.Match(page, "<select name=\"WorkFlowNo\".*?<option value=\"(\\d+)\" selected>", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
            Assert.True(Controller<OrderController>().Context.WorkFlow.Find(int.Parse(flow)).IsActive);
            // The step list starts empty and is filled by the page's post to GetWorkFlowSteps.
            Assert.Contains("<select name=\"WorkFlowStepNo\" id=\"WorkFlowStepNo\"></select>", page);
            Assert.Contains("post('/Chart/GetWorkFlowSteps'", page);
            // the page offers the flow's steps by name and chooses the first: saving with these defaults works
            var step = L(Json("/Chart/GetWorkFlowSteps", "WorkFlowNo=" + flow)["data"]).Select(D).First(i => (string)i["ItemValue"] != "");
            NewOrder(entry == "Create" ? "Add" : "SimpleAdd", Unique("默认"), int.Parse(flow), int.Parse((string)step["ItemValue"]), 0);
        }
    }

    [Fact]
    public void Work_flow_buttons_send_the_cooperators_chosen_among_the_steps_users()
    {
        string page = Page("/Order/OrderDetailInfo?orderNo=" + rows.Simple);
        // The detail page's buttons append the checked cooperators to both the step move and the
        // cooperator change.
        Assert.Contains("&NextType=CompleteStatus&cooperators=' + cooperators()", page);
        Assert.Contains("'OrderNo=" + rows.Simple + "&cooperators=' + cooperators()", page);
        string tag = Unique();
        int admin, first, second, flow;
        int[] steps;
        using (var db = Db())
        {
            admin = db.User.First(u => u.LoginId == Site.AdminLoginId).UserId;
            first = NewUser(db, "甲" + tag); second = NewUser(db, "乙" + tag);
            // A flow whose steps offer the two new users; its number comes back through flow.
            steps = NewFlow(db, tag, first + "," + second, out flow);
        }
        try
        {
            string no = NewOrder("SimpleAdd", "协" + tag, flow, steps[0], admin);
            // the page offers the step's users (GetOrderNextStep) and sends the checked ones as SimpleItemList
            var offered = L(At(Json("/Order/GetOrderNextStep", "OrderNo=" + no), "Model", "TeamUserIds"));
            // Both users of the step are offered.
            Assert.Equal(2, offered.Count);
            // All offered users are sent back as cooperators while admin takes the next step.
            Assert.Equal(0, Post("/Order/OrderFlowToNext", "OrderNo", no, "WorkFlowStepNo", steps[1], "UserId", admin, "NextType", "CompleteStatus", "cooperators", ToJson(offered))["result"]);
            var current = D(Json("/Order/GetOrderCurrentStep", "OrderNo=" + no)["Model"]);
            Assert.Equal(admin, current["UserId"]);
            // Ordinal order puts 乙 (U+4E59) before 甲 (U+7532).
            Assert.Equal(new[] { "乙" + tag, "甲" + tag }, L(current["Cooperators"]).Select(u => (string)D(u)["ItemText"]).OrderBy(n => n, StringComparer.Ordinal));
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // With cooperators counted, each new user is credited with 1 in today's performance
            // row.
            string performance = Text(Page("/Chart/UserPerformance?CalCooperator=true&TBeginDate=" + today + "&TEndDate=" + today), "制作" + tag);
            Assert.Contains("甲" + tag + " 1 ", performance);
            Assert.Contains("乙" + tag + " 1 ", performance);
        }
        finally { RemoveUsers(first, second); }
    }

    [Fact]
    public void Order_and_quotation_lines_carry_a_report_category_to_the_order_chart()
    {
        foreach (var form in new[] { "Create", "SimpleCreate", "QuotationCreate", "QuotationSimpleCreate" })
            Assert.Contains("name=\"ReportCategory\"", Page("/Order/" + form));
        string tag = Unique();
        // Two lines with different report categories; the chart for today must list both.
        NewOrder("SimpleAdd", "报表" + tag, rows.Begin.WorkFlowNo, rows.Begin.WorkFlowStepNo, 0,
            new[] { new { OrderName = "a", ReportCategory = "甲" + tag, Number = 1, Price = 5, Amount = 5 }, new { OrderName = "b", ReportCategory = "乙" + tag, Number = 1, Price = 7, Amount = 7 } });
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        var categories = L(At(Json("/Chart/GetOrderData?sb=" + today + "&se=" + today), "Data", "Categories"));
        Assert.Contains("甲" + tag, categories);
        Assert.Contains("乙" + tag, categories);
    }
}
