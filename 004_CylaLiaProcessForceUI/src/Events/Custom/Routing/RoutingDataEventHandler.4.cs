/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_Routing by passing each
 * add, update, delete and load through a routing UDO bean from UdoFactoryClass. Before an add or
 * update, rows of three form DataTables are copied into the @DORBEFEN_RTG4, RTG3 and RTG2 DB data
 * sources, and the bean is filled from the form and checked. A failed check, or an exception
 * during it, cancels the action by setting the bubble event to false with a message. After-events
 * report errors on the status bar instead of cancelling. The update before and after handlers
 * share the fields tmpForm and tmpRtgUdo, and a successful add or delete clears the operation code
 * combo box.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    [Log]
    internal partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The add is checked on a fresh bean held in a local variable, so the shared tmpRtgUdo
        /// field is not touched here. The form is frozen from the start until the finally block or
        /// the outer catch unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                frm.Freeze(true);
                IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                #region Saving User Data Sources

                // Copying comes before LoadFromForm, so the DB data sources already hold the
                // DataTable rows when the bean reads the form. Each list names the columns to
                // copy; for example, RTG2 takes only the routing code, operation code and property
                // code.
                SAPbouiCOM.DataTable oprRPr = frm.DataSources.DataTables.Item("OprRPrDT");
                SAPbouiCOM.DBDataSource dataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var fieldNames = new System.Collections.Generic.List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPr, dataSource, fieldNames);

                SAPbouiCOM.DataTable oprRsc = frm.DataSources.DataTables.Item("OprRscDT");
                dataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                fieldNames = new System.Collections.Generic.List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRsc, dataSource, fieldNames);

                SAPbouiCOM.DataTable oprPrp = frm.DataSources.DataTables.Item("OprPrpDT");
                dataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                fieldNames = new System.Collections.Generic.List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrp, dataSource, fieldNames);
                #endregion

                ((UIUDOBean)tmpRtgUdo).LoadFromForm(frm, true);

                try
                {
                    // A false result cancels the add with the bean's ErrorDescription. Each catch
                    // below also cancels it, using the exception's own message, so the user always
                    // sees the text of whichever check failed.
                    if (!((UIUDOBean)tmpRtgUdo).LoadToFormBeforeAdd(frm))
                        SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
                catch (ResourceTimesNotValidException rex)
                {
                    SetBubbleEvent(false, rex.Message);
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (UDOException uex)
                {
                    SetBubbleEvent(false, uex.Message);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch
            {
                // Reached when something before the inner try throws, such as a missing DataTable
                // or data source name. The form is unfrozen so it does not stay locked, and the
                // exception goes on to the caller.
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The follow-up work runs only when the add succeeded.
                if (businessObjectInfo.ActionSuccess)
                {

                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);

                    // These assign the shared fields rather than locals, so the bean built here
                    // replaces whatever an earlier update left in tmpRtgUdo.
                    tmpForm = businessObjectInfo.CurrentForm;
                    tmpForm.Freeze(true);
                    tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                    try
                    {
                        ((UIUDOBean)tmpRtgUdo).LoadFromForm(tmpForm);
                        // AfterAdd runs only if LoadToFormBeforeUpdate returns true. Errors here
                        // are shown on the status bar rather than thrown, because the record has
                        // already been added.
                        if (((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate(tmpForm))
                            ((UIUDOBean)tmpRtgUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (System.Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }

                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add path, the bean goes into the shared tmpRtgUdo field, because
                // OnFormDataUpdateAfter calls AfterUpdate on this same instance.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;


                #region Saving User Data Sources

                SAPbouiCOM.DataTable oprRPr = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                SAPbouiCOM.DBDataSource dataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var fieldNames = new System.Collections.Generic.List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPr, dataSource, fieldNames);

                SAPbouiCOM.DataTable oprRsc = tmpForm.DataSources.DataTables.Item("OprRscDT");
                dataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                fieldNames = new System.Collections.Generic.List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRsc, dataSource, fieldNames);

                SAPbouiCOM.DataTable oprPrp = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                dataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                fieldNames = new System.Collections.Generic.List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrp, dataSource, fieldNames);
                #endregion

                ((UIUDOBean)tmpRtgUdo).LoadFromForm(tmpForm, true);
                try
                {
                    if (!((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate(tmpForm))
                        SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
                catch (ResourceTimesNotValidException rex)
                {
                    SetBubbleEvent(false, rex.Message);
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (System.Exception ex)
                {
                    // Any other error is shown on the status bar with the translated
                    // DORBEFEN_UpdateError prefix. The bubble flag is then cleared without a
                    // message, since the text is already displayed.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The form is unfrozen here only when the update is cancelled. When the update
                    // goes ahead, the form stays frozen until OnFormDataUpdateAfter unfreezes it.
                    if (GetBubbleEvent() == false)
                        tmpForm.Freeze(false);
                }

            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;

                // Uses the tmpRtgUdo set in OnFormDataUpdateBefore, so that handler must have run
                // first. An AfterUpdate failure is reported but does not stop the form reload
                // below.
                try
                {
                    ((UIUDOBean)tmpRtgUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                #region Load User Form Data Sources

                ((UDOBean)(tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing)).LoadToForm(frm);

                // The "Load" user data source is set to "1". If Item throws because the form has
                // no such source yet, the source is added as a short number of size 5 and then
                // set, so the value ends as "1" either way.
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                #endregion

                // Ends the freeze begun in OnFormDataUpdateBefore.
                frm.Freeze(false);
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form ot_PF_Routing = businessObjectInfo.CurrentForm;
                // The factory result is converted with "as IRouting", as in the other handlers.
                IRouting tmpRtgDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                try
                {
                    ot_PF_Routing.Freeze(true);
                    ((UIUDOBean)tmpRtgDocument).LoadFromForm(ot_PF_Routing);
                    // CanDelete decides whether the delete may go ahead. A false result or any
                    // exception cancels the delete with the matching message, and the finally
                    // block unfreezes the form in every case.
                    if (!tmpRtgDocument.CanDelete())
                        SetBubbleEvent(false, tmpRtgDocument.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    ot_PF_Routing.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the operation codes only after a delete that went through.
                if (businessObjectInfo.ActionSuccess)
                {
                    this.ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done before a load; all load handling happens in OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                Form frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    ((UIUDOBean)tmpRtgUdo).LoadFromForm(frm);
                    ((UIUDOBean)tmpRtgUdo).LoadToFormAfterLoad(frm);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Writing values back into the form can switch it to update mode, so setting
                    // OK mode again keeps a freshly loaded record from looking edited. This
                    // finally block also runs when the load throws.
                    if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
                        frm.Mode = BoFormMode.fm_OK_MODE;
                    frm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The routing handler acts only on forms whose type is exactly "DORBEFEN_Routing".
            var willHandleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
            return willHandleEvent;
        }

        /// <summary>
        /// Looks the form up by UID through the application, since only the UID is passed in.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var oprCodeCtrl = form.Items.Item("rtgOprCbx").Specific as ComboBox;
            // Removing index 0 repeatedly empties the list, because the remaining entries shift
            // down after each removal. With three values, the loop removes three times and stops
            // at a count of 0.
            while (oprCodeCtrl.ValidValues.Count > 0)
                oprCodeCtrl.ValidValues.Remove(0, BoSearchKey.psk_Index);
            // The user data source OprCdCbxDS is emptied as well, so no old operation code remains
            // as its value.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
