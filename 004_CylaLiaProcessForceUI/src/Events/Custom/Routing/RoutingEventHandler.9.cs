/*
 * Handles item and data-selection events for the routing form, mostly around the operations matrix
 * "rtgOprMtx". Double-clicking a matrix header sorts it, and a counter in the "Load" user data
 * source suppresses a set number of matrix load events. OpenOperationOverlayCFL fills the
 * "OperOverlay" data table with earlier operations and opens the data selector under that tag.
 * When a choice comes back, OnDataSelectionAfter writes the chosen operation into the row's
 * overlay fields. Both paths move the matrix through a routing document bean: load from the form,
 * change it, then load it back.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms;
using Forms = System.Windows.Forms;

using System.Collections.Generic;
using CylaLia.ProcessForce.Tools.Extensions;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Tools.DataSelector;
using System.Linq;
using CylaLia.ProcessForce.UI.Controls.Custom.ItemGrids;
using CylaLia.Core.Functions;
using CylaLia.ProcessForce.UI.Events.Custom.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Cancels matrix loads while the "Load" counter is positive and decrements it each time,
        /// so a value of 2 cancels two loads and lets the third run. A missing data source or a
        /// non-numeric value throws inside the inner try, which swallows it, so the load goes
        /// ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    int counter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if(counter>0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (counter - 1).ToString();
                    }
                    
                } catch( Exception ex)
                {

                }
               

               
            } catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnDoubleClickAfter(string FormUID,ref PItemEvent itemEvent)
        {

            try
            {





                if (itemEvent.ItemUID == "rtgOprMtx")
                {
                    // Row 0 is the column header, so only header double-clicks sort.
                    // SequenceSortType is passed by reference, so the sort call can update it and
                    // the field keeps that value for the next header double-click.
                    if (itemEvent.Row==0)
                        FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID ,new List<String>() { "oprSeqCol" }, ref SequenceSortType);
                }

                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Only selections returned to a routing form with a result set are handled. An
                // empty set means nothing was chosen.
                if (evargs.MasterFormTypeEx == "DORBEFEN_Routing" && evargs.Values != null)
                {
                    if( evargs.Values.Count == 0)
                    {
                        return; //no selected data
                    }

                    SAPbouiCOM.Form form;
                    // Item throws when no open form has this UID, so a form closed while the
                    // selector was open ends the handler quietly.
                    try
                    {
                        form = ConnectionHolder.Application.Forms.Item(FormUID);
                    } catch
                    {
                        return; //form is closed
                    }


                    try
                    {
                        // Moves an unchanged OK-mode form to update mode through the helper before
                        // its matrix data is edited.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            SetUpdateFormModeHelper(form);
                        }

                        form.Select();
                        // The freeze sits inside the try, so the finally always unfreezes the
                        // form, even if loading or writing the bean fails.
                        form.Freeze(true);
                        IRouting bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eRouting);
                        if(evargs.Type== "OperOverlay")
                        {
                            ((UIUDOBean)(object)bean).LoadFromForm(form, new string[] { "rtgOprMtx" });
                            bean.Operations.SetCurrentLine(evargs.Row-1);
                            bean.Operations.U_OprOverlayCode = evargs.Values.First().Value["U_OprCode"].ToString();
                            // The stored U_LineNum must be a boxed int, or this unboxing cast
                            // throws.
                            bean.Operations.U_OprOverlayId = (int)evargs.Values.First().Value["U_LineNum"];


                            ((UIUDOBean)(object)bean).LoadToForm(form, new string[] { "rtgOprMtx" });
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                   
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Offers, as overlay candidates for the clicked row, the operations that come earlier in
        /// sequence. The rows go into the "OperOverlay" data table, which the data selector shows.
        /// </summary>
        private void OpenOperationOverlayCFL(PItemEvent itemEvent)
        {

            var curForm = itemEvent.CurrentForm;
            try
            {
                curForm.Freeze(true);

                IRouting oPrl = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.eRouting);
                ((object)oPrl as UIUDOBean).LoadFromForm(itemEvent.CurrentForm, new string[] { "rtgOprMtx" });

                DataTable baseDt = itemEvent.CurrentForm.DataSources.DataTables.Item("OperOverlay");
                // Clearing first keeps rows from an earlier opening out of the list.
                baseDt.Rows.Clear();

                oPrl.Operations.SetCurrentLine(itemEvent.Row - 1);
                int curseq = oPrl.Operations.U_OprSequence;
                // The comparison is strict. With a current sequence of 30, operations at 10 and 20
                // are offered, while the row itself and any other at 30 are not. Lines with an
                // empty code are left out.
                IEnumerable<IRoutingOperations> operations = oPrl.Operations.Where(p => p.U_OprSequence < curseq && !string.IsNullOrEmpty(p.U_OprCode));
                Dictionary<string, string> operationNames = GetRoutingOperationNames(operations);
                foreach (IRoutingOperations item in operations)
                {
                    baseDt.Rows.Add();
                    // Rows.Count - 1 is the index of the row just added.
                    baseDt.SetValue("U_LineNum", baseDt.Rows.Count - 1, item.U_LineNum);
                    baseDt.SetValue("U_OprCode", baseDt.Rows.Count - 1, item.U_OprCode);
                    baseDt.SetValue("U_OprSequence", baseDt.Rows.Count - 1, item.U_OprSequence);
                    // The name is left blank when the code has no entry in the name lookup.
                    baseDt.SetValue("U_OprName", baseDt.Rows.Count - 1, (string.IsNullOrEmpty(item.U_OprCode) || !operationNames.ContainsKey(item.U_OprCode)) ? "" : operationNames[item.U_OprCode]);

                }

                // With no earlier operations the selector is not opened at all.
                if (baseDt.Rows.Count > 0)
                {
                    // The selector reads these static settings, so they must be set before
                    // OpenForm. The fourth column, U_LineNum, is hidden but still carried, so
                    // OnDataSelectionAfter can read it as the overlay id. The "OperOverlay" tag is
                    // the same type string that handler checks.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = itemEvent.FormUID;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = baseDt;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_CFL_Title");
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { true, true, true, false };
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRC"), Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRN"), Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRS"), "U_LineNum" };
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.AutoCallWhenOneResult = false;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm("OperOverlay", itemEvent, true);
                }
            }
            finally
            {
                curForm.Freeze(false);
            }
        }
    }
}
