/*
 * Implements the template checkpoint bean on a quality control base class, with header table
 * DORBEFEN_OTCH and findings lines registered in the constructor. Beside the stored fields, it
 * keeps two form-only values, DS_EntryType and DS_MeterUnit, in form data sources named by
 * FormDataSources. LookUpFormValues fills them by reading the meter-type table for the current
 * U_MeterType. Set U_MeterType first, then call UpdateDatasourcesEntryTypeAndUoM, or the form
 * keeps values from the previous meter type.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint
{
    [UDOObject(ObjectTypes.TemplateCheckpoint, ObjectTypes.CheckTemplates, ObjectTypes.uPMTemplateCheckpoint, ObjectTypes.DORBEFEN_OTCH, ObjectTypes.UDO_M_TemplateCheck, ObjectTypes.taskTempCheckpoints)]
    public partial class TemplateCheckpoint : CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlUDOBean, ITemplateCheckpoint
    {

        /// <summary>
        /// The findings field is declared in the other part of this class and is assigned only
        /// here.
        /// </summary>
        public TemplateCheckpoint(string token) : base(token)
        {
            findings = RegisterChild(new Findings(this), "Findings");
        }

        /// <summary>
        /// UDO code of the checkpoint, distinct from its header table name.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_TempCheck"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTCH"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The shared CheckpointType enum, read through the typed Get.
        /// </summary>
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public string U_MIClass { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategory { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_TemplateMainOrder { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_Memo { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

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
            // The form holds text, so the value is converted to and from EntryType through
            // EntryTypeConverter.
            get { return EntryTypeConverter.Convert(GetFormValue()); }
            set { SetFormValue(EntryTypeConverter.Convert(value)); }
        }

        /// <summary>
        /// The unit is kept as the raw string from the form data source.
        /// </summary>
        public string DS_MeterUnit { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>
        /// Maps each DS_ property to its form data source UID. The same DS_ names are the targets
        /// in the dictionary passed to LookUp, which ties the looked-up columns to these data
        /// sources. A new dictionary is built on each read.
        /// </summary>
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

        /// <summary>
        /// The public entry point; it only runs the protected LookUpFormValues override.
        /// </summary>
        public void UpdateDatasourcesEntryTypeAndUoM()
        {
            LookUpFormValues();
        }

        protected override void LookUpFormValues()
        {
            // Looks up the row of @DORBEFEN_OEMT whose Code equals U_MeterType. It then copies
            // column U_EntryType into DS_EntryType and column U_MeterUnit into DS_MeterUnit.
            LookUp("@DORBEFEN_OEMT", "Code", U_MeterType, new Dictionary<string, string> { { "U_EntryType", "DS_EntryType" }, { "U_MeterUnit", "DS_MeterUnit" } });
        }
    }
}
