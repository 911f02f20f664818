/*
 * Handles data events of the routing form. Before an add or update, it copies three form data
 * tables into their matching DB data sources, loads a routing object from the form, and cancels
 * the event with a message if that object's check fails or throws. The update-before handler
 * stores the form and routing object in the shared fields tmpForm and tmpRtgUdo. The update-after
 * handler reuses them to run AfterUpdate and reload the form, so the two must run in that order.
 * Delete-before asks the routing object whether deletion is allowed, and load-after refreshes the
 * form and returns it to OK mode.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Shared.Helpers.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingDataEventHandler: ApplicationDataEvent
    {
        public RoutingDataEventHandler()
        {
        }


        /// <summary>
        /// Runs before a new routing is saved. Setting the bubble event to false here stops the add
        /// and shows the given reason.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Freezing stops the form from redrawing while the data sources are rewritten;
                // every exit path below thaws it again.
                form.Freeze(true);
                // The routing object is local to this call, so the add-after handler creates a
                // separate one rather than reusing it.
                var routingUdo =
                    CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_Rtg) as
                    IRouting;

                var oprRoutingDT = form.DataSources.DataTables.Item("OprRPrDT");
                var oprRoutingDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");

                // Columns named in this list are not copied from the data table into the DB data
                // source. The three lists differ: this one skips U_PrpCode, the resource list
                // skips U_RscCode, and the RTG2 list skips neither U_RtgOprRscCode nor U_RscCode.
                var oprRoutingDtOmit = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_PrpCode"
                };

                // The copies must finish before LoadFromForm below, or the routing object would
                // read DB data sources that lack the rows edited in the data tables.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRoutingDT, oprRoutingDS, oprRoutingDtOmit);

                var oprResourceDT = form.DataSources.DataTables.Item("OprRscDT");
                var oprResourceDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");

                var oprResourceDtOmit = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_RscCode"
                };

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprResourceDT, oprResourceDS, oprResourceDtOmit);


                
           
                // Third table pair: OprPrpDT goes into @DORBEFEN_RTG2, with only three omitted
                // columns.
                var routingDT = form.DataSources.DataTables.Item("OprPrpDT");
                var routingDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");

                var routingDtOmit = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_PrpCode"
                };

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(routingDT, routingDS, routingDtOmit);

                routingUdo.LoadFromForm(form, true);
                try
                {
                    // A false result cancels the add and passes the object's ErrorDescription as
                    // the reason.
                    if (!routingUdo.LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, routingUdo.ErrorDescription);
                    }
                }
                catch (CylaLia.ProcessForce.API.Documents.BillOfMaterials.ResourceTimesNotValidException exc)
                {
                    // Each catch ends the same way: the exception message becomes the cancel
                    // reason, so no exception leaves this handler from the check itself.
                    this.SetBubbleEvent(false, exc.Message);
                }
                catch (CylaLia.ProcessForce.API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException exc)
                {
                    this.SetBubbleEvent(false, exc.Message);
                }
                catch (UDOException exc)
                {
                    this.SetBubbleEvent(false, exc.Message);

                }
                catch (Exception exc)
                {
                    this.SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    // Thaws the form whether the check passed, failed or threw.
                    form.Freeze(false);
                }
            }

            catch (Exception exc)

            {
                // Reached when a step before the inner try fails, for example a missing data table
                // name. The form is thawed there before the exception is rethrown, so it is not
                // left frozen.
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }


        /// <summary>
        /// Runs after the add attempt. The reload work happens only when the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // Empties the operation code combo box before the form is reloaded from the
                    // saved routing.
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                    // Stores the form and routing object in the shared fields, overwriting any
                    // left from an earlier update.
                    tmpForm = businessObjectInfo.CurrentForm;
                    tmpForm.Freeze(true);

                    tmpRtgUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                            ObjectTypes.DORBEFEN_Rtg) as
                        IRouting;

                    try
                    {
                        tmpRtgUdo.LoadFromForm(tmpForm);
                        // AfterAdd runs only when LoadToFormBeforeUpdate returns true. Its
                        // argument is always true here because of the enclosing success check.
                        if (tmpRtgUdo.LoadToFormBeforeUpdate(tmpForm))
                            tmpRtgUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (Exception exc)
                    {
                        // The record is already added at this point, so a failure is only reported
                        // on the status bar, not thrown.
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }


                }
                // Called even when the add failed and no freeze was made in this handler.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before an existing routing is saved. On success it leaves tmpForm frozen and
        /// tmpRtgUdo loaded for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);

                tmpRtgUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                        ObjectTypes.DORBEFEN_Rtg) as
                    IRouting;

                var oprRoutingDT = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var oprRoutingDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");

                var oprRoutingDtOmit = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_PrpCode"
                };

                // Same three copies and omit lists as in the add-before handler, applied to
                // tmpForm.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRoutingDT, oprRoutingDS, oprRoutingDtOmit);

                var oprResourceDT = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var oprResourceDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");

                var oprResourceDtOmit = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_RscCode"
                };

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprResourceDT, oprResourceDS, oprResourceDtOmit);



                var routingDT = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var routingDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");

                var routingDtOmit = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_PrpCode"
                };

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(routingDT, routingDS, routingDtOmit);

                tmpRtgUdo.LoadFromForm(tmpForm, true);
                try
                {
                    // A false result cancels the update with the object's ErrorDescription.
                    if (!tmpRtgUdo.LoadToFormBeforeUpdate(tmpForm))
                    {
                        this.SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                    }
                }
                catch (CylaLia.ProcessForce.API.Documents.BillOfMaterials.ResourceTimesNotValidException exc)
                {
                    this.SetBubbleEvent(false, exc.Message);
                }
                catch (CylaLia.ProcessForce.API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException exc)
                {
                    this.SetBubbleEvent(false, exc.Message);
                }
                catch (Exception exc)
                {
                    // Other exceptions are shown as a translated prefix followed by the message.
                    // The update is then cancelled without a bubble message.
                    ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);

                    this.SetBubbleEvent(false);
                }
                finally
                {
                    // The form is thawed here only when the update is cancelled. If the update
                    // proceeds, it stays frozen until OnFormDataUpdateAfter thaws it.
                    if (!this.GetBubbleEvent())
                    {
                        tmpForm.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }

        }
        /// <summary>
        /// Depends on tmpRtgUdo and the frozen form left by OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // ActionSuccess is passed through, so AfterUpdate runs even when the update
                    // failed. Its exceptions are reported on the status bar and do not stop the
                    // reload below.
                    tmpRtgUdo.AfterUpdate(businessObjectInfo.ActionSuccess);



                }
                catch (Exception exc)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }


                (tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToForm(form);
                try
                {
                    // Sets the "Load" user data source to "1". If the form has no such source,
                    // Item throws and the catch adds it as a short number of size 5 with the same
                    // value.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).Value = "1";
                }
                // Ends the freeze that began in OnFormDataUpdateBefore.
                form.Freeze(false);

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a delete. CanDelete decides whether it may go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IRouting udoRouting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                        ObjectTypes.DORBEFEN_Rtg);
                try
                {
                    form.Freeze(true);
                    udoRouting.LoadFromForm(form);
                    if (!udoRouting.CanDelete())
                    {
                        // A false result from CanDelete cancels the delete with the object's
                        // ErrorDescription.
                        this.SetBubbleEvent(false, udoRouting.ErrorDescription);

                    }
                }
                catch (Exception exc)
                {
                    // Any exception while loading or checking also cancels the delete, using the
                    // exception message as the reason.
                    this.SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful delete, the operation code combo box is emptied so it no longer lists
        /// the removed routing's operations.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Has no work before a load; any exception would just be rethrown.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form and refreshes the form from a routing object
        /// built from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var udoRouting =
                    CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                        ObjectTypes.DORBEFEN_Rtg) as
                    IRouting;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    udoRouting.LoadFromForm(form);
                    // LoadFromForm must run first so the object holds the loaded record before it
                    // writes back to the form.
                    udoRouting.LoadToFormAfterLoad(form);

                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Writing to the form during the refresh can switch it to update mode. Setting
                    // OK mode stops the just-loaded record from appearing changed.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #region AutoGeneratedEvents
        /// <summary>
        /// Limits these handlers to forms whose FormTypeEx matches the type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Looks up the form by its UID and removes every entry from the "rtgOprCbx" combo box.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var oprCodeComboBox = form.Items.Item("rtgOprCbx").Specific as ComboBox;
            // Always removes index 0 until the count is zero. With three values, for example, it
            // removes three times, and each remaining value shifts down to index 0.
            while (oprCodeComboBox.ValidValues.Count != 0)
            {
                oprCodeComboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            // Clears the user data source behind the combo box so no old selection stays after the
            // list is emptied.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
        #endregion
    }
}
