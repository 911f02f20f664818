/*
 * Lets a routing operation line point to an earlier operation as its overlay.
 * OpenOperationOverlayCFL loads the operations matrix into a routing document and fills the form's
 * "OperOverlay" data table with candidate lines. It then opens a single-selection data selector
 * over that table. When the selector returns, OnDataSelectionAfter reloads the matrix, writes the
 * chosen line's code and line number into the clicked row, and pushes the document back to the
 * form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    partial class RoutingEventHandler : ApplicationItemEvent
    {
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Only selections for this routing form type are handled; a null or empty value set
            // means nothing was picked.
            if(evargs.MasterFormTypeEx == "DORBEFEN_Routing" && evargs.Values != null)
            {
                if (evargs.Values.Count == 0)
                    return;
                SAPbouiCOM.Form oform;
                try
                {
                    // If the form can no longer be found, the selection is dropped.
                    oform = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    // The form is moved from OK to update mode before the matrix is changed.
                    if (oform.Mode == BoFormMode.fm_OK_MODE)
                        oform.Mode = BoFormMode.fm_UPDATE_MODE;
                    oform.Select();
                    oform.Freeze(true);
                    (oform.Items.Item(evargs.ItemUID).Specific as Matrix).SelectRow(evargs.Row, true, false);
                    IRouting bean = (IRouting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etRouting);
                    bean.LoadFromForm(oform, "rtgOprMtx");
                    bean.Operations.SetCurrentLine(evargs.Row - 1);
                    switch (evargs.Type)
                    {
                        case "OperOverlay":
                            // Only the first value is read because the selector allows one pick;
                            // the keys match the columns filled in OpenOperationOverlayCFL.
                            bean.Operations.U_OprOverlayCode = evargs.Values.First().Value["U_OprCode"].ToString();
                            bean.Operations.U_OprOverlayId = (int)evargs.Values.First().Value["U_LineNum"];
                            break;
                    }
                    bean.LoadToForm(oform, "rtgOprMtx");
                }
                finally
                {
                    oform.Freeze(false);
                }
            }
        }
        private void OpenOperationOverlayCFL(PItemEvent itemEvent)
        {
            Form oform = itemEvent.CurrentForm;
            try
            {
                oform.Freeze(true);

                IRouting bean = (IRouting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etRouting);
                bean.LoadFromForm(oform, "rtgOprMtx");
                // The table is reused between openings, so earlier candidates are cleared first.
                SAPbouiCOM.DataTable t = oform.DataSources.DataTables.Item("OperOverlay");
                t.Rows.Clear();
                bean.Operations.SetCurrentLine(itemEvent.Row - 1);
                int curseq = bean.Operations.U_OprSequence;

                // Only lines sequenced before the clicked one and having an operation code
                // qualify: with current sequence 30, lines at 10 and 20 are listed, but not 30 or
                // 40.
                foreach (var line in bean.Operations.Where(p => p.U_OprSequence < curseq && !string.IsNullOrEmpty(p.U_OprCode)))
                {
                    t.Rows.Add();
                    // Rows.Count - 1 is the index of the row just added.
                    t.SetValue("U_LineNum", t.Rows.Count - 1, line.U_LineNum);
                    t.SetValue("U_OprCode", t.Rows.Count - 1, line.U_OprCode);
                    t.SetValue("U_OprSequence", t.Rows.Count - 1, line.U_OprSequence);
                    t.SetValue("U_OprName", t.Rows.Count - 1, line.DS_OprName);
                }
                // With no earlier operation, no selector opens.
                if (t.Rows.Count > 0)
                {
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = t;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_CFL_Title");
                    // U_LineNum stays hidden but is kept so the selection can return it.
                    DataSelectorForm.GridVisibles = new bool[] { true, true, true, false };
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRC"), Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRN"), Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRS"),"U_LineNum" };
                    DataSelectorForm.AutoCallWhenOneResult = false;


                    DataSelectorForm.OpenForm("OperOverlay", itemEvent, true);
                }
            }
            finally
            {
                oform.Freeze(false);
            }
        }
    }
}
