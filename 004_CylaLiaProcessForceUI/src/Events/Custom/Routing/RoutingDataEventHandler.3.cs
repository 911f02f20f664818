/*
 * Handles the data events of forms whose type is DORBEFEN_Routing by routing each add, update,
 * delete and load through a routing document object built by UdoFactoryClass. Before add and
 * update, rows from three form DataTables are copied into matching DB data sources. The document
 * then reads the form and validates it, and any failure cancels the event through SetBubbleEvent
 * with a message. The update path stores the form and document in tmpForm and tmpRtgUdo, so
 * OnFormDataUpdateAfter needs OnFormDataUpdateBefore to have run first. After a successful add or
 * delete, the operation code combo box is emptied.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public RoutingDataEventHandler() : base()
        { }

        /// <summary>
        /// Wykonanie logiki przed dodaniem dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form stays frozen while the three copies and validation run. Every path out of
            // this method unfreezes it, through the inner finally or the outer catch.
            var frm = businessObjectInfo.CurrentForm;
            frm.Freeze(true);
            try
            {

                // A fresh routing document is built for each add and filled from the form below.
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                // Each table pairs with one child table: OprRPrDT to @DORBEFEN_RTG4, OprRscDT to
                // @DORBEFEN_RTG3, OprPrpDT to @DORBEFEN_RTG2; only the listed fields are copied.
                DataTable oprs = frm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource oprsDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var fieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprs, oprsDBDS, fieldsList);

                DataTable oprs1 = frm.DataSources.DataTables.Item("OprRscDT");
                DBDataSource oprsDBDS1 = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var fieldsList1 = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprs1, oprsDBDS1, fieldsList1);

                // All three copies run before the document loads from the form, so the copied rows
                // are already in the DB data sources when LoadFromForm reads them.
                DataTable oprs2 = frm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource oprsDBDS2 = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var fieldsList2 = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprs2, oprsDBDS2, fieldsList2);

                (UDO as UIUDOBean).LoadFromForm(frm, true);


                // Validation failures do not propagate. Each caught exception type, and a false
                // result, cancels the add with a message through SetBubbleEvent.
                try
                {

                    // A false result cancels the add and shows the document's own
                    // ErrorDescription.
                    if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(frm))
                    {
                        this.SetBubbleEvent(false, UDO.ErrorDescription);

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
                catch (UDOException e)
                {
                    this.SetBubbleEvent(false, e.Message);
                }
                catch (System.Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Runs whether validation passed, failed or threw, so the form is unfrozen
                    // before the add goes on or is cancelled.
                    frm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                // Reached only when something before the inner try fails, such as a missing data
                // source or LoadFromForm. The form is unfrozen and the error rethrown.
                frm.Freeze(false);
                throw;
            }



        }


        /// <summary>
        /// Wykonanie logiki po dodaniu dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Post-add work runs only when the add went through. The unfreeze at the end runs
                // in both cases.
                if (businessObjectInfo.ActionSuccess)
                {
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                    // The form and a new document are stored in tmpForm and tmpRtgUdo, the same
                    // fields the update handlers share.
                    tmpForm = businessObjectInfo.CurrentForm;
                    tmpForm.Freeze(true);
                    tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                    try
                    {
                        (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                        // AfterAdd is called only when LoadToFormBeforeUpdate returns true.
                        // Otherwise the add stays done but the after-add step is skipped.
                        if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                        {
                            (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                        }
                    }
                    catch (System.Exception exc)
                    {
                        // The document is already added, so errors here are shown on the status
                        // bar instead of cancelling or rethrowing.
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Wykonanie logiki przed aktualizacją dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // tmpForm and tmpRtgUdo are set here and read in OnFormDataUpdateAfter. That handler
            // relies on this one having run for the same update.
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                // The same three DataTable-to-DB-data-source copies as the add path, done before
                // the document reads the form.
                DataTable oprs = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource oprsDBDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var fieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprs, oprsDBDS, fieldsList);

                DataTable oprs1 = tmpForm.DataSources.DataTables.Item("OprRscDT");
                // The copy into @DORBEFEN_RTG3 uses the same field list as the add path; the two
                // paths must stay in step or updates and adds will store different resource rows.
                DBDataSource oprsDBDS1 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var fieldsList1 = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprs1, oprsDBDS1, fieldsList1);

                DataTable oprs2 = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource oprsDBDS2 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var fieldsList2 = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprs2, oprsDBDS2, fieldsList2);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                try
                {
                    // A false result cancels the update with the document's ErrorDescription.
                    if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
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
                catch (System.Exception exc)
                {
                    // Unexpected errors are shown with the translated DORBEFEN_UpdateError prefix,
                    // e.g. "prefix: message". The update is then cancelled without a second
                    // message.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    // The form is unfrozen here only when the update was cancelled. On success it
                    // stays frozen until OnFormDataUpdateAfter releases it.
                    if (this.GetBubbleEvent() == false)
                    {
                        tmpForm.Freeze(false);
                    };
                }
            }
            catch (System.Exception e)
            {
                // Failures before the validation block unfreeze the form and rethrow.
                tmpForm.Freeze(false);
                throw;
            }
        }


        /// <summary>
        /// Wykonanie logiki po aktualizacji dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the tmpRtgUdo prepared in OnFormDataUpdateBefore. AfterUpdate gets
            // ActionSuccess, so it is called even when the update failed.
            Form frm = businessObjectInfo.CurrentForm;
            try
            {

                try
                {
                    (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception e)
                {
                    // AfterUpdate errors only reach the status bar. The form is still reloaded and
                    // unfrozen below.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }

                (tmpRtgUdo as UDOBean).LoadToForm(frm);

                // Sets the "Load" user data source to "1". If Item throws, the source is first
                // created as a short number of length 5 and then set.
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }

                // Releases the freeze left on by OnFormDataUpdateBefore after a successful update.
                frm.Freeze(false);
            }
            catch (System.Exception e)
            {
                // Unfreezes if LoadToForm or the Load flag handling throws, then rethrows.
                frm.Freeze(false);
                throw;
            }
        }

        /// <summary>
        ///  Wykonanie logiki przed usunięciem dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                // A new routing document is built from the form only to decide whether deletion is
                // allowed.
                IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);

                try
                {
                    frm.Freeze(true);
                    (routing as UIUDOBean).LoadFromForm(frm);
                    // CanDelete returning false cancels the delete with the document's
                    // ErrorDescription.
                    if (!routing.CanDelete())
                    {
                        this.SetBubbleEvent(false, routing.ErrorDescription);
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception while loading or checking also cancels the delete, using the
                    // exception message.
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Wykonanie logiki po usunięciu dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful delete, the operation code combo box is emptied so no entries
                // from the deleted document remain.
                if (businessObjectInfo.ActionSuccess)
                {
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Wykonanie logiki przed załadowaniem dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No work is done before a load.
            try
            {

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Wykonanie logiki po załadowaniu dokumentu
        /// </summary>
        /// <param name="businessObjectInfo">Obiekt z informacjami dokumentu</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a load the document reads the form and then writes its own values back
                // through LoadToFormAfterLoad.
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                Form frm = businessObjectInfo.CurrentForm;

                try
                {
                    // The inner catch only rethrows, and the finally still restores mode and
                    // unfreezes first.
                    frm.Freeze(true);

                    (UDO as UIUDOBean).LoadFromForm(frm);
                    (UDO as UIUDOBean).LoadToFormAfterLoad(frm);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Writing values back can leave the form in update mode. It is switched to OK
                    // mode so a freshly loaded document does not count as edited.
                    if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        frm.Mode = BoFormMode.fm_OK_MODE;
                    }
                    frm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Metoda sprawdzająca czy event powinien być obsłużony
        /// </summary>
        /// <param name="businessObjectInfo">Zdarzenie na kontrolce</param>
        /// <returns>Czy event powinien być obsłużony</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The framework calls this to decide whether the other handlers run for an event.
            try
            {
                // Only forms of type DORBEFEN_Routing are handled; every other form is ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the operation code combo box of the given form and clears the user data source
        /// named OprCdCbxDS.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            // The form is looked up by its UID through the application object, not taken from an
            // event argument.
            Form form = ConnectionHolder.Application.Forms.Item(formUid); 
            ComboBox operationCodeComboBox = form.Items.Item("rtgOprCbx").Specific as ComboBox;
            
            // Always removes index 0 until no values remain. With three values, three removals
            // empty the list, since the rest shift down each time.
            while (operationCodeComboBox.ValidValues.Count != 0)
                operationCodeComboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            
            // ValueEx is set to an empty string after the values are removed, so no stale
            // selection stays in OprCdCbxDS.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
