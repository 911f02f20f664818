/*
 * Validates and refreshes complaint reason form data around add, update, delete and load events
 * for the DORBEFEN_ComplaintRsn form type. Before add, update and delete, each handler builds a
 * fresh complaint reason UDO from the form's current contents and lets it decide. If it refuses or
 * throws, the handler cancels the event through SetBubbleEvent with a translated message. After
 * add and load, the handlers reset or refill form state. Handlers freeze the form while they work
 * and release the COM wrappers they took in finally blocks, and the update pair hands its form and
 * UDO from the before call to the after call through fields.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    /// <summary>
    /// The string given here is the same form type that HandleEvent compares against, so both must
    /// be changed together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ComplaintRsn")]
    class ComplaintReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler() : base()
        {
        }
        /// <summary>
        /// A new UDO is filled with LoadFromForm(form, true), then LoadToFormBeforeAdd decides
        /// whether the add may go ahead. A false result or any exception cancels the add with the
        /// add-error message, which carries either the UDO's ErrorDescription or the exception
        /// text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the UDO reads and writes it, and the finally
                    // below unfreezes it even when validation throws.
                    form.Freeze(true);
                    IComplaintReason udo;
                    udo = (IComplaintReason)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_ComplaintReason);
                    ((API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                    // A false result blocks the add, and the UDO's ErrorDescription is the reason
                    // shown to the user.
                    if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    {
                        base.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (System.Exception e)
                {
                    base.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    // Besides cancelling the event, the exception is also registered with
                    // ExceptionHandler, so failures are both shown and recorded.
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // Release comes after Freeze(false), because unfreezing needs the live form
                    // reference.
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After an add, the three combo items are re-enabled and both group user data sources are
        /// emptied, so the form is ready for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                // Each COM wrapper is held in its own local so the finally block can release every
                // one. They are released in reverse order of acquisition, from the data sources
                // down to the form.
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item cstmcbx = items.Item("CustCbx");
                SAPbouiCOM.Item supcbx = items.Item("SuppCbx");
                SAPbouiCOM.Item intcbx = items.Item("IntCbx");
                SAPbouiCOM.DataSource dataSources = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                SAPbouiCOM.UserDataSource groupName = userDataSources.Item("CrsGNmDs");
                SAPbouiCOM.UserDataSource groupTc = userDataSources.Item("CrsGTCDs");
                try
                {
                    form.Freeze(true);
                    cstmcbx.Enabled = true;
                    supcbx.Enabled = true;
                    intcbx.Enabled = true;
                    // ValueEx is set to an empty string, which clears these user data sources
                    // after every successful add.
                    groupName.ValueEx = "";
                    groupTc.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(groupTc);
                    Core.DI.Tools.Memory.ReleaseComObject(groupName);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(intcbx);
                    Core.DI.Tools.Memory.ReleaseComObject(supcbx);
                    Core.DI.Tools.Memory.ReleaseComObject(cstmcbx);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The update pair shares state through the tempForm and tempUdo fields, not local
        /// variables. This method fills them, and OnFormDataUpdateAfter reads them back. The form
        /// is released here only when the update is cancelled, as the after-handler then does not run.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter, a separate
                // call, must work on the same form and the same loaded UDO.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IComplaintReason)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_ComplaintReason);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.UIUDOBean)tempUdo).ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception e)
            {
                // An exception cancels the update just as a false validation result does, so the
                // form is released here too.
                base.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        /// <summary>
        /// OnFormDataUpdateBefore must already have run for this update, because the fields it set
        /// are used here. LoadToForm writes the UDO's state back into the form. Failures are shown
        /// on the status bar and registered, since this handler does not call SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) is called on both the success path and the error path, and the
                // form is always released in finally.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// The delete goes ahead only when CanDelete returns true; otherwise it is cancelled with
        /// the DataCannotBeDeleted message. When deletion is allowed, both group user data sources
        /// are emptied before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var crsRgt = (IComplaintReason)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_ComplaintReason);

                    ((API.Core.UIUDOBean)crsRgt).LoadFromForm(form, true);
                    if (crsRgt.CanDelete() == false)
                    {
                        base.SetBubbleEvent(false,
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // These data source wrappers get their own try/finally, so they are
                        // released even if clearing a value throws, separately from the outer
                        // release of the form.
                        SAPbouiCOM.DataSource dataS = form.DataSources;
                        SAPbouiCOM.UserDataSources uds = dataS.UserDataSources;
                        SAPbouiCOM.UserDataSource grpNm = uds.Item("CrsGNmDs");
                        SAPbouiCOM.UserDataSource grpTc = uds.Item("CrsGTCDs");
                        try
                        {
                            grpNm.ValueEx = "";
                            grpTc.ValueEx = "";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(grpTc);
                            Core.DI.Tools.Memory.ReleaseComObject(grpNm);
                            Core.DI.Tools.Memory.ReleaseComObject(uds);
                            Core.DI.Tools.Memory.ReleaseComObject(dataS);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    base.SetBubbleEvent(false,
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        e?.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(e?.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, the UDO is filled from the form and LoadToFormAfterLoad writes its
        /// view back. Errors are not raised as cancellations; they are shown on the status bar and
        /// registered, and the form is always unfrozen and released.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintReason udo =
                    (IComplaintReason)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_ComplaintReason);

                ((API.Core.UIUDOBean)udo).LoadFromForm(form, true);

                ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
                // View mode is left unchanged so a read-only form stays read-only. Any other mode,
                // for example add or update, is set to OK mode after the load.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }

            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_ComplaintRsn are handled; every other form is
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so a form type of
            // "dorbefen_complaintrsn" would return false and the event would be skipped.
            var result = (businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn");
            return result;
        }
    }
}
