/*
 * Handles the add, update, delete and load data events of the DORBEFEN_ReasonNcmr form. Before
 * add, update and delete, and after load, a ReasonNcmr document is built through UdoFactoryClass
 * and filled from the form, then it validates the data or writes values back to the form. A
 * rejected or failing step cancels the event through SetBubbleEvent with a translated message and
 * registers the error. Update is split across two events: the before handler stores the form and
 * document in tempForm and tempUdo, and the after handler uses and releases them. COM objects are
 * released in finally blocks.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler()
        {
        }

        /// <summary>
        /// LoadToFormBeforeAdd returns false when the add must not go on, and ErrorDescription then
        /// holds the reason shown to the user.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is released in finally, so it must not be used after this method returns.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form even when LoadFromForm or the validation
                // throws.
                form.Freeze(true);
                IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // Passing false to SetBubbleEvent stops the add, and the document's own error
                    // description fills the translated message.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception error)
            {
                // An exception cancels the add in the same way and is also registered with the
                // error handler.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", error.Message));
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, the four user data sources RnGrCodDs, RnGrNamDs, RnGrRmkDs and
        /// RnUseDs are set to empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource RnGrCodDs = userDataSources.Item("RnGrCodDs");
            SAPbouiCOM.UserDataSource RnGrNamDs = userDataSources.Item("RnGrNamDs");
            SAPbouiCOM.UserDataSource RnGrRmkDs = userDataSources.Item("RnGrRmkDs");
            SAPbouiCOM.UserDataSource RnUseDs = userDataSources.Item("RnUseDs");
            try
            {
                form.Freeze(true);
                RnGrCodDs.ValueEx = "";
                RnGrNamDs.ValueEx = "";
                RnGrRmkDs.ValueEx = "";
                RnUseDs.ValueEx = "";
            }
            finally
            {
                // Objects are released in reverse order of acquisition: the single sources first,
                // then the collection, the DataSources object and the form.
                form.Freeze(false);

                Memory.ReleaseComObject(RnUseDs);
                Memory.ReleaseComObject(RnGrRmkDs);
                Memory.ReleaseComObject(RnGrNamDs);
                Memory.ReleaseComObject(RnGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add, this handler does not freeze the form. On success, tempForm and tempUdo are
        /// kept for OnFormDataUpdateAfter and are not released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (this.tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // LoadToFormBeforeUpdate decides whether the update may go ahead.
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
                    // On a rejected update the held form is released and cleared here, so the
                    // reference does not outlive the cancelled update.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // tempForm is null when the exception arose before it was assigned, and then there
                // is nothing to release.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }
        /// <summary>
        /// Unfreezes tempForm on both paths but never freezes it, and releases it in finally; the form
        /// reference comes from OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                // An error here is only shown on the status bar and registered, and the event is
                // not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                // Setting tempForm to null keeps a later event from reusing the released object.
                tempForm = null;
            }
        }

        /// <summary>
        /// Delete is allowed only when CanDelete returns true. Otherwise it is cancelled with a
        /// message that takes no extra argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (udo as UIUDOBean).LoadFromForm(form, true);

                if (!udo.CanDelete())
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // When the delete may go ahead, the same four user data sources cleared after
                    // an add are emptied before the delete takes place.
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource RnGrCodDs = userDataSources.Item("RnGrCodDs");
                    SAPbouiCOM.UserDataSource RnGrNamDs = userDataSources.Item("RnGrNamDs");
                    SAPbouiCOM.UserDataSource RnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                    SAPbouiCOM.UserDataSource RnUseDs = userDataSources.Item("RnUseDs");
                    try
                    {
                        RnGrCodDs.ValueEx = "";
                        RnGrNamDs.ValueEx = "";
                        RnGrRmkDs.ValueEx = "";
                        RnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        // This inner finally releases the sources even if setting a value throws.
                        // The form itself is left to the outer finally.
                        Memory.ReleaseComObject(RnUseDs);
                        Memory.ReleaseComObject(RnGrRmkDs);
                        Memory.ReleaseComObject(RnGrNamDs);
                        Memory.ReleaseComObject(RnGrCodDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document writes its own values to the form through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // The form is set to OK mode only after those writes. A form in view mode keeps
                // that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors do not cancel anything. They are shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_ReasonNcmr reach the handlers above; any other form
        /// type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type is matched by exact, case-sensitive string equality.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}
