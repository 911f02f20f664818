using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using CylaLia.ProcessForce.Gantt.NEW.Converters;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using Newtonsoft.Json;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms
{
    /// <summary>
    /// The scheduling board as the add-on's form hosts it (an ActiveX item of class
    /// "CylaLia.ProcessForce.Gantt.GantXControl64"): the WPF board in a WinForms host, and what the
    /// add-on calls on it: set-up (folder, date format, language, columns, translations, event
    /// server, settings), the scheduling package and its updates, the alternatives it answers with,
    /// and reading back what the user changed.
    /// </summary>
    [ComVisible(true)]
    [ProgId(ClassId)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class GantXControl
    {
        public const string ClassId = "CylaLia.ProcessForce.Gantt.GantXControl64";

        private readonly ElementHost _elementHost;
        private bool _locked;
        private double _resourceHourRate;

        public GantXControl()
        {
            DLHLicencesApply();
            ManOrdersGantControl = new ProcessForceGant();
            _elementHost = new ElementHost { Dock = DockStyle.Fill, Child = ManOrdersGantControl };
            Controls.Add(_elementHost);
        }

        /// <summary>The WPF board.</summary>
        public ProcessForceGant ManOrdersGantControl { get; private set; }

        private GantModel Model
        {
            get { return ManOrdersGantControl.DataContext as GantModel; }
        }

        /// <summary>Where the add-on's assemblies are, and the client's date and time format.</summary>
        public void InitializeGantChartControl(string dllFolder, string dateFormat, string dateSeparator, string timeFormat, bool h24)
        {
            PF_AssemblyResolver.DllPath = dllFolder;
            AppDomain.CurrentDomain.AssemblyResolve -= PF_AssemblyResolver.CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += PF_AssemblyResolver.CurrentDomain_AssemblyResolve;
            PF_AssemblyResolver.InitTranslations();
            DateConverter.dateFormat = dateFormat;
            DateConverter.dateSeparator = dateSeparator;
            DateConverter.timeFormat = timeFormat;
            DateConverter.h24 = h24;
        }

        /// <summary>The client's language (the board's texts come from the translations it is given).</summary>
        public void SetLanguage(string language)
        {
            Language = language;
        }

        public string Language { get; private set; }

        /// <summary>The saved column order of the orders grid (column indexes, comma separated).</summary>
        public void LoadColumnOrders(string columnOrders)
        {
            Model.ManOrdersGridColumnOrders = string.IsNullOrEmpty(columnOrders)
                ? new List<int>()
                : columnOrders.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => int.Parse(p.Trim())).ToList();
        }

        public List<int> GetMORColumnsOrder()
        {
            return Model.ManOrdersGridColumnOrders ?? new List<int>();
        }

        public void LoadTranslations(List<Tuple<string, string>> translations)
        {
            Model.SetTranslations(translations);
        }

        /// <summary>One saved column of a resource's allocation list (id 0: the resource has none saved).</summary>
        public void LoadColumnsConfiguration(string resourceCode, int id, string columnName, string description, bool isVisible, bool isActive, bool isEnabled, int position)
        {
            List<ResourceColumnElem> columns;
            if (!Model.ColumnSettingsDictionary.TryGetValue(resourceCode, out columns))
                Model.ColumnSettingsDictionary[resourceCode] = columns = new List<ResourceColumnElem>();
            if (id != 0)
                columns.Add(new ResourceColumnElem(id, columnName, description, isVisible, isActive, isEnabled, position));
        }

        /// <summary>The resources' allocation list columns as the user left them (by resource code).</summary>
        public Dictionary<string, List<ResourceColumnElem>> GetColumnConfigurationString()
        {
            foreach (var resource in Model.Resources.Where(p => p.ColumnsCollection != null && p.ColumnsCollection.Any()))
                Model.ColumnSettingsDictionary[resource.ResourceCode] = resource.ColumnsCollection.ToList();
            return Model.ColumnSettingsDictionary;
        }

        /// <summary>The add-on's event server and the form the board belongs to.</summary>
        public void Authenticate(string serverName, string password, string formUid)
        {
            Model.ServerName = serverName;
            Model.Password = password;
            Model.FormUID = formUid;
        }

        /// <summary>The resource field shown on machines, the hour rate and the planning switches.</summary>
        public void SetGantSettongs(string resourceSettings, double rateSettings, bool rescheduleOnChange, bool cumulateLoadedEntities)
        {
            Model.MachineExtraFieldType = resourceSettings;
            _resourceHourRate = rateSettings;
            if (Model.RscPlanningModel != null)
                Model.RscPlanningModel.AutoReschedule = rescheduleOnChange;
            Model.ShowResourceChart = cumulateLoadedEntities;
        }

        public double GetResourceHourRate()
        {
            return _resourceHourRate;
        }

        /// <summary>Loads the scheduling package (XML) onto the board.</summary>
        public void SetData(string package)
        {
            Model.LoadSchedulingPackage(SchedulingDataPackage.Deserialize(package));
        }

        /// <summary>Adds the orders of a further package (XML) to the board.</summary>
        public void SetNextData(string package)
        {
            Model.LoadSchedulingUpdatePackageBackGroundHistoricalData(SchedulingDataPackage.Deserialize(package));
        }

        /// <summary>Puts an order the add-on rescheduled (package XML) back on the board at its row position.</summary>
        public void Reschedule(string package, short position)
        {
            Model.SetOrderPosition(position);
            Model.LoadSchedulingUpdatePackageBackGroundHistoricalData(SchedulingDataPackage.Deserialize(package));
        }

        public void InitializeWithOpenedResourcePlanningBoard(bool initializePlanningBoardFirst, string timePeriod, bool isResourceInformationVisible)
        {
            ManOrdersGantControl.InitializeWithOpenedResourcePlanningBoard(initializePlanningBoardFirst, timePeriod, isResourceInformationVisible);
        }

        /// <summary>The orders as the user left them, to be saved.</summary>
        public SchedulingDataPackage SaveAllManufacturingOrders()
        {
            return Model.SaveAllManufacturingOrders();
        }

        /// <summary>The alternatives the add-on found for an allocation (package XML).</summary>
        public void SetAltResources(string package)
        {
            Model.AlternativeResources = (SchedulingDataPackage.Deserialize(package).AlternativeResources ?? new List<ManufacturingOrderResources>()).ToArray();
        }

        /// <summary>The alternatives for several selected allocations (package XML).</summary>
        public void SetAltResourcesMulti(string package)
        {
            var alternatives = (SchedulingDataPackage.Deserialize(package).AlternativeResources ?? new List<ManufacturingOrderResources>()).ToArray();
            Model.AlternativeResources = alternatives;
            if (Model.RscPlanningModel != null)
                Model.RscPlanningModel.AlternativeResources = alternatives;
        }

        /// <summary>The resources that may take a share of a divided allocation (package XML).</summary>
        public void AddAlternativeResources(string package)
        {
            Model.AlternativeResources = (SchedulingDataPackage.Deserialize(package).AlternativeResources ?? new List<ManufacturingOrderResources>()).ToArray();
            if (Model.SplitModel != null)
                Model.AddAlternativeRscToQtyModel();
        }

        /// <summary>Orders whose resources changed in the add-on (package XML) replace the board's.</summary>
        public void RefreshResource(string package)
        {
            Model.LoadSchedulingPackage(SchedulingDataPackage.Deserialize(package));
        }

        /// <summary>Locked while the add-on saves the board.</summary>
        public void SetLocked(bool locked)
        {
            _locked = locked;
            Model.LockedBySave = locked;
        }

        public bool IsLocked()
        {
            return _locked;
        }
    }
}
