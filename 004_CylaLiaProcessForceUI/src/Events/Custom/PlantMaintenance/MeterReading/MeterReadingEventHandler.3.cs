/*
 * Turns presses on the link buttons of the meter reading form into navigation to related records,
 * handled before the default press processing. Most cases build an empty meter reading object,
 * fill it from the form's current values and read one field; the related master data or document
 * form opens only when that field is not empty. The priority link skips the form read and always
 * loads its form. The form's COM reference is released in a finally block, so it is dropped even
 * when a case throws.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading {

    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingEventHandler : ApplicationItemEvent {

        /// <summary>
        /// Picks the branch by the pressed item's UID; a press on any item not listed falls through
        /// the switch and does nothing beyond the release.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            // This reference is owned by the method and released at the end, so it must not be
            // kept or used after the try block.
            Form form = itemEvent.CurrentForm;
            try {
                switch (itemEvent.ItemUID) {
                    case "MiCodeLnk":
                        // The empty string is passed as the key, so no stored record is named
                        // here; the field values come only from LoadFromForm, which reads what the
                        // form currently shows.
                        IMeterReading MeterReading = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading as UIUDOBean).LoadFromForm(form);

                        // The non-empty check stops a form from being opened with no key when the
                        // field is blank.
                        if (!string.IsNullOrEmpty(MeterReading.U_MICode)) {
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", MeterReading.U_MICode, ObjectTypes.MAIN_ITEM);
                        }
                        break;
                    case "LastDocLnk":
                        IMeterReading MeterReading2 = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading2 as UIUDOBean).LoadFromForm(form);

                        if (!string.IsNullOrEmpty(MeterReading2.U_LastReadingDocument)) {
                            // A last reading is itself a meter reading, so it opens in the same
                            // form type this handler is attached to.
                            FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", MeterReading2.U_LastReadingDocument, ObjectTypes.METER_READINGS);
                        }
                        break;
                    case "MainOrdLnk":
                        IMeterReading MeterReading3 = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading3 as UIUDOBean).LoadFromForm(form);

                        if (!string.IsNullOrEmpty(MeterReading3.U_MaintenanceOrder)) {
                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", MeterReading3.U_MaintenanceOrder, ObjectTypes.MAIN_ORDER);
                        }
                        break;
                    case "PhsMetLnk":
                        IMeterReading MeterReading4 = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading4 as UIUDOBean).LoadFromForm(form);

                        if (!string.IsNullOrEmpty(MeterReading4.U_PhysicalMICode)) {
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", MeterReading4.U_PhysicalMICode, ObjectTypes.MAIN_ITEM);
                        }
                        break;
                    case "MetTypeLnk":
                        IMeterReading MeterReading5 = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading5 as UIUDOBean).LoadFromForm(form);

                        // The meter type code serves only as a guard; the type form is loaded
                        // without being passed the code.
                        if (!string.IsNullOrEmpty(MeterReading5.U_MeterType)) {
                            FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                        }
                        break;
                    case "ChkCodeLnk":
                        IMeterReading MeterReading6 = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading6 as UIUDOBean).LoadFromForm(form);

                        if (!string.IsNullOrEmpty(MeterReading6.U_CheckCode)) {
                            // The check code opens under the MAIN_ORDER_TEMP object type, not as a
                            // main item.
                            FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", MeterReading6.U_CheckCode, ObjectTypes.MAIN_ORDER_TEMP);
                        }
                        break;
                    case "TempMOLnk":
                        IMeterReading MeterReading7 = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading7 as UIUDOBean).LoadFromForm(form);

                        if (!string.IsNullOrEmpty(MeterReading7.U_TemplateMainOrder)) {
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", MeterReading7.U_TemplateMainOrder, ObjectTypes.MAIN_ORDER_DEF);
                        }
                        break;
                    case "MoPrtyLnk":
                        // No field is read for this link, so the priority form opens even when the
                        // form has no priority value.
                        FormDispatcher.Dispatch("DORBEFEN_Priority").LoadForm();
                        break;
                    case "MoFoUpLnk":
                        IMeterReading MeterReading9 = UdoFactoryClass.CreateDocument("", ObjectTypes.METER_READINGS);
                        (MeterReading9 as UIUDOBean).LoadFromForm(form);

                        if (!string.IsNullOrEmpty(MeterReading9.U_FollowUpMaintenanceOrder)) {
                            // A follow-up order opens in the same maintenance order form and
                            // object type as the MainOrdLnk case.
                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", MeterReading9.U_FollowUpMaintenanceOrder, ObjectTypes.MAIN_ORDER);
                        }
                        break;
                }
            } finally {
                // Running in finally releases the form's COM reference on every path, including
                // when loading or opening a form throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
