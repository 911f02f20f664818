/*
 * Handles context menu clicks on purchase goods receipt forms. The two quality control entries go
 * to the shared tools with transaction type "PG". A separate entry opens a new vehicle inspection
 * form filled in from the receipt header. The inspection bean is loaded from the newly opened
 * form. It is then given the receipt number, object type "20", and the document date as creation
 * date, assigned its default series, and written back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Shared.Constants;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Utilities;
using CT = CylaLia.Core.DI.Tools;
using DS = CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Menu.Utils;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    [EnableEvent("143")]
    internal class GoodsReceiptPoContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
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
            // This entry is matched exactly, unlike the prefix checks above.
            if (menuEvent.MenuUID== "DORBEFEN_GoodsReceiptPo_CreateVehicleInspectionMenu")
            {
                CreateVehicleInspection(menuEvent);
            }

        }

        private static void CreateVehicleInspection(PMenuEvent menuEvent)
        {
            var Form = menuEvent.CurrentForm;
            var docDate = "";
            var docNum = "";
            var dataSource = Form.DataSources;
            var dbDataSources = dataSource.DBDataSources;
            var dataSourceNagl = dbDataSources.Item("OPDN");
            try
            {
                // Offset 0 is the OPDN header. DocDate is read as text that the ParseExact below
                // expects in yyyyMMdd form.
                docDate=dataSourceNagl.GetValue("DocDate", 0);
                docNum = dataSourceNagl.GetValue("DocNum", 0);
            }
            finally
            {
                // The COM wrappers are released even if a read throws.
                CT.Memory.ReleaseComObject(dataSourceNagl, dbDataSources, dataSource);
            }
            
            var mif = FormDispatcher.Dispatch("DORBEFEN_VIC");
            var form = mif.LoadForm();
            // The bean starts empty and is then filled from the new form, so the assignments below
            // build on what the form already holds.
            IVehicleInspection moduleDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionDocumentType);
            (moduleDocument as UIUDOBean).LoadFromForm(form);
            moduleDocument.U_GRCode = docNum;
            moduleDocument.U_ObjType = "20";
            // ParseExact throws if DocDate is empty or not exactly eight digits in yyyyMMdd order.
            // The form is then left open but not filled in.
            moduleDocument.U_Created = DateTime.ParseExact(docDate, "yyyyMMdd", null);
            // The series is set after the fields and before LoadToForm, so the form gets all
            // values in one write.
            moduleDocument.SetDefaultSeries();
            (moduleDocument as UIUDOBean).LoadToForm(form);     
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }
    }
}
