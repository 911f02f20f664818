/*
 * Handles clicks on the vehicle inspection form's context menu. Depending on the menu UID, it
 * duplicates the form's data, creates an activity linked to the inspection, or opens the related
 * activity report. The activity and report paths both build an inspection object through
 * UdoFactoryClass and fill it with LoadFromForm, so they use the values currently on screen.
 * Activity creation also looks up a card code with GetCardCode before passing the numbers to
 * AcctivityAssigner.
 */
using System;

using SAPbouiCOM;

using CylaLia.Core.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Utility;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms.Enums;

using VehicleInspectionUDO = CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    class VehicleInspectionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        private void CreateActivity(SAPbouiCOM.Form form)
        {
            string cardCode = string.Empty;
            // The factory gets an empty string and ObjectTypes.MAIN. Its result is cast twice, to
            // the inspection interface and then to UIUDOBean, and both casts must succeed for
            // LoadFromForm and the DocNum read to work.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MAIN) as VehicleInspectionUDO.IVehicleInspection;
            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            cardCode = VehicleInspectionContextMenuEventHandler.GetCardCode("", udo.DocNum);
            // The document type, DocNum and DocEntry are passed as strings. The fourth argument
            // stays empty, and the card code is empty when no OPDN row matched.
            AcctivityAssigner.AssignActivity(
                "DORBEFEN_VehInsp",
                udo.DocNum.ToString(),
                udo.DocEntry.ToString(),
                "",
                cardCode
            );
        }
        public static string GetCardCode(string token, int docNumGRPO)
        {
            // Builds a single-table query that reads CardCode from OPDN where DocNum equals the
            // given number, with the token passed as the first parameter.
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "OPDN";
            queryManager.SetSimpleResultFields("CardCode");
            queryManager.SetSimpleWhereFields("DocNum");
            using (CTRecordset ctResult = queryManager.ExecuteSimpleParameters(token, docNumGRPO))
            {
                // The field is read only when a row matched; otherwise an empty code is returned.
                var count = ctResult.RecordCount;
                if (count == 0)
                    return string.Empty;
                return ctResult.Fields.Item("CardCode").Value.ToString();
            }
        }
        void OpenActivityReport(SAPbouiCOM.Form form)
        {
            // The report form reads its document type and entry from these static properties, so
            // both must be set before LoadForm is dispatched.
            ActivityReportForm.DocType = "DORBEFEN_VehInsp";
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MAIN) as VehicleInspectionUDO.IVehicleInspection;
            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            ActivityReportForm.DocEntry = udo.DocEntry.ToString();
            FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm();
        }
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The three UID checks are separate ifs, and a given UID matches at most one of them.
            if (menuEvent.MenuUID == "vehInsCopyMn")
            {
                Helpers.FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
            }
            if (menuEvent.MenuUID.Equals("DORBEFEN_NewActivity"))
            {
                this.CreateActivity(menuEvent.CurrentForm);
            }

            if (menuEvent.MenuUID.Equals("DORBEFEN_RelatedActivities"))
            {
                this.OpenActivityReport(menuEvent.CurrentForm);
            }
        }
    }
}
