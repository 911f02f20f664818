/*
 * Models one entry placed in the resource planning view, wrapping a task item together with its
 * layout position, duration and state flags, all of which raise PropertyChanged for binding. The
 * instance listens to its own PropertyChanged, so assigning Item rebuilds Tools from the task's
 * related tool entries. IsDirectPredacessor compares operation tasks through a predecessor list
 * that is collected once and then cached. UpdateAdditionalTaskDetails asks the server, over the
 * pipe event client, for additional task data for an alternative resource. On a usable reply it
 * stores that data on this item, on the exchange data and in the model.
 */
using CylaLia.Core.UI.PipeEvents;
using CylaLia.Core.UI.PipeEvents.Client;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.NEW.Helpers;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.ScheduleManager;
using CylaLia.ProcessForce.Scheduling.Task;
using DlhSoft.Windows.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning
{
	public class PlannedItem : System.ComponentModel.INotifyPropertyChanged
	{
		private List<AdditionalTaskDataElem> _AdditionalTaskData;

		public List<AdditionalTaskDataElem> AdditionalTaskData
		{
			get { return _AdditionalTaskData; }
			set { _AdditionalTaskData = value; OnPropertyChanged("AdditionalTaskData"); }
		}

		/// <summary>
		/// Filled on the first IsDirectPredacessor call and never reset, so it keeps the operations
		/// found for whichever Item was set at that time.
		/// </summary>
		List<IOperationTask> directPredacesso;

		public IOperationTask OperationTask
		{
			get
			{
				// Only OperationTask items expose an operation, taken from the exchange data of
				// the item's parent; Item.Parent must be non-null.
				if (ItemType == PlannedItemType.OperationTask)
				{
					return Item.Parent.ExchangeData as IOperationTask;
				}
				return null;
			}
		}

		/// <summary>
		/// True when the other item's operation is among this operation's collected predecessors,
		/// or when the other operation's parent order is listed in the Predacessor of this
		/// operation's parent order.
		/// </summary>
		public bool IsDirectPredacessor(PlannedItem plannedItem)
		{
			if (directPredacesso == null)
			{
				PathRetriver pathRetriver = new PathRetriver();
				directPredacesso = new List<IOperationTask>();
				pathRetriver.CollectPredacessors(OperationTask, ref directPredacesso);
			}
			var otherOperation = plannedItem.OperationTask;
			if (directPredacesso.Contains(otherOperation))
			{
				return true;
			}

			if (OperationTask != null)
			{
				// The as cast assumes the parent is an IManufacturingOrderTask; any other parent
				// gives null and the next line throws.
				var parent = OperationTask.Parent as IManufacturingOrderTask;
				if (parent.Predacessor != null && otherOperation != null)
				{
					if (parent.Predacessor.Contains(otherOperation.Parent as IManufacturingOrderTask))
					{
						return true;
					}
				}
			}
			return false;
		}

		public PlannedItem()
		{
			// Subscribing to its own event is what makes assigning Item call UpdateTools.
			PropertyChanged += PlannedItem_PropertyChanged;
		}

		private void PlannedItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Item":
					UpdateTools();
					break;

				default:
					break;
			}
		}

		private ObservableCollection<string> _tools;

		public ObservableCollection<string> Tools
		{
			get { return _tools; }
			set { _tools = value; OnPropertyChanged("Tools"); }
		}

		private bool _Overload;

		public bool Overloaded
		{
			get { return _Overload; }
			set { _Overload = value; OnPropertyChanged("Overloaded"); }
		}

		private PlannedItemType _ItemType;

		public PlannedItemType ItemType
		{
			get { return _ItemType; }
			set { _ItemType = value; OnPropertyChanged("ItemType"); }
		}

		private double _Top;

		public double Top
		{
			get { return _Top; }
			set { _Top = value; OnPropertyChanged("Top"); }
		}

		private double _Left;

		public double Left
		{
			get { return _Left; }
			set { _Left = value; OnPropertyChanged("Left"); }
		}

		private DlhSoft.Windows.Data.Task _Task;

		public DlhSoft.Windows.Data.Task Task
		{
			get { return _Task; }
			set { _Task = value; OnPropertyChanged("Task"); }
		}

		private bool _IsSelected;

		public bool IsSelected
		{
			get { return _IsSelected; }
			set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
		}

		private bool _IsDragging;

		public bool IsDragging
		{
			get { return _IsDragging; }
			set { _IsDragging = value; OnPropertyChanged("IsDragging"); }
		}

		private int _Position;

		public int Position
		{
			get { return _Position; }
			set { _Position = value; OnPropertyChanged("Position"); }
		}

		private TimeSpan _Duration;

		public TimeSpan Duration
		{
			get { return _Duration; }
			set { _Duration = value; OnPropertyChanged("Duration"); }
		}

		private IPFTaskItem _Item;

		[DebuggerDisplay(" Rsc={Item.ResourceCode} ItemCode={Item.ManufacturingItemCode} Number={Item.ManufacturingOrderDocNumber}")]
		public IPFTaskItem Item
		{
			get { return _Item; }
			set { _Item = value; OnPropertyChanged("Item"); }
		}

		private DateTime _Tag;

		public DateTime Tag
		{
			get { return _Tag; }
			set { _Tag = value; OnPropertyChanged("Tag"); }
		}

		public void UpdateTools()
		{
			// An existing collection is cleared rather than replaced, so bound views keep the same
			// instance, and the Tools change event is raised only when the collection is first
			// created.
			if (Tools == null)
			{
				Tools = new ObservableCollection<string>();
			}
			else
			{
				Tools.Clear();
			}

			var poTask = Item as TaskItem;
			// A non-null Item that is not a TaskItem leaves poTask null and throws here.
			if (Item != null && poTask.ToolManagmentAffected)
			{
				// A machine lists the resource codes of its related entries other than itself; any
				// other resource type lists only the codes of its related machines.
				if (poTask.ResourceType == Data.Gantt.Tasks.ExchangeData.ResourceType.Machine)
				{
					foreach (IPFTaskItem task in poTask.RelatedTools)
					{
						if (task != poTask)
						{
							Tools.Add(task.ResourceCode);
						}
					}
				}
				else
				{
					foreach (IPFTaskItem task in poTask.RelatedTools)
					{
						if (task.ResourceType == Data.Gantt.Tasks.ExchangeData.ResourceType.Machine)
						{
							Tools.Add(task.ResourceCode);
						}
					}
				}
			}
		}

		public void SetLeft()
		{
			// Selected items keep their current Left; otherwise a DatePointer goes to 0 and every
			// other type goes to 80.
			if (IsSelected)
			{
				return;
			}

			switch (ItemType)
			{
				case PlannedItemType.OperationTask:
				case PlannedItemType.Shift:
					Left = 80;
					break;

				case PlannedItemType.DatePointer:
					Left = 0;
					break;

				default:
					Left = 80;
					break;
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string name)
		{
			var ehandler = this.PropertyChanged;
			if (ehandler != null)
			{
				ehandler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		internal void UpdateAdditionalTaskDetails(ManufacturingOrderResources alternativeResource, Data.Gantt.Model.ResourcePlanningModel model)
		{
			try
			{
				var rsc = Item.ExchangeData as ManufacturingOrderResources;
				// Item.ExchangeData must be ManufacturingOrderResources. Without a grandparent
				// there is no DocEntry to send, so nothing is requested.
				if (rsc.Parent == null || rsc.Parent.Parent == null) return;
				var msg = new CylaLia.Core.UI.PipeEvents.Message();
				msg.Parameters = new Dictionary<string, object>();
				msg.Parameters.Add("NewRscCode", alternativeResource.ResourceCode);
				msg.Parameters.Add("MorDocEntry", rsc.Parent.Parent.DocEntry);
				msg.Parameters.Add("RscLineNum", rsc.LineNum);

				msg.EventSender = "GanttXControl";
				msg.EventType = "GetAdditionalTaskData";
				Response resp;
				// Waits for the reply synchronously; a null reply or an empty ResponseObject
				// leaves the current data untouched.
				EventClient.SendMessage(model.Model.ServerName, model.Model.Password, msg, out resp);
				if (resp == null || string.IsNullOrEmpty(resp.ResponseObject))
				{
					return;
				}

				var list = JsonConvert.DeserializeObject<List<AdditionalTaskDataElem>>(resp.ResponseObject);
				if (list == null)
				{
					return;
				}
				// The same list instance is stored on this item and on the exchange data before
				// the model is told.
				AdditionalTaskData = list;
				rsc.AdditionalTaskData = list;
				model.PushAdditionalTaskData(this.Item, list);
			}
			catch (Exception ex)
			{
				// Every exception is logged and swallowed, so callers get no signal that the
				// update failed.
				ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
			}
		}
	}
}
