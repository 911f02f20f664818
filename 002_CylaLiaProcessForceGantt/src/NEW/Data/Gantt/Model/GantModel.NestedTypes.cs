/*
 * Adds a private delegate that takes a TaskManager and a ResourceManager, and an enum with four
 * view kinds, to the partial GantModel class.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
    using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
    using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
    using CylaLia.ProcessForce.Gantt.NEW.Data.Kernel;
    using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
    using CylaLia.ProcessForce.Scheduling.Task;
    using DlhSoft.Windows.Data;
    using System.ComponentModel;

    public partial class GantModel : INotifyPropertyChanged
    {
        private delegate void SendData(TaskManager tm, ResourceManager rm);

        /// <summary>
        /// The members get the values 0 to 3 in the order they are declared, so reordering them
        /// changes any numeric value that is stored or compared.
        /// </summary>
        public enum ActiveView
        {
            ManufacturingOrders,
            ResourceChart,
            ResourcePlanningBoard,
            ShortageReport
        }
    }
}
