/*
 * Handles item events raised on print-parameter forms in the SAP Business One UI. Each override
 * rebuilds the form wrapper from the form UID, acts only when that wrapper is a
 * PrintParameterForm, and reacts only to the item "matrix". Link presses and validation point a
 * menu button or linked button at the clicked matrix cell so it opens the parameters' linked
 * business object type. Collapse presses toggle a row's expansion, matrix loads rebuild the tree
 * when lines are empty or a reset is pending, and data-source loads copy tree data into the matrix
 * and clear the Initialized flag.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Helpers;
using CylaLia.Core.SAP;
using CylaLia.Core.UI;
using CylaLia.Core.UI.ChooseFromLists;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.ChooseFromLists;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.CustomReports;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.WorkInstructions;
using static CylaLia.ProcessForce.UI.Events.FormLoad.PFWorkInstructionC_FLEH;
using System.Windows.Forms;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Automations;
using CylaLia.ProcessForce.API.Linking;
using CylaLia.ProcessForce.API.Models.Interfaces;
using CylaLia.ProcessForce.UI.BusinessLogic.Filters;
using CylaLia.ProcessForce.UI.Documents.ITR;
using Application = SAPbouiCOM.Framework.Application;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Subclasses ApplicationItemEvent, and each handler shown here overrides an After callback, so
    /// it runs once the UI has already processed the event.
    /// </summary>
    [NonTerminalEventHandler]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.Core.UI.Forms.IForm form = UIFramework.FormFactory.CreateExisting(FormUID);
            if (form as PrintParameterForm != null)
            {
                switch (itemEvent.ItemUid)
                {
                    case "matrix":

                        // Looks up the column setting for the clicked column by its column UID.
                        Column Column = form.DataSources.GetMatrix("matrix").Columns.GetColumn(itemEvent.ColUID);
                        // Only link-enabled edit columns bound to a non-empty alias that does not
                        // end in "id" (case-insensitive) qualify, e.g. "ItemCode" passes but
                        // "DocId" and an unbound column do not.
                        if (Column.ColumnSetting.ColumnLink == true && Column.Type == BoFormItemTypes.it_EDIT
                            && (!(String.IsNullOrEmpty(Column.DataBind.Alias) || Column.DataBind.Alias.ToLowerInvariant().EndsWith("id"))))
                        {
                            // First tries to show the menu of button "cfl_1" for the clicked row,
                            // and any exception from that call falls through to the linked-button
                            // route below.
                            try
                            {
                                ((IMenuButton)form.Items.Item("cfl_1")).MenuToShow(itemEvent.Row);
                            }
                            catch (Exception)
                            {
                                // The fallback sets "cfl_4" to item "2", then assigns the linked
                                // object type, then retargets it at the clicked cell's UniqueID,
                                // in that order.
                                try
                                {
                                    (form.Items.Item("cfl_4").Specific as SAPbouiCOM.LinkedButton).Item = "2";
                                    (form.Items.Item("cfl_4").Specific as SAPbouiCOM.LinkedButton).LinkedObjectType =
                                        (form as PrintParameterForm).ParametersLI.LinkedBOType;

                                    (form.Items.Item("cfl_4").Specific as SAPbouiCOM.LinkedButton).Item =
                                        form.DataSources.GetMatrix("matrix").GetCellSpecific(itemEvent.ColUID, itemEvent.Row).UniqueID;
                                }
                                catch (Exception ex)
                                {
                                    // Errors from the fallback are shown on the status bar only
                                    // and are not rethrown, so the event continues.
                                    Application.SBO_Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                }
                            }
                        }
                        break;
                }
            }
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.Core.UI.Forms.IForm form = UIFramework.FormFactory.CreateExisting(FormUID);
            if (form is PrintParameterForm)
            {
                switch (itemEvent.ItemUid)
                {
                    case "matrix":
                        int index = itemEvent.Row;

                        // List.Find returns the matching row number or 0 when none matches. With
                        // uncollapsed rows {2, 5}, row 5 yields 5, so direction is true and the
                        // row collapses, while row 3 yields 0 and the row is uncollapsed.
                        bool direction = (form as PrintParameterForm).Matrix.ListOfRowsUncollapsed.Find(i => i == index) > 0;

                        // The row is collapsed if it is currently open and uncollapsed otherwise;
                        // both calls pass the same fixed first argument 3.
                        if (direction)
                        {
                            (form as PrintParameterForm).Matrix.Collapse(3, index);
                        }
                        else
                        {
                            (form as PrintParameterForm).Matrix.Uncollapse(3, index);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// On validation of a link-enabled edit column, retargets menu button "cfl_11" at the
        /// validated cell. Unlike the link-press handler, there is no alias check here.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.Core.UI.Forms.IForm form = CylaLia.Core.UI.UIFramework.FormFactory.CreateExisting(FormUID);

            if (form as PrintParameterForm != null)
            {
                switch (itemEvent.ItemUid)
                {
                    case "matrix":
                        {
                            Column Column = form.DataSources.GetMatrix("matrix").Columns.GetColumn(itemEvent.ColUID);
                            if (Column.ColumnSetting.ColumnLink == true && Column.Type == BoFormItemTypes.it_EDIT)
                            {
                                {
                                    try
                                    {
                                        // The steps go in order: clear the button's existing menu,
                                        // switch it to target-subform mode, set the linked object
                                        // type from ParametersLI, and finally bind it to the
                                        // cell's UniqueID.
                                        SAPbouiCOM.IMenuButton cfl11 = form.Items.Item("cfl_11").Specific as SAPbouiCOM.IMenuButton;
                                        cfl11.RemoveMenu();
                                        cfl11.FunctionType = SAPbouiCOM.BoMenuButtonFunctionTypes.bomft_TargetSubform;
                                        cfl11.LinkedObjectType = (form as PrintParameterForm).ParametersLI.LinkedBOType;

                                        cfl11.LinkedFormItem = form.DataSources.GetMatrix("matrix").GetCellSpecific(itemEvent.ColUID, itemEvent.Row).UniqueID;
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any failure during the setup is reported on the status
                                        // bar and swallowed.
                                        Application.SBO_Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    }

                                }
                            }
                            break;
                        }
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.Core.UI.Forms.IForm form = CylaLia.Core.UI.UIFramework.FormFactory.CreateExisting(FormUID);
            if (form as PrintParameterForm != null)
            {
                var _PrintParameterForm = form as PrintParameterForm;


                // Checks whether the document's lines data source holds no rows yet.
                Boolean isEmpty = _PrintParameterForm.DocumentDummy.DocumentHeader.LinesDBDataSource.IsEmpty();

                Boolean isReset = _PrintParameterForm.IsReseted();
                // The tree is rebuilt in two cases: when UseGet is off and the lines are empty, or
                // when UseGet is on and a reset is pending.
                if (!((PrintParameterForm)form).DocumentDummy.UseGet && isEmpty)
                {
                    _PrintParameterForm.LoadTree();
                    // Clearing the reset flag after rebuilding stops the next matrix load from
                    // rebuilding the tree again.
                    _PrintParameterForm.Reseted(false);
                }
                else if (_PrintParameterForm.DocumentDummy.UseGet && _PrintParameterForm.IsReseted())
                {
                    _PrintParameterForm.LoadTree();
                    _PrintParameterForm.Reseted(false);
                }
            }
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.Core.UI.Forms.IForm form = CylaLia.Core.UI.UIFramework.FormFactory.CreateExisting(FormUID);
            if (form as PrintParameterForm != null)
            {
                var _PrintParametersForm = form as PrintParameterForm;
                // Tree data is first written into the data source and only then loaded into the
                // matrix, so the matrix shows the updated values. After that, Initialized is set
                // to false.
                _PrintParametersForm.UpdateDataFromTree();
                _PrintParametersForm.Matrix.LoadFromDataSource();
                _PrintParametersForm.Initialized = false;
            }
        }
    }
}
