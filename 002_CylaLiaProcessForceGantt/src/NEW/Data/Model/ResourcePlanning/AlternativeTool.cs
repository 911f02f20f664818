/*
 * Bindable wrapper around a chart resource offered as an alternative tool; each settable flag
 * stores its value and then raises PropertyChanged so bound views refresh.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning
{
	public class AlternativeTool : System.ComponentModel.INotifyPropertyChanged
	{
		private DlhSoft.Windows.Data.Resource _Resource;

		public DlhSoft.Windows.Data.Resource Resource
		{
			get { return _Resource; }
			set { _Resource = value; OnPropertyChanged("Resource"); }
		}

		private bool _IsLoaded;

		public bool IsLoaded
		{
			get { return _IsLoaded; }
			set { _IsLoaded = value; OnPropertyChanged("IsLoaded"); }
		}

		private bool _IsEnabled = true;

		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set { _IsEnabled = value; OnPropertyChanged("IsEnabled"); }
		}

		private bool _Selected;

		public bool Selected
		{
			get { return _Selected; }
			set { _Selected = value; OnPropertyChanged("Selected"); }
		}

		public Data.Gantt.Resources.Resource PF_Resource
		{
			get
			{
				// Returns null until IsLoaded is true, and also when Resource.Item is not a
				// project Resource; a loaded item with a null Resource throws.
				if (!IsLoaded) { return null; }
				return Resource.Item as Data.Gantt.Resources.Resource;
			}
		}

		public Gantt.Tasks.ExchangeData.ManufacturingOrderResources ResourceInformations { get; set; }

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string name)
		{
			// Copying the handler first keeps a concurrent unsubscribe from nulling it between the
			// check and the call.
			var ehandler = this.PropertyChanged;
			if (ehandler != null)
			{
				ehandler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
	}
}
