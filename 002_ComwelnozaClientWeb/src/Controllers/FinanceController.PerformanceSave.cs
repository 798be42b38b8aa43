using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;
using System.Web.Mvc;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Com._welnoza.ClientWeb.Controllers
{
	[Com._welnoza.ClientWeb.Utilities.Authorization]
	public partial class FinanceController : Com._welnoza.ClientWeb.Controllers.BaseController
	{
		public System.Web.Mvc.JsonResult SaveOrderPerformance(Com._welnoza.ClientWeb.Models.OrderPerformanceModel data)
		{
			System.Web.Mvc.JsonResult jsonResult = new System.Web.Mvc.JsonResult();
			Com._welnoza.ClientWeb.Database.Order order = base.Context.Order.FirstOrDefault(m => m.OrderNo == data.OrderNo);
			order.CtRatio = data.CtRatio;
			order.CtAmount = data.CtAmount;
			order.CtType = new System.Nullable<int>(data.CtType);
			System.Collections.Generic.List<Com._welnoza.ClientWeb.Database.OrderUser> list = System.Linq.Enumerable.ToList<Com._welnoza.ClientWeb.Database.OrderUser>(order.OrderUser);
			foreach (Com._welnoza.ClientWeb.Models.OrderPerformanceUserItem current in data.Users)
			{
				if (current.OrderUserId > 0 && !current.IsDeleted)
				{
					Com._welnoza.ClientWeb.Database.OrderUser orderUser = System.Linq.Enumerable.FirstOrDefault<Com._welnoza.ClientWeb.Database.OrderUser>(list, (Com._welnoza.ClientWeb.Database.OrderUser x) => x.Id == current.OrderUserId);
					if (orderUser != null)
					{
						orderUser.CtAmount = current.CtAmount;
						orderUser.CtRatio = current.CtRatio;
						orderUser.CtBase = current.CtBase;
						orderUser.CtStepRatio = current.CtStepRatio;
						orderUser.CtInvolved = current.CtInvolved.HasValue ? current.CtInvolved.Value : false;
					}
				}
				else
				{
					if (current.OrderUserId == 0 && !current.IsDeleted)
					{
						Com._welnoza.ClientWeb.Database.OrderUser entity = new Com._welnoza.ClientWeb.Database.OrderUser
						{
							OrderNo = data.OrderNo,
							WorkFlowStepNo = current.StepNo,
							UserId = current.UserId,
							UserName = base.Context.User.FirstOrDefault(m => m.UserId == current.UserId).UserName,
							IsMain = false,
							IsCooperator = true,
							CtInvolved = current.CtInvolved.HasValue ? current.CtInvolved.Value : false,
							CtBase = current.CtBase,
							CtRatio = current.CtRatio,
							CtAmount = current.CtAmount,
							CtStepRatio = current.CtStepRatio
						};
						base.Context.OrderUser.Add(entity);
					}
					else
					{
						if (current.IsDeleted)
						{
							Com._welnoza.ClientWeb.Database.OrderUser orderUser2 = System.Linq.Enumerable.FirstOrDefault<Com._welnoza.ClientWeb.Database.OrderUser>(list, (Com._welnoza.ClientWeb.Database.OrderUser x) => x.Id == current.OrderUserId);
							if (orderUser2 != null)
							{
								base.Context.OrderUser.Remove(orderUser2);
							}
						}
					}
				}
			}
			order.CtStatus = new System.Nullable<bool>(true);
			base.Context.SaveChanges();
			jsonResult.Data = new Com._welnoza.ClientWeb.Models.ResultMsg<int>(0);
			return jsonResult;
		}
	}
}
