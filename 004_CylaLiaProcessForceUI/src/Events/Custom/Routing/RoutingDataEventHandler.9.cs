/*
 * Handles the data events of forms whose type is DORBEFEN_Routing, checking and finishing a
 * Routing document around the add, update, delete and load actions. Before an add or update, the
 * rows of three grid data tables are copied into the @DORBEFEN_RTG4/3/2 DB data sources. A fresh
 * Routing document is then filled from the form, and its before-add or before-update check decides
 * through SetBubbleEvent whether the action goes ahead. The update path shares state across two
 * events: OnFormDataUpdateBefore stores the form and document in tmpForm and tmpRtgUdo and leaves
 * the form frozen when the update proceeds, and OnFormDataUpdateAfter reuses that document and
 * unfreezes the form. After a successful add or delete, the operation code combo box is emptied.
 */
using System;
using System.Collections.Generic;

using SAPbouiCOM;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Services;
using CylaLia.ProcessForce.API.Core;

using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.DataAccess;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler()
        {
        }
        
        /// <summary>
        /// Runs before a new routing is added and gathers the grid edits into a document. The add
        /// is cancelled with an error message if LoadToFormBeforeAdd returns false or throws. The
        /// form stays frozen during the work and is unfrozen by the inner finally, or by the outer
        /// catch when a copy step fails before the inner try.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                // A new, empty Routing document is created for each add and filled from the form
                // below. It is a local variable, unlike the shared tmpRtgUdo used on the update
                // path.
                var tmpRtgUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var oprRPrDT=form.DataSources.DataTables.Item("OprRPrDT");
                // The grids are backed by data tables, not by the document's data sources, so
                // their rows must be copied into the @DORBEFEN_RTG4/3/2 sources before LoadFromForm.
                // Otherwise the saved and validated document would lack the grid edits.
                var db04 = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // Names the columns handed to the copy for the RTG4 source; the RTG3 and RTG2
                // lists below follow the same pattern, each with its own last column.
                var columnHeaders4 = new List<string>
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_PrpCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDT, db04, columnHeaders4);

                var oprRscDT = form.DataSources.DataTables.Item("OprRscDT");
                var db03 = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var columnHeaders3 = new List<string>
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_RscCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDT, db03, columnHeaders3);

                var oprPrpDT = form.DataSources.DataTables.Item("OprPrpDT");
                var db02 = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var columnHeaders2 = new List<string>
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_PrpCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDT, db02, columnHeaders2);
                (tmpRtgUdo as UIUDOBean).LoadFromForm(form, true);
                try
                {
                    // A false result cancels the add with the document's ErrorDescription as the
                    // message. Each catch below cancels with the exception message, so their order
                    // only decides which handler runs, not the outcome.
                    if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeAdd(form)) SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
                catch(ResourceTimesNotValidException e1)
                {
                    SetBubbleEvent(false, e1.Message);
                }
                catch (OperationResourceInvalidCycleValueException e2)
                {
                    SetBubbleEvent(false, e2.Message);
                }
                catch (UDOException e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, (e.Message));
                }
                finally
                {
                    // Unfreezing here covers both the accepted and the cancelled add.
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Reached when a step before the inner try throws, for example a data table or
                // data source name that is not on the form. It unfreezes the form so it is not
                // left locked, then rethrows.
                businessObjectInfo.CurrentForm.Freeze(false);
                
                throw;
            }
        }

        

        /// <summary>
        /// After a successful add, empties the operation code combo box and refills the shared
        /// tmpRtgUdo from the form, then calls AfterAdd when LoadToFormBeforeUpdate returns true.
        /// Errors from these calls go to the status bar instead of propagating, since ActionSuccess
        /// already reports the add as done.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {

                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);

                    tmpForm = businessObjectInfo.CurrentForm;
                    tmpForm.Freeze(true);
                    tmpRtgUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                    try
                    {
                        (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                        if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                            (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    
                }

                // This runs whether or not the add succeeded, though the form is only frozen above
                // in the success branch.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before an update and stores the form and a new Routing document in the shared
        /// tmpForm and tmpRtgUdo. OnFormDataUpdateAfter reads both fields, so it relies on this
        /// event having run first for the same form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {   
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                // The grid copy matches the add path: the same three tables go to the same three
                // sources with the same column lists.
                var oprRPrDT = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var db04 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var columnHeaders4 = new List<string>
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_PrpCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDT, db04, columnHeaders4);

                var oprRscDT = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var db03 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var columnHeaders3 = new List<string>
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_RscCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDT, db03, columnHeaders3);

                var oprPrpDT = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var db02 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var columnHeaders2 = new List<string>
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_PrpCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDT, db02, columnHeaders2);
                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                try
                {
                    // A false result cancels the update with the document's ErrorDescription as
                    // the message.
                    if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm)) SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
                catch (ResourceTimesNotValidException e1)
                {
                    SetBubbleEvent(false, e1.Message);
                }
                catch (OperationResourceInvalidCycleValueException e2)
                {
                    SetBubbleEvent(false, e2.Message);
                }
                catch (Exception e)
                {
                    // Other errors are shown on the status bar behind the translated
                    // DORBEFEN_UpdateError prefix, and the update is then cancelled without a
                    // bubble message.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The form is unfrozen here only when the update was cancelled. When the
                    // update goes ahead, the form stays frozen across the save until
                    // OnFormDataUpdateAfter unfreezes it.
                    if (!GetBubbleEvent())
                    {
                        tmpForm.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                businessObjectInfo.CurrentForm.Freeze(false);

                throw;
            }

        }

        /// <summary>
        /// Finishes the update with the tmpRtgUdo stored by OnFormDataUpdateBefore. AfterUpdate
        /// receives the ActionSuccess flag, so it is also called for a failed update, and its
        /// errors go to the status bar. The document is then written back to the form, the Load
        /// flag is set and the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch(Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }

                (tmpRtgUdo as UDOBean).LoadToForm(form);
                try
                {
                    // Sets the Load user data source to 1. If Item throws because the source does
                    // not exist yet, the catch adds it as a short number of size 5 and then sets
                    // it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }

                form.Freeze(false);
            }
            catch (Exception e)
            {
                throw;
            }
        }
       
        /// <summary>
        /// Fills a local document from the form and asks whether it can be deleted. A false answer
        /// or any exception cancels the delete with the matching message, and the finally always
        /// unfreezes the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IRouting tmpRtg = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
                try
                {
                    form.Freeze(true);
                    (tmpRtg as UIUDOBean).LoadFromForm(form);

                    if (!tmpRtg.CanDelete())
                        SetBubbleEvent(false, tmpRtg.ErrorDescription);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {

                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only a successful delete clears the operation code combo box; a failed delete
                // leaves it as it was.
                if ( businessObjectInfo.ActionSuccess)
                {
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        /// <summary>
        /// Does nothing before a load, because the work is done in OnFormDataLoadAfter; any
        /// exception is rethrown.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tmpRtg = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    /* LoadFormForm is performed in the AfterLoad for performance control */
                    (tmpRtg as UIUDOBean).LoadFromForm(form);

                    (tmpRtg as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Filling the form can leave it in update mode, so it is switched back to OK
                    // mode to show the loaded record as unchanged. This also runs when loading
                    // throws, before the exception is rethrown.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;

                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
       
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_Routing are handled. Every other form's data events are
                // ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks up the form by its UID, empties the combo box rtgOprCbx and clears the user data
        /// source OprCdCbxDS.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            // Clearing operation code on the routing form
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var cbx = form.Items.Item("rtgOprCbx").Specific as ComboBox;

            // Removes the first entry until none remain. Each removal shifts the rest down, so
            // three values take three passes, each at index 0.
            while (cbx.ValidValues.Count != 0)
            {
                cbx.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
