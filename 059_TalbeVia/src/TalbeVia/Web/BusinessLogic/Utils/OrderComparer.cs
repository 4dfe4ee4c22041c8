/*
 * Helpers for comparing and copying lists of OrderInfo. Compare pairs entries by index and returns
 * the new entries whose InstructionID or OrderNumber differ. newOrder must be at least as long as
 * oldOrder, and extra new entries are ignored. The Clone extensions copy InstructionID and
 * OrderNumber into fresh objects.
 */
using System;
using System.Collections.Generic;

using TalbeVia.WebServices.Server.Interfaces;


namespace TalbeVia.Web.BusinessLogic.Utils
{
	public static class OrderComparer
	{
		public static int CompareTo(OrderInfo x, OrderInfo y)
		{
			return x.OrderNumber.CompareTo(y.OrderNumber);
		}
		public static bool Equals(OrderInfo x, OrderInfo y)
		{
			if (!x.InstructionID.Equals(y.InstructionID))
				return false;

			if (!x.OrderNumber.Equals(y.OrderNumber))
				return false;
			
			return true;
		}

		public static List<OrderInfo> Compare(List<OrderInfo> oldOrder, List<OrderInfo> newOrder)
		{
			List<OrderInfo> differentOrder = new List<OrderInfo>();

			for (int i=0;i<oldOrder.Count; i++)
				if (!Equals(oldOrder[i], newOrder[i]))
					differentOrder.Add(newOrder[i]);

			return differentOrder;
		}

		public static OrderInfo Clone(this OrderInfo input)
		{
			return new OrderInfo()
				   {
					   InstructionID = input.InstructionID,
					   OrderNumber = input.OrderNumber
				   };
		}

		public static List<OrderInfo> Clone(this List<OrderInfo> old)
		{
			List<OrderInfo> orders = new List<OrderInfo>();
			foreach (OrderInfo order in old)
				orders.Add(Clone(order));
			return orders;
		}
	}
}
