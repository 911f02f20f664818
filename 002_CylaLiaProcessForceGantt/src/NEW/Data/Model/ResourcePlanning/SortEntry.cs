/*
 * Models user-chosen sort criteria and persists a list of them as XML. SortEntry keeps its chosen
 * field in Property and mirrors that field's PropertyName into PropertyKey. Property,
 * Possibilities and SearchPossibilities are XmlIgnore, so a deserialized entry carries only
 * PropertyKey and its flags, with Property left null. SortEntities wraps the entries in an array
 * for XmlSerializer, and its static Serialize and Deserialize convert between a list and an XML
 * string.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning
{
	[Serializable]
	public class SortEntry : System.ComponentModel.INotifyPropertyChanged
	{
		public SortEntry()
		{
			PropertyChanged += SortEntry_PropertyChanged;
		}

		private void SortEntry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Property":
				default:
					break;
			}
		}

		private bool _Expanded;

		public bool Expanded
		{
			get { return _Expanded; }
			set { _Expanded = value; OnPropertyChanged("Expanded"); }
		}

		public string PropertyKey { get; set; }

		private CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals.ITaskFieldSerchType _Property;

		[XmlIgnore]
		public CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals.ITaskFieldSerchType Property
		{
			get { return _Property; }
			// Assigning null leaves the previous PropertyKey in place, so the saved key still
			// names the last field that was set.
			set { _Property = value; if (value != null) { PropertyKey = _Property.PropertyName; } OnPropertyChanged("Property"); }
		}

		private bool _UsePossibilities = false;

		public bool UsePossibilities
		{
			get { return _UsePossibilities; }
			set { _UsePossibilities = value; OnPropertyChanged("UsePossibilities"); }
		}

		/// <summary>
		/// Starts as an empty collection and is not written to XML.
		/// </summary>
		private ObservableCollection<string> _Possibilities = new ObservableCollection<string>();

		[XmlIgnore]
		public ObservableCollection<string> Possibilities
		{
			get { return _Possibilities; }
			set
			{ _Possibilities = value; OnPropertyChanged("Possibilities"); }
		}

		private ObservableCollection<CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals.ITaskFieldSerchType> _SearchPossibilities;

		[XmlIgnore]
		public ObservableCollection<CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals.ITaskFieldSerchType> SearchPossibilities
		{
			get { return _SearchPossibilities; }
			set
			{ _SearchPossibilities = value; OnPropertyChanged("SearchPossibilities"); }
		}

		/// <summary>
		/// Defaults to descending; an XML entry without this element keeps the default, because the
		/// serializer only sets the elements it finds.
		/// </summary>
		private bool _DescendingOrder = true;

		public bool DescendingOrder
		{
			get { return _DescendingOrder; }
			set { _DescendingOrder = value; OnPropertyChanged("DescendingOrder"); }
		}

		private bool _Enabled;

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; OnPropertyChanged("Enabled"); }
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
	}

	[Serializable]
	public class SortEntities
	{
		public SortEntities() { }
		public SortEntry[] Entities { get; set; }

		public static List<SortEntry> Deserialize(string instr)
		{
			// A null or empty string yields an empty list instead of reaching the serializer.
			if (string.IsNullOrEmpty(instr))
			{
				return new List<SortEntry>();
			}
			XmlSerializer serializer = new XmlSerializer(typeof(SortEntities));
			// The string is encoded as UTF-8 bytes so the serializer can read it from a stream.
			using (var stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(instr)))
			{
				var obj = serializer.Deserialize(stream) as SortEntities;
				return obj.Entities.ToList();
			}
		}

		public static string Serialize(IEnumerable<SortEntry> list)
		{
			SortEntities objct = new SortEntities()
			{
				Entities = list.ToArray(),
			};
			XmlSerializer serializer = new XmlSerializer(typeof(SortEntities));
			StringBuilder sb = new StringBuilder();
			using (var memStream = new MemoryStream())
			{
				serializer.Serialize(memStream, objct);
				// Serialize leaves the position at the end of the stream; without rewinding,
				// ReadToEnd would return an empty string.
				memStream.Seek(0, SeekOrigin.Begin);
				using (TextReader reader = new StreamReader(memStream))
				{
					sb.Append(reader.ReadToEnd());
				}
			}

			return sb.ToString();
		}
	}
}
