/*
 * Builds the option lists that controller actions hand to dropdown views, each as a List of
 * SimpleItemList pairs whose ItemValue is what the form posts and whose ItemText is what the user
 * sees. Some lists are fixed sets of DataFilters constants. Others are read through the shared
 * Context on every call, so each call or property read runs its own query. Most lists put a
 * placeholder with an empty ItemValue at index 0, so an unselected dropdown posts an empty string.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Controllers.FilterHandles;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController : Controller
    {
       public List<SimpleItemList> BindMaterialDdl()
        {
            // ToList() runs before Select, so only the IsActive filter goes to the database and
            // Id.ToString() runs in memory. The list has no ordering, so options keep the order
            // the database returns.
            var allMaterials = Context.Material.Where(m => m.IsActive).ToList().Select(m => new SimpleItemList
            {
                ItemValue = m.Id.ToString(),
                ItemText = m.Name
            }).ToList();
            // Inserting at index 0 after loading keeps the empty-value placeholder above every
            // material.
            allMaterials.Insert(0, new SimpleItemList
            {
                ItemValue = String.Empty,
                ItemText = "请选择材料"
            });
            return allMaterials;
        }

       public List<SimpleItemList> BindAccountTitleType()
       {
           List<SimpleItemList> accTypeDdl = new List<SimpleItemList>();

           // Options appear in the order they are added: the placeholder first, then the two
           // account item types.
           accTypeDdl.Add(new SimpleItemList
           {
               ItemValue = string.Empty,
               ItemText = "请选择账目类型"
           });
           accTypeDdl.Add(new SimpleItemList
           {
               ItemValue = DataFilters._AccountItemType1,
               ItemText = "直接进入账目表"
           });
           accTypeDdl.Add(new SimpleItemList
           {
               ItemValue = DataFilters._AccountItemType2,
               ItemText = "计划工作进度、明日工作做法"
           });
           return accTypeDdl;
       }


       public List<SimpleItemList> BindToDoStatusDdl()
       {
           List<SimpleItemList> statusDdl = new List<SimpleItemList>();
           // The three DataFilters status values are added in a fixed order, after the
           // placeholder.
           statusDdl.Add(new SimpleItemList
           {
               ItemValue = string.Empty,
               ItemText = "请选择状态"
           });
           statusDdl.Add(new SimpleItemList
           {
               ItemValue = DataFilters._ToDoStatus1,
               ItemText = "正在请求"
           });
           statusDdl.Add(new SimpleItemList
           {
               ItemValue = DataFilters._ToDoStatus2,
               ItemText = "处理中"
           });
           statusDdl.Add(new SimpleItemList
           {
               ItemValue = DataFilters._ToDoStatus3,
               ItemText = "已处理"
           });
           return statusDdl;
       }

       public List<SimpleItemList> BindDeliveryType()
       {
           List<SimpleItemList> paymentTypes = new List<SimpleItemList>();
           // First throws InvalidOperationException when no Configuration row has SettingName
           // "DeliveryType", so that row must exist before any view uses this list.
           var paymentType = Context.Configuration.First(c => c.SettingName == "DeliveryType");

           paymentTypes.Add(new SimpleItemList
           {
               ItemValue = "",
               ItemText = "请选择配送方式"
           });
          // The setting holds comma-separated names, and each name becomes both value and text.
          // Entries are not trimmed, so "A, B" gives "A" and " B". An empty SettingValue yields
          // one extra option with an empty value.
          paymentType.SettingValue.Split(',').ToList().ForEach(
               x => paymentTypes.Add(new SimpleItemList
               {
                   ItemValue = x,
                   ItemText = x
               })
           );

          return paymentTypes;
       }

       public List<SimpleItemList> GetOrderCtStatusDdl()
       {
           // The OrderCtStatus enum is turned into the option list by EnumHelper, with the
           // placeholder text passed in.
           return EnumHelper.GetDdlListWithIntId(typeof(OrderCtStatus), true, "请选择状态");
       }

        public List<SimpleItemList> BindFactoryDdl(bool withKey = false, bool withBlank = true)
        {
            List<SimpleItemList> factories = new List<SimpleItemList>();

            // With withKey, active factories are sorted by SearchKey and loaded before the
            // projection. Without it, the projection is part of the query and no ordering is
            // applied.
            if (withKey)
            {
                factories = Context.Factory.Where(f => f.IsActive == true)
                    .OrderBy(f => f.SearchKey).ToList().Select(
                    f => new SimpleItemList
                    {
                        ItemText = f.FactoryName,
                        ItemValue = f.FactoryNo.ToString()
                    }).ToList();
            }
            else
            {
                factories = Context.Factory.Where(f => f.IsActive == true).Select(
                    f => new SimpleItemList
                    {
                        ItemText = f.FactoryName,
                        ItemValue = f.FactoryNo.ToString()
                    }).ToList();
            }

            // Passing withBlank = false omits the placeholder, so the first factory becomes the
            // default selection.
            if (withBlank)
            {
                factories.Insert(0,
                    new SimpleItemList
                    {
                        ItemValue = String.Empty,
                        ItemText = "请选择加工厂"
                    });
            }

            return factories;
        }
       
       public List<SimpleItemList> BindMaterialStatusDdl(string blankText = "请选择材料状态")
       {
           var statusDdl = new List<SimpleItemList>();
           statusDdl.Add(new SimpleItemList
           {
               ItemText = DataFilters._MaterialStatusName1,
               ItemValue = DataFilters._MaterialStatusKey1
           });
           statusDdl.Add(new SimpleItemList
           {
               ItemText = DataFilters._MaterialStatusName2,
               ItemValue = DataFilters._MaterialStatusKey2
           });

           // Both statuses are added first and the placeholder is then inserted at index 0, so the
           // caller's blankText always heads the list.
           statusDdl.Insert(0, new SimpleItemList
           {
               ItemValue = String.Empty,
               ItemText = blankText
           });

           return statusDdl;
       }

       public List<SimpleItemList> BindUserDdl(string blankText = "")
       {
           // Both null and empty fall back to the default text, so a caller cannot get a
           // placeholder with empty text from this method.
           if (string.IsNullOrEmpty(blankText))
           {
               blankText = "请选择计调员";
           }

           // Unlike the material and customer lists, this projection, including UserId.ToString(),
           // is translated by Entity Framework as part of the query.
           var allUsers = Context.User.Where(u => u.IsActive == true).Select(u => new SimpleItemList
           {
               ItemValue = u.UserId.ToString(),
               ItemText = u.UserName
           }).ToList();

           allUsers.Insert(0, new SimpleItemList
           {
               ItemValue = String.Empty,
               ItemText = blankText
           });
           return allUsers;
       }

       public List<SimpleItemList> BindCustomerDdl()
        {
            // Customers are sorted by SearchKey in the query, then projected in memory. CustomerNo
            // becomes the value and CustomerShortName the text.
            var customers = Context.Customer.Where(c => c.IsActive == true).OrderBy(c => c.SearchKey).ToList().Select(c => new SimpleItemList
            {
                ItemValue = c.CustomerNo.ToString(),
                ItemText = c.CustomerShortName
            }).ToList();

            customers.Insert(0, new SimpleItemList
            {
                ItemValue = string.Empty,
                ItemText = "请选择客户"
            });
            return customers;
        }

        public List<SimpleItemList> BindOrderStatusDdl()
        {
            // Every OrderStatus row is included, with no active filter and no ordering, and
            // StatusNo becomes the posted value.
            var statusDdl = Context.OrderStatus.Select(s => new SimpleItemList
            {
                ItemValue = s.StatusNo.ToString(),
                ItemText = s.StatusName
            }).ToList();

            statusDdl.Insert(0, new SimpleItemList
            {
                ItemValue = string.Empty,
                ItemText = "请选择状态"
            });
            return statusDdl;
        }

        #region newly added region (1)

        /// <summary>
        /// Each read of this property queries PaymentType again. It is not cached between reads
        /// within a request.
        /// </summary>
        public List<SimpleItemList> PaymentTypeDdlWithBlankText
        {
            get
            {
                var paymentTypes = Context.PaymentType.ToList();
                List<SimpleItemList> theDdl = new List<SimpleItemList>();
                foreach (var paymentType in paymentTypes)
                {
                    // TypeName serves as both value and text, so the form posts the payment type's
                    // name rather than a key.
                    theDdl.Add(new SimpleItemList
                    {
                        ItemValue = paymentType.TypeName,
                        ItemText = paymentType.TypeName
                    });
                }

                // The placeholder here has empty text as well as an empty value, so it shows as a
                // blank first row.
                theDdl.Insert(0, new SimpleItemList
                {
                    ItemValue = string.Empty,
                    ItemText = ""
                });

                return theDdl;
            }
        }

        /// <summary>
        /// Same list as PaymentTypeDdlWithBlankText, but its placeholder carries visible prompt
        /// text.
        /// </summary>
        public List<SimpleItemList> PaymentTypeDdl
        {
            get
            {
                var paymentTypes = Context.PaymentType.ToList();
                List<SimpleItemList> theDdl = new List<SimpleItemList>();
                foreach (var paymentType in paymentTypes)
                {
                    theDdl.Add(new SimpleItemList
                    {
                        ItemValue = paymentType.TypeName,
                        ItemText = paymentType.TypeName
                    });
                }

                // The placeholder is inserted at index 0 after all payment types are added, so the
                // prompt always heads the list.
                theDdl.Insert(0, new SimpleItemList
                {
                    ItemValue = string.Empty,
                    ItemText = "请选择付款方式"
                });

                return theDdl;
            }
        }

        #endregion

    }
}
