/*
 * Bindable filter option: FilterEntry, Description and IsSelected each store the new value and
 * then raise PropertyChanged under their own name.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning
{
	public class FilterData : System.ComponentModel.INotifyPropertyChanged
	{
		private string _FilterEntry, _Description;

		public string FilterEntry
		{
			get { return _FilterEntry; }
			set { _FilterEntry = value; OnPropertyChanged("FilterEntry"); }
		}

		public string Description
		{
			get { return _Description; }
			set { _Description = value; OnPropertyChanged("Description"); }
		}

		private bool _isSelected;

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string name)
		{
			// The local copy keeps the null check and the invocation on the same delegate
			// instance.
			var ehandler = this.PropertyChanged;
			if (ehandler != null)
			{
				ehandler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
	}
}
