using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // The pick in a data selector that the order's choose-from-list handler (.3.3) opens through
    // DataSelectorForm.OpenForm: no file of the first commit handles it (.14 and .6.3 take only the
    // revision selector of item 59, the other overload), and LoadSalesOrdersToMor (.34) had no caller.
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>
        /// The sales order lines picked (CFL_15) go onto the order's sales order lines from the row the
        /// list was opened on; the order picked in the parent list (ParentMorCfl) becomes the parent; the
        /// machine picked (Machines) goes into the machine cell of the resource line the list was opened on.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.Type != "CFL_15" && evargs.Type != "ParentMorCfl" && evargs.Type != "Machines") return;
            Form form = ConnectionHolder.Application.Forms.Item(FormUID);
            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            var picked = evargs.Values.First().Value;
            if (evargs.Type == "Machines")
            {
                form.DataSources.DataTables.Item("OprRscGrdDT").SetValue("U_MachineCode", evargs.Row, picked["U_RscCode"]);
                return;
            }
            IManufacturingOrder udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (udo as UIUDOBean).LoadFromForm(form);
            if (evargs.Type == "CFL_15")
                LoadSalesOrdersToMor(udo, evargs);
            else
            {
                udo.U_ParentMorDocEntry = Convert.ToInt32(picked["DocEntry"]);
                udo.U_ParentMorDocNum = Convert.ToInt32(picked["DocNum"]);
                form.DataSources.UserDataSources.Item("parentUDS").Value = udo.U_ParentMorDocNum.ToString();
            }
            (udo as UIUDOBean).LoadToForm(form);
        }
    }
}
