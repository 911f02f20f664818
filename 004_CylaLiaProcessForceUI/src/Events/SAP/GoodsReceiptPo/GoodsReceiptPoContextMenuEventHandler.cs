/*
 * Reacts to context-menu clicks for the form type given to EnableEvent, before the click is
 * processed further. Menu IDs with the two quality-control prefixes go to QualityControlTestTools
 * with the "PG" code. The vehicle-inspection ID reads the receipt's DocDate and DocNum, opens a
 * new inspection form and fills a new inspection document into it. The after-click handler does
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo;
using System;
using CylaLia.ProcessForce.UI.Extensions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    [EnableEvent("143")]
    class GoodsReceiptPoContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // These are prefix matches, so any menu ID starting with the string is handled;
                // the first match returns and later checks are skipped.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
                {
                    QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "PG");
                    return;
                }
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
                {
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref GoodsReceiptPoForm.QualityControlData, "PG");
                    return;
                }
                // Unlike the checks above, this needs an exact match.
                if (menuEvent.MenuUID == "DORBEFEN_GoodsReceiptPo_CreateVehicleInspectionMenu")
                {
                    CreateVehicleInspection(menuEvent);
                    return;
                }

            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception with its stack trace kept.
                throw;
            }

        }
        static void CreateVehicleInspection(PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            var createdDate = String.Empty;
            var docNum = String.Empty;

            var ds = form.DataSources;
            var dbsourcess = ds.DBDataSources;
            var dbsource = dbsourcess.Item("OPDN");
            // The values are copied into strings before the finally releases the COM objects, so
            // they are released even if GetValue throws.
            try
            {
                createdDate = dbsource.GetValue("DocDate", 0);
                docNum = dbsource.GetValue("DocNum", 0);
            }
            finally { Core.DI.Tools.Memory.ReleaseComObject(dbsource, dbsourcess, ds); }
            var newForm = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_VIC").LoadForm();

            // The document is loaded from the new form first, then its fields and series are set,
            // and it is written back so the form shows them.
            API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vi = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.PFUDO_VehicleInspection);
            (vi as API.Core.UIUDOBean).LoadFromForm(newForm);
            vi.U_GRCode = docNum;
            vi.U_ObjType = "20";
            // ParseExact throws FormatException if the value doesn't match yyyyMMdd, for example
            // when it is empty.
            vi.U_Created = DateTime.ParseExact(createdDate, "yyyyMMdd", null);
            vi.SetDefaultSeries();
            (vi as API.Core.UIUDOBean).LoadToForm(newForm);

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
