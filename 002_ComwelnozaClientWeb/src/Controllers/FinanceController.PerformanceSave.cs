/*
 * Saves a posted Ct split for one order. It copies the order-level CtRatio, CtAmount and CtType,
 * then walks the posted user rows and updates, adds or removes OrderUser records to match. Finally
 * it marks the order's CtStatus true and commits everything in one SaveChanges call.
 */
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
	[Authorization]
	public partial class FinanceController : BaseController
	{
		public JsonResult SaveOrderPerformance(OrderPerformanceModel data)
		{
			JsonResult jsonResult = new JsonResult();
			Order order = base.Context.Order.FirstOrDefault(m => m.OrderNo == data.OrderNo);
			order.CtRatio = data.CtRatio;
			order.CtAmount = data.CtAmount;
			order.CtType = data.CtType;
			// The order's current users are loaded into a list once, so each posted row is matched
			// in memory by Id.
			List<OrderUser> list = order.OrderUser.ToList();
			foreach (OrderPerformanceUserItem current in data.Users)
			{
				// A positive OrderUserId that is not deleted updates that user. An OrderUserId of
				// 0 that is not deleted adds a new row. A deleted row removes the user with that
				// Id. Ids not found among the order's users are skipped.
				if (current.OrderUserId > 0 && !current.IsDeleted)
				{
					OrderUser orderUser = list.FirstOrDefault(x => x.Id == current.OrderUserId);
					if (orderUser != null)
					{
						orderUser.CtAmount = current.CtAmount;
						orderUser.CtRatio = current.CtRatio;
						orderUser.CtBase = current.CtBase;
						orderUser.CtStepRatio = current.CtStepRatio;
						// A missing CtInvolved is stored as false.
						orderUser.CtInvolved = current.CtInvolved.HasValue ? current.CtInvolved.Value : false;
					}
				}
				else
				{
					if (current.OrderUserId == 0 && !current.IsDeleted)
					{
						// Added rows are always non-main cooperators, and UserName is taken from
						// the User record with the posted UserId.
						OrderUser entity = new OrderUser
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
							OrderUser orderUser = list.FirstOrDefault(x => x.Id == current.OrderUserId);
							if (orderUser != null)
							{
								base.Context.OrderUser.Remove(orderUser);
							}
						}
					}
				}
			}
			order.CtStatus = true;
			base.Context.SaveChanges();
			jsonResult.Data = new ResultMsg<int>(0);
			return jsonResult;
		}
	}
}
