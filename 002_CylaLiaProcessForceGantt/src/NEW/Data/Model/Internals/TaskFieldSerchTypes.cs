/*
 * Describes task fields used to order and match TaskItems. TaskFieldSerchType<T> reads a field
 * through its GetValue delegate, and each subclass supplies Comparer to order two items and
 * Contains to test a search value. The date and double variants mark themselves not searchable and
 * match only on exact equality. The int-list variant is searchable and matches against the task's
 * sales order numbers. ResourceChartSelectionItem counts as equal by IsResource and Code, both
 * through its overrides and as its own IEqualityComparer.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals
{
	public class ColumnInfo
	{
		public string Description { get; set; }

		public double Width { get; set; }
	}

	public class DateTaskFieldSortType : TaskFieldSerchType<System.DateTime>
	{
		public DateTaskFieldSortType()
		{
			CanSerch = false;
		}

		public override int Comparer(Data.Gantt.Tasks.TaskItem a, Data.Gantt.Tasks.TaskItem b)
		{
			return DateTime.Compare(GetValue(a), GetValue(b));
		}

		public override bool Contains(Data.Gantt.Tasks.TaskItem a, object value)
		{
			// Matches only the exact DateTime, time of day included; a value that
			// Convert.ToDateTime cannot read throws.
			return GetValue(a).Equals(Convert.ToDateTime(value));
		}
	}

	public abstract class TaskFieldSerchType<T> : ITaskFieldSerchType
	{
		public string PropertyName { get; set; }

		public Type PropertyType { get { return typeof(T); } }

		public string PropertyDescription { get; set; }

		public bool CanSerch { get; set; }

		/// <summary>
		/// Must be assigned before Comparer, Contains or GetSerchValue is called, because each of
		/// them invokes it with no null check.
		/// </summary>
		public GetValuedelegate GetValue { get; set; }

		public abstract bool Contains(TaskItem a, object value);

		public abstract int Comparer(Data.Gantt.Tasks.TaskItem a, Data.Gantt.Tasks.TaskItem b);

		public string GetSerchValue(TaskItem item)
		{
			return GetValue(item).ToString();
		}

		public delegate T GetValuedelegate(TaskItem t);
	}

	public class DoubleTaskFieldSortType : TaskFieldSerchType<System.Double>
	{
		public DoubleTaskFieldSortType()
		{
			this.CanSerch = false;
		}

		public override int Comparer(Data.Gantt.Tasks.TaskItem a, Data.Gantt.Tasks.TaskItem b)
		{
			return GetValue(a).CompareTo(GetValue(b));
		}

		public override bool Contains(Data.Gantt.Tasks.TaskItem a, object value)
		{
			return GetValue(a).Equals(Convert.ToDouble(value));
		}
	}

	public class ListIntTaskFieldSearchType : TaskFieldSerchType<System.Collections.Generic.List<int>>
	{
		public ListIntTaskFieldSearchType()
		{
			CanSerch = true;
		}

		/// <summary>
		/// Gives 0 for lists holding the same elements with the same count, e.g. [1,2]
		/// and [2,1]; other pairs are ordered by count, then by their sorted elements.
		/// </summary>
		public override int Comparer(Data.Gantt.Tasks.TaskItem a, Data.Gantt.Tasks.TaskItem b)
		{
			var fromA = GetValue(a);
			var fromB = GetValue(b);
			var inter = fromA.Intersect(fromB).ToList();
			var exc = fromA.Except(fromB).ToList();
			// All three tests are needed because Intersect and Except drop duplicates: [1,2]
			// against [1,2,2] passes the first two but has a different count, so it falls through
			// and returns -1.
			if (inter.Count == fromA.Count && exc.Count == 0 && fromA.Count == fromB.Count)
			{
				return 0;
			}
			if (fromA.Count != fromB.Count)
			{
				return fromA.Count.CompareTo(fromB.Count);
			}
			var sortedA = fromA.OrderBy(x => x).ToList();
			var sortedB = fromB.OrderBy(x => x).ToList();
			// Counts are equal here, so sortedB[k] stays in range; e.g. [3,1] against [2,2] sorts
			// to [1,3] and [2,2] and returns -1 at k = 0.
			for (int k = 0; k < sortedA.Count; k++)
			{
				int c = sortedA[k].CompareTo(sortedB[k]);
				if (c != 0)
				{
					return c;
				}
			}
			return 0;
		}

		public override bool Contains(Data.Gantt.Tasks.TaskItem taskItem, object value)
		{
			String soNum = value.ToString();
			int i;
			// Reads SalesOrdersDocNumbers directly instead of GetValue. The value must parse as an
			// int, and any number whose text contains it matches, e.g. "12" matches 3124.
			return int.TryParse(soNum, out i) && taskItem.SalesOrdersDocNumbers.Count > 0 && taskItem.SalesOrdersDocNumbers.Any(p => p.ToString().Contains(soNum));
		}
	}

	public class ResourceChartSelectionItem : IEqualityComparer<ResourceChartSelectionItem>
	{
		public bool IsResource { get; set; }

		public string Code { get; set; }

		public string Name { get; set; }

		public override string ToString()
		{
			return string.Format("{0} {1}", Code, Name);
		}

		public override bool Equals(object obj)
		{
			// A null obj throws here; objects of another type fall back to reference equality.
			if (obj.GetType() == typeof(ResourceChartSelectionItem))
			{
				var o = (ResourceChartSelectionItem)obj;
				return o.IsResource == this.IsResource && o.Code == this.Code;
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			// Uses the same two fields as Equals, so equal items hash alike; a null Code counts as
			// 0.
			return 14 * (Code == null ? 0 : Code.GetHashCode()) + IsResource.GetHashCode();
		}

		public bool Equals(ResourceChartSelectionItem x, ResourceChartSelectionItem y)
		{
			return x.IsResource == y.IsResource && x.Code == y.Code;
		}

		public int GetHashCode(ResourceChartSelectionItem obj)
		{
			return 14 * obj.Code.GetHashCode() + obj.IsResource.GetHashCode();
		}

		public bool Equals(ResourceChartSelectionItem other)
		{
			return other.IsResource == this.IsResource && other.Code == this.Code;
		}
	}
}
