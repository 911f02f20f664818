/*
 * Declares enums and delegate types nested in the partial ResourcePlanningModel: a Normal/Drag
 * behaviour mode, a selector for which planner side panel applies, and delegate signatures used
 * for fetching data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using DlhSoft.Windows.Data;
using DlhSoft.Windows.Controls;

using CylaLia.ProcessForce.Gantt.UI.Base;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Controls;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Timescales;
using CylaLia.ProcessForce.API.Dialogs;
using CylaLia.Core.DI;
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class ResourcePlanningModel : INotifyPropertyChanged
    {
        public enum Behaviour { Normal, Drag };

        public enum ResourcePlannerPanelVisibility { TaskInfo, MoveInfo, Filtering, ColumnSettings };

        #region Events
        /// <summary>
        /// Signature for a parameterless call that returns a value as object, leaving the caller to
        /// cast it.
        /// </summary>
        public delegate object ReturnDelegate();
        #endregion


        #region prope
        /// <summary>
        /// Signature for getting the list of TaskItem objects for a DlhSoft resource.
        /// </summary>
        delegate IList<TaskItem> GetAssignemntsDelegate(DlhSoft.Windows.Data.Resource rsc);
        /// <summary>
        /// Signature for resolving the DlhSoft task that belongs to a given resource and TaskItem.
        /// </summary>
        delegate DlhSoft.Windows.Data.Task GetTaskDelegate(DlhSoft.Windows.Data.Resource rsc, TaskItem item);
        #endregion
    }
}
