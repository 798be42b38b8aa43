/*
 * Tests for the customer, contact, factory and category features, run through HTTP pages and JSON
 * calls via TestKit and through controllers called directly. Names come from Unique, so tests that
 * share the database don't run into each other's rows. Rows that the web Add would refuse, such as
 * customers past the tenth or duplicate full names, are written straight to the tables through Db.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using NPOI.SS.UserModel;
using Xunit;
using static TestKit;

/// <summary>Customers, contacts, factories and customer categories, as the signed-in admin.</summary>
public class CustomerTests
{
    /// <summary>A customer row of its own, straight into the table (Add stops at ten rows on an unlicensed site).</summary>
    internal static Customer NewCustomer(string name, string loginId = null, string password = null)
    {
        using (var db = Db())
        {
            // CanLogin is set only when a password is given, and the password is stored as the
            // MD5Utility.MD5Encrypt output so the portal sign-in can compare against it.
            var customer = new Customer { CustomerFullName = name + " 有限公司", CustomerShortName = name, SearchKey = name, IsOrganization = true, IsActive = true, CreatedDate = DateTime.Now, LoginId = loginId, CanLogin = password != null, Password = password == null ? null : Com._welnoza.ClientWeb.Utilities.MD5Utility.MD5Encrypt(password) };
            db.Customer.Add(customer);
            db.SaveChanges();
            return customer;
        }
    }

    [Fact]
    public void Customers_are_added_found_by_keyword_edited_and_deleted()
    {
        string name = Unique("客户");
        // Add is called on a controller obtained from Licensed; the unlicensed-site test instead
        // posts to /Customer/Add.
        var controller = Licensed<CustomerController>();
        // Add's second argument ends up as a contact listed with the customer's phone, as "张三
        // 13900000001" on the index page shows.
        var first = Data(controller.Add(new Customer { CustomerFullName = name + "甲公司", CustomerShortName = name + "甲", SearchKey = name, Phone = "13900000001" }, "张三"));
        var second = Data(controller.Add(new Customer { CustomerFullName = name + "乙公司", CustomerShortName = name + "乙", SearchKey = name, Phone = "02100000001" }, "李四"));
        Assert.Equal(0, first["Code"]);

        string page = Page("/Customer/Index?Keywords=" + HttpUtility.UrlEncode(name));
        Assert.Contains(name + "甲公司", page);
        Assert.Contains(name + "乙公司", page);
        Assert.Contains("张三 13900000001", page);

        int no = (int)second["CustomerNo"];
        Assert.Equal(0, Data(controller.Update(new Customer { CustomerNo = no, CustomerFullName = name + "丙公司", CustomerShortName = name + "丙", SearchKey = name, IsActive = true }))["Code"]);
        // GetCustomer wraps the stored entity under "DbModel".
        Assert.Equal(name + "丙公司", At(Json("/Customer/GetCustomer", "customerNo=" + no), "DbModel", "CustomerFullName"));

        Assert.Equal(0, Json("/Customer/Delete", "customerNo=" + no)["Code"]);
        // Once deleted, the customer no longer shows up in a keyword search.
        Assert.DoesNotContain(name + "丙公司", Page("/Customer/Index?Keywords=" + HttpUtility.UrlEncode(name)));
    }

    [Fact]
    public void A_customer_whose_full_or_short_name_is_taken_is_refused()
    {
        string name = Unique("重名");
        var controller = Licensed<CustomerController>();
        Assert.Equal(0, Data(controller.Add(new Customer { CustomerFullName = name + "公司", CustomerShortName = name }, null))["Code"]);
        // The repeated short name is refused with the same full-name message as a repeated full
        // name.
        var again = Data(controller.Add(new Customer { CustomerFullName = name + "另一公司", CustomerShortName = name }, null));
        Assert.Equal("客户全称已存在", again["Message"]);
        int other = (int)Data(controller.Add(new Customer { CustomerFullName = name + "二公司", CustomerShortName = name + "二" }, null))["CustomerNo"];
        // Renaming onto another customer's full name is refused as well.
        Assert.Equal("客户全称已存在", Data(controller.Update(new Customer { CustomerNo = other, CustomerFullName = name + "公司", CustomerShortName = name + "二" }))["Message"]);
    }

    [Fact]
    public void An_unlicensed_site_takes_no_customer_past_the_tenth()
    {
        using (var db = Db())
        {
            // Writing straight to the table brings it up to ten rows without going through Add; a
            // table that already holds ten or more gets nothing new.
            for (int n = db.Customer.Count(); n < 10; n++) NewCustomer(Unique("凑数"));
        }
        string name = Unique("未授权");
        // Posting to the site skips the Licensed controller, so the ten-row limit applies and Code
        // is 1.
        var answer = Json("/Customer/Add", "CustomerFullName=" + HttpUtility.UrlEncode(name) + "&CustomerShortName=" + HttpUtility.UrlEncode(name));
        Assert.Equal(1, answer["Code"]);
        Assert.Contains("未授权", (string)answer["Message"]);
    }

    [Fact]
    public void Customers_with_the_same_name_are_listed_for_checking()
    {
        string name = Unique("同名");
        using (var db = Db())
        {
            // Both rows share a full name, which Add would refuse, so they are written directly.
            db.Customer.Add(new Customer { CustomerFullName = name, CustomerShortName = name + "1", CreatedDate = DateTime.Now, IsActive = true });
            db.Customer.Add(new Customer { CustomerFullName = name, CustomerShortName = name + "2", CreatedDate = DateTime.Now, IsActive = true });
            db.SaveChanges();
        }
        string page = Page("/Customer/DuplicatedNameCheck");
        Assert.Contains(name + "1", page);
        Assert.Contains(name + "2", page);
    }

    [Fact]
    public void A_reset_portal_password_lets_the_customer_in()
    {
        var customer = NewCustomer(Unique("重置"), Unique("r"), "old-password");
        Assert.Equal(0, Json("/Customer/ResetPassword", "CustomerNo=" + customer.CustomerNo + "&Password=new-password")["Code"]);
        // The old password no longer works; each sign-in uses a fresh CookieContainer so the
        // attempts don't share a session.
        Assert.Equal(1, PortalTests.SignIn(customer.LoginId, "old-password", new System.Net.CookieContainer())["Code"]);
        Assert.Equal(0, PortalTests.SignIn(customer.LoginId, "new-password", new System.Net.CookieContainer())["Code"]);
    }

    [Fact]
    public void Deposits_are_listed_with_their_totals_and_raise_the_balance_which_then_blocks_deleting()
    {
        var customer = NewCustomer(Unique("充值"));
        Assert.Equal(0, Json("/Customer/AddDeposite", "CustomerNo=" + customer.CustomerNo + "&RealAmount=100&FreeAmount=10&Memo=first")["Code"]);
        Assert.Equal(0, Json("/Customer/AddDeposite", "CustomerNo=" + customer.CustomerNo + "&RealAmount=50&FreeAmount=0&Memo=second")["Code"]);
        // A customer number that exists nowhere is refused with a message and not an exception.
        Assert.Equal("当前客户在数据库中不存在", Json("/Customer/AddDeposite", "CustomerNo=-1&RealAmount=1&FreeAmount=0")["Message"]);

        string page = Page("/Customer/Deposit?CustomerNo=" + customer.CustomerNo);
        Assert.Contains("first", page);
        Assert.Contains("second", page);
        // Totals: real 100 + 50 = 150, free 10 + 0 = 10.
        Assert.Contains("<td>合计</td><td>150.0000</td><td>10.0000</td>", page);
        // The balance counts both kinds: 150 + 10 = 160.
        Assert.Equal(160m, Convert.ToDecimal(At(Json("/Customer/GetCustomer", "customerNo=" + customer.CustomerNo), "DbModel", "Balance")));
        Assert.Equal("客户账户有余额，不允许删除！", Json("/Customer/Delete", "customerNo=" + customer.CustomerNo)["Message"]);
    }

    static Dictionary<string, object> Import(params string[][] rows)
    {
        // The rows are built into a sheet named "客户" and uploaded as customers.xls; the answer's
        // Data part is returned.
        var answer = Data(Controller<CustomerController>().FileUpload(new Upload("customers.xls", Book("客户", rows))));
        return D(answer["Data"]);
    }

    /// <summary>
    /// Thirteen columns; indexes 7 to 12 hold three contact name and phone pairs.
    /// </summary>
    static readonly string[] ImportHeader = "客户全称,客户简称,搜索码,电话,地址,备注,客户类型,第一联系人,手机/座机,第二联系人,手机/座机,第三联系人,手机/座机".Split(',');

    [Fact]
    public void Customers_are_imported_from_an_excel_file_with_their_contacts()
    {
        Assert.Contains("name=\"fileToUpload\"", Page("/Customer/Import"));
        string name = Unique("导入");
        // The first row gives only a full name and two contacts; the second gives a short name and
        // a search key.
        var answer = Import(ImportHeader,
            new[] { name + "甲", "", "", "", "", "", "", "王五", "13911112222", "赵六", "021-5555", "", "" },
            new[] { name + "乙", name + "乙简", "yi", "", "", "", "", "", "", "", "", "", "" });
        Assert.Equal(0, answer["Code"]);
        Assert.Equal(2, answer["CustomerCount"]);
        using (var db = Db())
        {
            var first = db.Customer.Include("Contact").Single(m => m.CustomerFullName == name + "甲");
            // With no short name given, the full name is used for it.
            Assert.Equal(name + "甲", first.CustomerShortName);
            Assert.NotNull(first.LoginId);
            // Ordering on the false/true test puts 王五 first; the first contact becomes main, and
            // Mobile ?? Phone shows whichever number was filled.
            Assert.Equal(new[] { "王五 13911112222 True", "赵六 021-5555 False" }, first.Contact.OrderBy(m => m.ContactName == "赵六").Select(m => m.ContactName + " " + (m.Mobile ?? m.Phone) + " " + m.IsMain));
            Assert.Equal("yi", db.Customer.Single(m => m.CustomerFullName == name + "乙").SearchKey);
        }
    }

    [Fact]
    public void An_import_with_another_header_a_known_name_or_an_unknown_category_is_refused()
    {
        var wrong = (string[])ImportHeader.Clone();
        // One changed header cell is enough for the whole file to be refused.
        wrong[5] = "描述";
        Assert.StartsWith("Excel格式不正确", (string)Import(wrong, new[] { Unique("导入") })["Message"]);
        var known = NewCustomer(Unique("已有"));
        Assert.StartsWith("客户全称已存在[" + known.CustomerFullName, (string)Import(ImportHeader, new[] { known.CustomerFullName })["Message"]);
        string name = Unique("导入"), good = Unique("导入");
        // The unknown category sits on the second row and the message names that row's full name.
        Assert.Equal("客户类型不存在:[" + name, (string)Import(ImportHeader, new[] { good }, new[] { name, "", "", "", "", "", Unique("类型") })["Message"]);
        // The valid first row was not saved either, so a refused import stores none of its rows.
        using (var db = Db()) Assert.False(db.Customer.Any(m => m.CustomerFullName == good));
    }

    [Fact]
    public void Factories_are_added_listed_edited_and_deleted()
    {
        string name = Unique("工厂");
        // Contact is sent with a CRLF between two names, URL-encoded.
        var first = Json("/Customer/AddFactory", "FactoryName=" + name + "A&SearchKey=" + name + "&Contact=" + HttpUtility.UrlEncode("老王\r\n老李") + "&Phone=021-1");
        Json("/Customer/AddFactory", "FactoryName=" + name + "B&SearchKey=" + name);
        // Another factory of the same name is refused.
        Assert.Equal("材料供应商名称已存在", Json("/Customer/AddFactory", "FactoryName=" + name + "B")["Message"]);

        string page = Page("/Customer/Factory?Keywords=" + name);
        Assert.Contains(name + "A", page);
        Assert.Contains(name + "B", page);

        int no = (int)first["FactoryNo"];
        // Renaming onto another factory's name is refused as well.
        Assert.Equal("材料供应商名称已存在", Json("/Customer/UpdateFactory", "FactoryNo=" + no + "&FactoryName=" + name + "B")["Message"]);
        Assert.Equal(0, Json("/Customer/UpdateFactory", "FactoryNo=" + no + "&FactoryName=" + name + "C&SearchKey=" + name + "&Mobile=13900000000")["Code"]);
        Assert.Equal("13900000000", Json("/Customer/GetFactory", "FactoryNo=" + no)["Mobile"]);

        Assert.Equal(0, Json("/Customer/DeleteFactory", "FactoryNo=" + no)["Code"]);
        Assert.DoesNotContain(name + "C", Page("/Customer/Factory?Keywords=" + name));
        // Deleting an id that is already gone returns MSG_NoEntityFound.
        Assert.Equal(BaseController.MSG_NoEntityFound, Json("/Customer/DeleteFactory", "FactoryNo=" + no)["Message"]);
    }

    [Fact]
    public void Customer_categories_are_added_listed_renamed_and_deleted_unless_a_customer_has_one()
    {
        string name = Unique("类型");
        Assert.Equal(0, Json("/Customer/CategoryAdd", "Name=" + name + "A&Color=red")["Code"]);
        Json("/Customer/CategoryAdd", "Name=" + name + "B");
        // Repeating a category name is refused.
        Assert.Equal("客户类型名称已存在", Json("/Customer/CategoryAdd", "Name=" + name + "B")["Message"]);
        Assert.Contains(name + "B", Page("/Customer/Category"));

        int a, b;
        using (var db = Db())
        {
            a = db.CustomerCategory.Single(m => m.Name == name + "A").Id;
            b = db.CustomerCategory.Single(m => m.Name == name + "B").Id;
        }
        // Renaming onto another category's name is refused as well.
        Assert.Equal("客户类型名称已存在", Json("/Customer/CategoryUpdate", "Id=" + a + "&Name=" + name + "B")["Message"]);
        Assert.Equal(0, Json("/Customer/CategoryUpdate", "Id=" + a + "&Name=" + name + "C&Color=blue")["Code"]);
        Assert.Contains(name + "C", Page("/Customer/Category"));

        var customer = NewCustomer(Unique("有类型"));
        using (var db = Db())
        {
            db.Customer.Find(customer.CustomerNo).CategoryId = b;
            db.SaveChanges();
        }
        Assert.Contains(customer.CustomerShortName, Page("/Customer/Index?sCategory=" + b));
        // A category that a customer still uses cannot be deleted; unused one A (renamed C) can.
        Assert.Equal("客户类型已被客户绑定，不允许删除！", Json("/Customer/DeleteCategory", "Id=" + b)["Message"]);
        Assert.Equal(0, Json("/Customer/DeleteCategory", "Id=" + a)["Code"]);
        Assert.DoesNotContain(name + "C", Page("/Customer/Category"));
    }

    [Fact]
    public void Customers_and_factories_are_exported_to_excel()
    {
        string name = Unique("导出");
        NewCustomer(name + "1");
        NewCustomer(name + "2");
        Json("/Customer/AddFactory", "FactoryName=" + name + "厂&SearchKey=" + name + "&Phone=021-2");
        // Export is filtered by the keyword; row 0 holds the headers, and column 1 is the short
        // name.
        ISheet customers = Sheet(Controller<CustomerController>().GetCustomerExcel(name, null));
        Assert.Equal("客户简称", customers.GetRow(0).GetCell(1).StringCellValue);
        Assert.Equal(new[] { name + "1", name + "2" }, new[] { customers.GetRow(1).GetCell(1).StringCellValue, customers.GetRow(2).GetCell(1).StringCellValue });
        // LastRowNum is zero-based, so 2 means the header plus two customers.
        Assert.Equal(2, customers.LastRowNum);
        ISheet factories = Sheet(Site.Controller<CustomerController>().GetFactoryExcel(name));
        // On the factory sheet, column 0 is the name and column 3 the phone.
        Assert.Equal(name + "厂 021-2", factories.GetRow(1).GetCell(0).StringCellValue + " " + factories.GetRow(1).GetCell(3).StringCellValue);
    }

    [Fact]
    public void Contacts_are_added_listed_edited_exported_and_deleted_and_one_is_main()
    {
        var customer = NewCustomer(Unique("联系"));
        string c = "&CustomerNo=" + customer.CustomerNo;
        var first = D(Json("/Contact/Add", "ContactName=甲" + c + "&Mobile=13900000002")["data"]);
        // The customer's first contact is made main even though IsMain was not sent.
        Assert.Equal(true, first["IsMain"]);
        var second = D(Json("/Contact/Add", "ContactName=乙" + c + "&Phone=021-3&IsMain=true")["data"]);

        string page = Page("/Contact/Index?sCustomerNo=" + customer.CustomerNo);
        Assert.Contains("value=\"甲\"", page);
        Assert.Contains("value=\"乙\"", page);
        // Adding 乙 with IsMain=true took main away from the earlier contact.
        Assert.Equal(false, Json("/Contact/GetContact", "ContactNo=" + first["ContactNo"])["IsMain"]);

        // Update answers with status 1 on success and -1 when the contact number is unknown.
        Assert.Equal(1, Json("/Contact/Update", "ContactNo=" + first["ContactNo"] + "&ContactName=丙" + c + "&Email=a@b.c&IsMain=true")["status"]);
        Assert.Equal(-1, Json("/Contact/Update", "ContactNo=-1&ContactName=丁" + c)["status"]);
        var listed = (object[])Json("/Customer/GetContactByCustomerNo", "CustomerNo=" + customer.CustomerNo)["ContactList"];
        // 乙 has no e-mail, so two spaces fall between its name and False.
        Assert.Equal(new[] { "丙 a@b.c True", "乙  False" }, listed.Cast<Dictionary<string, object>>().OrderBy(m => (bool)m["IsMain"] ? 0 : 1).Select(m => m["ContactName"] + " " + m["Email"] + " " + m["IsMain"]));

        ISheet sheet = Sheet(Controller<ContactController>().GetContactExcel(customer.CustomerNo, null));
        // Header row plus two contacts, with the customer's full name in column 0.
        Assert.Equal(2, sheet.LastRowNum);
        Assert.Equal(customer.CustomerFullName, sheet.GetRow(1).GetCell(0).StringCellValue);
        // the customer sheet fills its contact columns, main contact first
        IRow exported = Sheet(Controller<CustomerController>().GetCustomerExcel(customer.CustomerShortName, null)).GetRow(1);
        // Columns 9 to 16 hold four cells for each of two contacts; 丙's Mobile was cleared by the
        // update that left it out.
        Assert.Equal("丙   a@b.c 乙  021-3 ", string.Join(" ", Enumerable.Range(9, 8).Select(i => exported.GetCell(i).StringCellValue)));

        // The non-main contact is deleted, leaving 丙 as main.
        Assert.Equal(1, Json("/Contact/Delete", "ContactNo=" + second["ContactNo"])["status"]);
        Assert.DoesNotContain("value=\"乙\"", Page("/Contact/Index?sCustomerNo=" + customer.CustomerNo));
    }
}
