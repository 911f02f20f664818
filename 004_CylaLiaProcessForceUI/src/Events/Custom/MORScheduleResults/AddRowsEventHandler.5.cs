/*
 * Handles events of the form that adds rows to a MOR schedule. When the routing-code list opens,
 * the list is limited to the routings available for the row's item and revision. When the revision
 * list opens, the standard list is cancelled and a data selector is shown with the item's
 * revisions. The chosen revision comes back through OnDataSelectionAfter and is written into the
 * row. Pressing AddRows calls AddRowsToParentForm on a background task.
 */
using CylaLia.ProcessForce.API.Queries;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;
    using SAPbouiCOM;
    using System.Linq;
    using System.Threading.Tasks;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.API.Queries.Query.Technology;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using CylaLia.Core.UI.Tools;
    [EnableEvent("DORBEFEN_ADDMORROWS")]
    internal partial class AddRowsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the first column of each record and moves to the next one after every read, so
        /// each routing is added once. An item with no routings gives an empty list. The using
        /// block disposes the recordset.
        /// </summary>
        private List<string> GetAvalibleRouting(string itemcode, string revision)
        {
            using (var rs = Query.TechnologyQueries.GetAvalibleRouting(string.Empty,itemcode, revision))
            {
                List<string> result = new List<string>();
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(rs.Fields.Item(0).Value);
                    rs.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Runs when the data selector returns. Only selections for this form type that hold at
        /// least one value are handled.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            try
            {
                if ((evargs.MasterFormTypeEx != "DORBEFEN_ADDMORROWS") || (evargs.Values == null)) return;
                if (evargs.Values.Count == 0) return;
                Form frm;
                try
                {
                    // If the form has closed in the meantime, the lookup throws and the selection
                    // is dropped.
                    frm = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    //Operation no longer relevant
                    return;
                }
                frm.Select();
                // The finally block unfreezes the form even if the selected value has no U_Code
                // key.
                frm.Freeze(true);
                try
                {
                    // Only the first selected value is used. This matches the single selection set
                    // when the selector was opened.
                    var firstElem=evargs.Values.First();

                    var revision= firstElem.Value["U_Code"].ToString();

                    // evargs.Row is the grid row whose revision list was opened.
                    frm.DataSources.DataTables.Item("Data").SetValue("Revision", evargs.Row, revision);
                }
                finally
                {
                    frm.Freeze(false);
                }
                
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Takes over the two choose-from-lists of the grid: one limits the routing list and the
        /// other replaces the revision list.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID == "RtgCodeCFL")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var grid = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                    // The grid row index can differ from the data table row, so it is mapped
                    // before ItemCode and Revision are read.
                    int dtRow = grid.GetDataTableRowIndex(itemEvent.Row);
                    string itemCode = dt.GetValue("ItemCode", dtRow);
                    string revision = dt.GetValue("Revision", dtRow);

                    var routings= GetAvalibleRouting(itemCode, revision);
                    if (routings.Count == 0)
                    {
                       
                        // Cancels the default opening of the list when the item and revision have
                        // no routings.
                        SetBubbleEvent(false);
                    }
                    var cfl = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID );

                    // Builds OR conditions on U_RtgCode so the list shows only the routings
                    // returned above.
                    var cond = ChooseFromListConditionTools.AddOrConditions(routings.ToArray(), "U_RtgCode");
                    cfl.SetConditions(cond);
                 
                }

                if (itemEvent.CFL_Event.ChooseFromListUID == "ReviCFL")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                    // The {0} placeholder takes the item code. Single quotes are doubled first so
                    // the value stays inside the SQL literal: for example, A'1 becomes A''1.
                    string query =
                        "select \"@DORBEFEN_IDT1\".\"U_Code\", \"@DORBEFEN_IDT1\".\"U_Description\" from \"@DORBEFEN_OBOM\" inner join \"@DORBEFEN_IDT1\" on \"@DORBEFEN_OBOM\".\"U_ItemCode\" = \"@DORBEFEN_IDT1\".\"U_ParentItemCode\" where \"@DORBEFEN_OBOM\".\"U_ItemCode\" = '{0}' and \"@DORBEFEN_OBOM\".\"U_Revision\" = \"@DORBEFEN_IDT1\".\"U_Code\"";
                    string itemCode = dt.GetValue("ItemCode", itemEvent.Row);
                    DataSelectorForm.DataTable = string.Format(query, (itemCode ?? string.Empty).Replace("'", "''"));
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"), Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"),  Translation.GetTranslatedMessage("DORBEFEN_IDT_Stamanatus") };
                    // Opens the selector under the "ReviCFL" key. The chosen row reaches
                    // OnDataSelectionAfter, and the cancelled bubble stops the standard list from
                    // opening as well.
                    DataSelectorForm.OpenForm("ReviCFL", itemEvent, true);
                    SetBubbleEvent(false);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The rows are added on a thread-pool task so the press returns at once. Nothing awaits
        /// the task, so its exceptions are shown to the user here.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                if (itemEvent.ItemUID.Equals("AddRows"))
                {
                    var frm = itemEvent.CurrentForm; 
                    Task.Run(() => {
                        try
                        {
                            AddRowsToParentForm(frm);
                        }
                        catch (DataLayerConnectionNotEstablischedException ex)
                        {
                            // A missing data-layer connection is shown with a translated message
                            // instead of the exception text.
                            ExceptionHandler.DisplayException(Translation.GetTranslatedMessage("DORBEFEN_DataLayerDisabled"), ex, false);

                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.DisplayException(ex.Message,ex, false);
                        }
                    });
                
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }


    }
}
