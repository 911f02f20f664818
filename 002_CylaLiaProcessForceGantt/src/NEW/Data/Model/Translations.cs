/*
 * Builds the map from each RateType to its display label. Initialize picks one of two builders.
 * With no dictionary it uses fixed English labels; otherwise it looks up each label under a
 * prefixed key and falls back to the bare key text. Either way a new dictionary replaces the old
 * one and PropertyChanged announces it.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
	public class Translations :System.ComponentModel.INotifyPropertyChanged
	{
		public Dictionary<RateType, string> RateTypeDictionaryTranslations { get; set; }

		/// <summary>
		/// May be called again; each call builds a fresh dictionary rather than updating the
		/// existing one.
		/// </summary>
		internal void Initialize(Dictionary<string, string> _Trasnslations)
		{
			if (_Trasnslations == null)
			{
				NullInitialization();
				return;
			}
			InternalInitialization(_Trasnslations);
		}

		/// <summary>
		/// Keys are looked up with the "DORBEFEN_GANTTChart" prefix, e.g. "FixedHours" reads
		/// "DORBEFEN_GANTTChart" + "FixedHours"; when absent the bare path itself is shown as the
		/// label.
		/// </summary>
		string GetTranslation(Dictionary<string, string> dic, string path)
		{
			// The lookup follows the passed dictionary's own key comparer.
			if (dic.ContainsKey("DORBEFEN_GANTTChart" + path))
				return dic["DORBEFEN_GANTTChart" + path];

			return path;
		}

		void InternalInitialization(Dictionary<string, string> dic)
		{
			RateTypeDictionaryTranslations = new Dictionary<RateType, string>();
			// Some looked-up keys are spelled differently from the enum names, e.g. FixedSeconds
			// reads "FixedSecounds" and PiecesPerHour reads "PiecePerHour". Translations must be
			// stored under these exact texts, and a missing one shows that text as the label.
			RateTypeDictionaryTranslations.Add(RateType.FixedHours, GetTranslation(dic, "FixedHours"));
			RateTypeDictionaryTranslations.Add(RateType.FixedMinutes, GetTranslation(dic, "FixedMinutes"));
			RateTypeDictionaryTranslations.Add(RateType.FixedSeconds, GetTranslation(dic, "FixedSecounds"));
			RateTypeDictionaryTranslations.Add(RateType.HoursPerPiece, GetTranslation(dic, "HoursPerPiece"));
			RateTypeDictionaryTranslations.Add(RateType.MinutesPerPiece, GetTranslation(dic, "MinutesPerPiece"));
			RateTypeDictionaryTranslations.Add(RateType.SecondsPerPiece, GetTranslation(dic, "SecoundsPerPiece"));
			RateTypeDictionaryTranslations.Add(RateType.PiecesPerHour, GetTranslation(dic, "PiecePerHour"));
			RateTypeDictionaryTranslations.Add(RateType.PiecesPerMinute, GetTranslation(dic, "PiecePerMinute"));
			RateTypeDictionaryTranslations.Add(RateType.PiecesPerSecond, GetTranslation(dic, "PiecePerSecound"));
			// Raised once, after all nine entries are added, so bindings see the complete map.
			OnPropertyChanged("RateTypeDictionaryTranslations");
		}

		void NullInitialization()
		{
			// Used when Initialize gets null; these fixed labels are not looked up anywhere.
			RateTypeDictionaryTranslations = new Dictionary<RateType, string>();
			RateTypeDictionaryTranslations.Add(RateType.FixedHours, "Fixed Hours");
			RateTypeDictionaryTranslations.Add(RateType.FixedMinutes, "Fixed Minutes");
			RateTypeDictionaryTranslations.Add(RateType.FixedSeconds, "Fixed Secounds");
			RateTypeDictionaryTranslations.Add(RateType.HoursPerPiece, "Hours Per Piece");
			RateTypeDictionaryTranslations.Add(RateType.MinutesPerPiece, "Minutes Per Piece");
			RateTypeDictionaryTranslations.Add(RateType.SecondsPerPiece, "Secounds Per Piece");
			RateTypeDictionaryTranslations.Add(RateType.PiecesPerHour, "Piece Per Hour");
			RateTypeDictionaryTranslations.Add(RateType.PiecesPerMinute, "Piece Per Minute");
			RateTypeDictionaryTranslations.Add(RateType.PiecesPerSecond, "Piece Per Secound");
			OnPropertyChanged("RateTypeDictionaryTranslations");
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
}
