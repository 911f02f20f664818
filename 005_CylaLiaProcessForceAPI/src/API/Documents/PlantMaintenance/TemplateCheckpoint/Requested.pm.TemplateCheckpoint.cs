using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint
{
    public partial interface ITemplateCheckpoint
    {
        /// <summary>The entry type of the checkpoint's meter type, shown on its form; not stored.</summary>
        EntryType DS_EntryType { get; set; }

        /// <summary>The unit of the checkpoint's meter type, shown on its form; not stored.</summary>
        string DS_MeterUnit { get; set; }

        /// <summary>Looks DS_EntryType and DS_MeterUnit up again from the meter type (U_MeterType).</summary>
        void UpdateDatasourcesEntryTypeAndUoM();
    }

    /// <summary>
    /// The template checkpoint's screen shows, beside its own fields, the entry type and unit of
    /// the effective meter type it points at (U_MeterType), in user data sources of its form.
    /// </summary>
    public partial class TemplateCheckpoint
    {
        public EntryType DS_EntryType
        {
            get { return EntryTypeConverter.Convert(GetFormValue()); }
            set { SetFormValue(EntryTypeConverter.Convert(value)); }
        }

        public string DS_MeterUnit { get { return GetFormValue(); } set { SetFormValue(value); } }

        protected override IDictionary<string, string> FormDataSources
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "DS_EntryType", "EntTypeDS" },
                    { "DS_MeterUnit", "MtrUnitDS" },
                };
            }
        }

        public void UpdateDatasourcesEntryTypeAndUoM()
        {
            LookUpFormValues();
        }

        protected override void LookUpFormValues()
        {
            LookUp("@DORBEFEN_OEMT", "Code", U_MeterType, new Dictionary<string, string> { { "U_EntryType", "DS_EntryType" }, { "U_MeterUnit", "DS_MeterUnit" } });
        }
    }
}
