/*
 * Reacts to item presses and clicks on the form registered through EnableEvent("138"), before SAP
 * Business One runs its own handling. On every item press it first syncs whether the PstResConf
 * item is editable with a flag returned by SetPostResourceConfirmationCheckBox. Then, depending on
 * the pressed item, it opens a linked master-data record from a user data source value or
 * dispatches another form. A click on the RscBlcCbx check box while it is off runs two resource
 * queries and, if either returns rows, shows the blockage form and cancels the click. The COM
 * objects it fetches are released in finally blocks, children before their parents.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourceBalancingBlockageForm;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    [EnableEvent("138")]
    internal class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        public GeneralSettingsEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before SAP Business One handles any item press on the form. Setting the bubble flag
        /// to false stops the default handling, which the link branches do after opening their own
        /// target form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                try
                {
                    bool isPostResourceConfirmationEnabled;
                    // The editable refresh runs on every press, whatever item was pressed, so it
                    // sits before the per-item checks.
                    Item postResourceConfirmationItem = items.Item("PstResConf");
                    try
                    {
                        SetPostResourceConfirmationCheckBox(form, out isPostResourceConfirmationEnabled);
                        // The attribute is only rewritten when the flag differs from the item's
                        // current Enabled state. For example, a true flag while Enabled is false
                        // switches the editable behaviour to mvb_True, and equal values leave the
                        // item untouched.
                        if (isPostResourceConfirmationEnabled != postResourceConfirmationItem.Enabled)
                        {
                            postResourceConfirmationItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, isPostResourceConfirmationEnabled ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(postResourceConfirmationItem);
                    }

                    /* Expense Extensions */
                    if (itemEvent.ItemUID == "ExETnk")
                    {
                        // The link value lives in a user data source, not in the pressed item.
                        // TrimEnd drops trailing blanks before the code is used as the record key.
                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource userDataSource = userDataSources.Item("U_ExpTmpl");
                        try
                        {
                            string expTmpl = userDataSource.ValueEx.TrimEnd();
                            FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", expTmpl, ObjectTypes.otExpExtTempl);
                            // Cancels the default link handling so only the form opened above is
                            // shown.
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                    /* Default BOM Time Account Link - click event */
                    if (itemEvent.ItemUID == "DflBTmLnk")
                    {
                        // Same pattern as the expense link, reading the default BOM time account
                        // code from its own user data source.
                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource userDataSource = userDataSources.Item("DflBTmUds");
                        try
                        {
                            string defBTm = userDataSource.ValueEx.TrimEnd();
                            FormOpener.OpenMasterDataForm("DORBEFEN_68", defBTm, ObjectTypes.otTimeAccount);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                    /* Default Set Time Account Link - click event */
                    if (itemEvent.ItemUID == "DflSTmLnk")
                    {
                        // Same pattern again for the default set time account, with its own data
                        // source and target form.
                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource userDataSource = userDataSources.Item("DflSTmUds");
                        try
                        {
                            string defSTm = userDataSource.ValueEx.TrimEnd();
                            FormOpener.OpenMasterDataForm("DORBEFEN_69", defSTm, ObjectTypes.otSetTimeAccount);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                    // Button presses only open the dispatched form and leave the bubble flag
                    // alone, so the default handling still runs.
                    if (itemEvent.ItemUID == "SncPorBtn")
                    {
                        FormDispatcher.Dispatch("DORBEFEN_SrsConf").LoadForm();
                    }
                    /* Branch Component Form */
                    if (itemEvent.ItemUID == "CompCnfBtn")
                    {
                        FormDispatcher.Dispatch("BranchComp").LoadForm();
                    }
                }
                finally
                {
                    // Released last, after all per-item work, since each branch reads from the
                    // form.
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a click lands on any item. Only the RscBlcCbx check box is handled, and only
        /// when its bound value shows it is off.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "RscBlcCbx")
                {
                    var data = itemEvent.CurrentForm.DataSources;
                    var userDataSources = data.UserDataSources;
                    var userDataSource = userDataSources.Item("UseRscBlc");
                    try
                    {
                        // An empty value counts as off, like "N". A click on a box that is already
                        // on passes through unchanged, so turning balancing off is never checked
                        // here.
                        if (string.IsNullOrEmpty(userDataSource.ValueEx.Trim()) || userDataSource.ValueEx.Trim() == "N")
                        {
                            var resourcesWithRunTimeZeroAtIndefinitePeriod = default(CTRecordset);
                            var resourcesWithRunTimeZeroAtDefinitePeriod = default(CTRecordset);

                            try
                            {
                                // Both queries get an empty string argument. A null result counts
                                // as no rows, so either recordset alone with at least one record
                                // triggers the blockage.
                                resourcesWithRunTimeZeroAtIndefinitePeriod = SystemQueries.IsThereAnyResourceWithRunTimeZeroAtMor("");
                                resourcesWithRunTimeZeroAtDefinitePeriod = SystemQueries.IsThereAnyResourceWithRunTimeZeroAtBom("");
                                if (resourcesWithRunTimeZeroAtIndefinitePeriod != null && resourcesWithRunTimeZeroAtIndefinitePeriod.RecordCount > 0 || resourcesWithRunTimeZeroAtDefinitePeriod != null && resourcesWithRunTimeZeroAtDefinitePeriod.RecordCount > 0)
                                {

                                    // Both recordsets are passed as they are to LoadDataToGrid, so
                                    // one of them may be null or empty. For example, 2 rows from
                                    // the first query and 0 from the second still open the form.
                                    var form = FormDispatcher.Dispatch("DORBEFEN_RscBlcBlock").LoadForm();
                                    ResourceBalancingBlockageForm.LoadDataToGrid(form, resourcesWithRunTimeZeroAtIndefinitePeriod, resourcesWithRunTimeZeroAtDefinitePeriod);
                                    // Cancelling the click keeps the check box from being ticked
                                    // while such resources exist.
                                    SetBubbleEvent(false);
                                }
                            }
                            catch (Exception)
                            {
                                // Cancels the click so balancing stays off, then passes the error on.
                                SetBubbleEvent(false);
                                throw;
                            }
                            finally
                            {
                                // The recordsets are released on every path.
                                Memory.ReleaseComObject(resourcesWithRunTimeZeroAtIndefinitePeriod);
                                Memory.ReleaseComObject(resourcesWithRunTimeZeroAtDefinitePeriod);
                            }
                        }
                    }
                    finally
                    {
                        // Released in reverse order of retrieval: the single data source, then its
                        // collection, then the form's data sources.
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(data);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
