/*
 * Copies saved quantity and ratio from a bill of materials routing line into the form's selection
 * data table, and finds a routing input/output line on either a manufacturing order or a bill of
 * materials. Both methods read per-form state: the row indexes kept in FormDataHolder under the
 * form UID, or the form's MO-or-BOM user data source.
 */
using CylaLia.Core.DI.Database;
using static CylaLia.Core.DI.Database.QueryManager;
using CylaLia.Core.DI.SAPJobs;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.UiObjects;
using CylaLia.Core.UI.UiObjects.FormColumns;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.QueryManager.Queries.Misc;
using CylaLia.ProcessForce.UI.Events.BaseEvents;
using CylaLia.ProcessForce.UI.Tools;
using Newtonsoft.Json;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        private void HandleAlreadyDisplayedValue(IBillOfMaterial udo, Form parentForm, string currentFormUid)
        {
            // Both resources must already be stored for this form UID as boxed ints, or the casts
            // throw.
            int editedRowGrid = (int)FormDataHolder.GetResource(currentFormUid, "editedRowGrid");
            int udoRow = (int)FormDataHolder.GetResource(currentFormUid, "editedRowUdo");
            // First throws if no line has this operation code.
            var r = udo.RoutingsOperationInputOutput.First(x => x.U_IOOprCode == udoRow);
            var grid = (SAPbouiCOM.Grid)parentForm.Items.Item("OBSelInGrd").Specific;

            DataTable dt = parentForm.DataSources.DataTables.Item(Misc.dtOBSelIN.dtUID);
            // Values go to the grid row index, which can differ from the row used for the lookup.
            dt.SetValue("U_Quantity", editedRowGrid, r.U_Quantity);
            dt.SetValue("U_Ratio", editedRowGrid, r.U_Ratio);
        }

        private object GetLineFromFormDataHolder2(Form currentForm, dynamic udo, string rtgCode, string rtgOprCode, string componentLine, string componentType)
        {
            // Any value other than the manufacturing order one falls through to the bill of
            // materials search.
            if (currentForm.DataSources.UserDataSources.Item(Misc.UDS.UDSMOorBOM).Value.Trim() == Misc.UDS.uds_MOorBoM_ManufacturingOrder)
            {
                // Keys are compared as strings, so callers pass them in ToString form; a
                // collection of another type or no match yields null.
                return (udo.RoutingOperationInputOutput as IEnumerable<IManufacturingOrderRoutingOperationInputOutput>)?.FirstOrDefault(x =>
                    x.U_RtgCode == rtgCode && x.U_RtgOprCode.ToString() == rtgOprCode &&
                    x.U_ItemType.ToString() == componentType && x.U_BaseLine.ToString() == componentLine);
            }
            return (udo.RoutingsOperationInputOutput as
                IEnumerable<IBillOfMaterialRoutingOperationInputOutput>)?.FirstOrDefault(x =>
                x.U_RtgCode == rtgCode && x.U_RtgOprCode.ToString() == rtgOprCode &&
                x.U_ItemType.ToString() == componentType && x.U_BaseLine.ToString() == componentLine);
        }
    }
}
