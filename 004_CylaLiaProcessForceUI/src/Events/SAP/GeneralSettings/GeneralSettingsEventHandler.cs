/*
 * Handles item events on form "138" for the add-on's general settings, through the EnableEvent
 * attribute. After the form loads, the add-on's controls are added to the screen and then filled.
 * Before an item press, the editability of "PstResConf" is brought in line with
 * SetPostResourceConfirmationCheckBox, then link and button presses open their related forms. A
 * click that would switch resource balancing on is cancelled while any resource in a MOR or BOM
 * still has zero run time. Every COM object the handlers fetch is released in a finally block, so
 * early returns and exceptions also release them.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourceBalancingBlockageForm;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    [EnableEvent("138")]
    internal partial class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        public GeneralSettingsEventHandler() : base()
        {
        }

        /// <summary>
        /// Adds the add-on's settings to the screen, fills them from the configuration, lists the
        /// procurement series and totals the supplier scorecard weights.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The updater runs before the data load so that the items it adds to the form already
            // exist when LoadDataFromDb, the series step and the percentage total fill them.
            new CylaLia.ProcessForce.Tools.FormUpdater.GeneralSettingsFormUpdater().UpdateForm(form, "138");
            GeneralSettingDataEventHandler.LoadDataFromDb(form, GetGeneralData());
            SetProcurementRelatedSeries(form);
            SupplierScoreCardCalculateTotalPercentage(form);
        }

        /// <summary>
        /// Runs before every item press on the form, whichever item was pressed. The "PstResConf"
        /// editability check comes first, and then the press is matched by ItemUID, with at most
        /// one branch acting.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            // This outer try makes the finally release items and form on every path, including the
            // early returns in the branches below.
            try
            {
                SAPbouiCOM.Item item = items.Item("PstResConf");
                try
                {
                    bool isEnabled;
                    // SetPostResourceConfirmationCheckBox supplies the wanted state through the
                    // out parameter.
                    SetPostResourceConfirmationCheckBox(form, out isEnabled);

                    // The attribute is only written when the wanted state differs from the item's
                    // current Enabled value. The mode mask of -1 applies the setting in every form
                    // mode.
                    if (isEnabled != item.Enabled)
                    {
                        item.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, isEnabled ? SAPbouiCOM.BoModeVisualBehavior.mvb_True : SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    }
                }
                finally
                {
                    // The item is released here, before the branches, because none of them use it.
                    Memory.ReleaseComObject(item);
                }

                #region Export Form
                // This link opens the template master data form for the code held in "U_ExpTmpl".
                // It then cancels the press so the form's own handling of it does not run.
                if (itemEvent.ItemUID == "ExETnk")
                {
                    var dataSource = form.DataSources;

                    var userDataSource = dataSource.UserDataSources;
                    var token = userDataSource.Item("U_ExpTmpl");
                    try
                    {
                        // TrimEnd with an empty array strips trailing white-space only, so "TMPL01
                        // " is passed on as "TMPL01".
                        string exportExternalTemplateValue = token.ValueEx.TrimEnd(Array.Empty<char>());

                        FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", exportExternalTemplateValue, ObjectTypes.TUT_Template, false);

                        SetBubbleEvent(false);

                        // Returning inside the try still runs this finally and then the outer one,
                        // so token, data sources, items and form are all released.
                        return;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(token);
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                #endregion

                #region DefaultReleaseTime
                // This follows the same pattern as the export link, using "DflBTmUds" and the
                // default release time object type.
                if (itemEvent.ItemUID == "DflBTmLnk")
                {
                    var dataSource = form.DataSources;

                    var userDataSource = dataSource.UserDataSources;
                    var token = userDataSource.Item("DflBTmUds");
                    try
                    {
                        var releaseTmValue = token.ValueEx.TrimEnd(Array.Empty<char>());

                        FormOpener.OpenMasterDataForm("DORBEFEN_68", releaseTmValue, ObjectTypes.TUT_DefaultReleaseTm, false);

                        SetBubbleEvent(false);

                        return;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(token);
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(dataSource);
                    }
                }

                // This is the same pattern again, using "DflSTmUds" and the status release time
                // object type.
                if (itemEvent.ItemUID == "DflSTmLnk")
                {
                    var dataSource = form.DataSources;

                    var userDataSource = dataSource.UserDataSources;
                    var token = userDataSource.Item("DflSTmUds");
                    try
                    {
                        var releaseTmValue = token.ValueEx.TrimEnd(Array.Empty<char>());

                        FormOpener.OpenMasterDataForm("DORBEFEN_69", releaseTmValue, ObjectTypes.TUT_StatusReleaseTime, false);

                        SetBubbleEvent(false);

                        return;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(token);
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(dataSource);
                    }
                }

                // This button and the next one only load a form and return. They do not cancel the
                // press, so the form's own handling of the button still runs.
                if (itemEvent.ItemUID == "SncPorBtn")
                {
                    FormDispatcher.Dispatch("DORBEFEN_SrsConf").LoadForm();
                    return;
                }

                if (itemEvent.ItemUID == "CompCnfBtn")
                {
                    FormDispatcher.Dispatch("BranchComp").LoadForm();
                    return;
                }
                #endregion
            }
            finally
            {
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only clicks on "RscBlcCbx" are handled, and they are handled before the click changes
        /// the stored value.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscBlcCbx")
            {
                SAPbouiCOM.DataSource dataSource = itemEvent.CurrentForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

                SAPbouiCOM.UserDataSource userDataSourceUseResourceBalancing = userDataSources.Item("UseRscBlc");
                try
                {
                    string useResourceBalancingValue = userDataSourceUseResourceBalancing.ValueEx.Trim();

                    // An empty or "N" value means this click would switch balancing on, so the
                    // zero run time checks run only then. Any other value lets the click pass
                    // unchecked.
                    if (string.IsNullOrEmpty(useResourceBalancingValue) || useResourceBalancingValue == "N")
                    {
                        try
                        {
                            // Both queries get an empty string argument. The using blocks dispose
                            // of both recordsets on every exit, including the return and the
                            // rethrow.
                            using (CTRecordset morRecordSet = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.IsThereAnyResourceWithRunTimeZeroAtMor(""))
                            using (CTRecordset bomRecordSet = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.IsThereAnyResourceWithRunTimeZeroAtBom(""))
                            {
                                // Because && binds tighter than ||, rows in either recordset are
                                // enough to block. A null recordset counts as having no rows.
                                if (morRecordSet != null && morRecordSet.RecordCount > 0 || bomRecordSet != null && bomRecordSet.RecordCount > 0)
                                {
                                    SAPbouiCOM.Form resourceBalancingFormBlockage = FormDispatcher.Dispatch("DORBEFEN_RscBlcBlock").LoadForm();

                                    // The grid gets both recordsets even when one of them is null
                                    // or empty, so it lists every offending row from each source.
                                    ResourceBalancingBlockageForm.LoadDataToGrid(resourceBalancingFormBlockage, morRecordSet, bomRecordSet);

                                    // The messages are set in this order: the general notice, then
                                    // the BOM detail and header, then the MOR detail and header.
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_ResourceRunTimeZeroSeeItemsInResourceBalancingBlockageForm"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

                                    if(bomRecordSet != null && bomRecordSet.RecordCount > 0)
                                    {
                                        // The cursor moves to the first row, so the status bar
                                        // names only the first BOM row. The remaining rows are
                                        // visible only in the grid.
                                        bomRecordSet.MoveFirst();
                                        // The field order must match the placeholders of the
                                        // "DORBEFEN_GeneralSettings_ResourceRunTimeZeroBom2"
                                        // translation.
                                        object[] bomFields = { bomRecordSet.Fields.Item("Key").Value, bomRecordSet.Fields.Item("Revision").Value, bomRecordSet.Fields.Item("Operation").Value, bomRecordSet.Fields.Item("Resource").Value, bomRecordSet.Fields.Item("Code").Value, bomRecordSet.Fields.Item("U_LineNum").Value };

                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_ResourceRunTimeZeroBom2", bomFields), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_ResourceRunTimeZeroBom1"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    }


                                    // The MOR messages work the same way as the BOM ones, but they
                                    // take "Series" and "DocEntry" where the BOM ones take
                                    // "Revision" and "Code".
                                    if (morRecordSet != null && morRecordSet.RecordCount > 0)
                                    {
                                        morRecordSet.MoveFirst();
                                        // The field order must match the placeholders of the
                                        // "DORBEFEN_GeneralSettings_ResourceRunTimeZeroMor2"
                                        // translation.
                                        object[] morFields = { morRecordSet.Fields.Item("Key").Value, morRecordSet.Fields.Item("Series").Value, morRecordSet.Fields.Item("Operation").Value, morRecordSet.Fields.Item("Resource").Value, morRecordSet.Fields.Item("DocEntry").Value , morRecordSet.Fields.Item("U_LineNum").Value };

                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_ResourceRunTimeZeroMor2", morFields), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_ResourceRunTimeZeroMor1"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    }



                                    // Cancelling the click keeps the check box off. The user must
                                    // clear the listed zero run times before balancing can be
                                    // enabled.
                                    SetBubbleEvent(false);

                                    return;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Cancels the click so balancing stays off, then passes the error on.
                            SetBubbleEvent(false);
                            throw;
                        }
                    }
                }
                finally
                {
                    // The objects are released in reverse order of retrieval. This also runs when
                    // the value is not empty and not "N", and when the catch rethrows.
                    Memory.ReleaseComObject(userDataSourceUseResourceBalancing);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
        }

    }
}
