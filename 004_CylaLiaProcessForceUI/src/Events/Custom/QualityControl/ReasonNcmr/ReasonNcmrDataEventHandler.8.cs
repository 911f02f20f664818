/*
 * Handles data events of the DORBEFEN_ReasonNcmr form through the SAP Business One UI API. Before
 * an add, update or delete, a handler builds a pf_ReasonNcmr document through UdoFactoryClass,
 * loads it from the form and lets it validate. A false result or an exception cancels the
 * operation with SetBubbleEvent(false) and a translated message. The update pair shares tempForm
 * and tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same
 * update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler()
        { }

        /// <summary>
        /// Validates a new record before it is added; the document reads the form's current values,
        /// and LoadToFormBeforeAdd decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            // The form stays frozen while the document works on it, and the finally block
            // unfreezes it even when validation throws.
            currentForm.Freeze(true);

            try
            {
                IReasonNcmr cos = UdoFactoryClass.CreateDocument("", ObjectTypes.pf_ReasonNcmr);
                (cos as UIUDOBean).LoadFromForm(currentForm);
                // A false return cancels the add and shows the document's ErrorDescription inside
                // the translated add error.
                if (!(cos as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", cos.ErrorDescription));
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (object)exc.Message));
                // An exception both cancels the event and is registered, so the add is refused
                // rather than left half-validated.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The form came from businessObjectInfo as a COM object, so it is unfrozen and
                // then released once the handler is done with it.
                currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// After a successful add, clears four user data sources so the form does not carry the
        /// last entry's values into the next one.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            DataSources dataSources = currentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;

            // Each Item call looks up a user data source by its ID; all four must exist on the
            // form, or the lookup throws before the try block starts.
            UserDataSource rnGrCodDs = userDataSources.Item("RnGrCodDs");
            UserDataSource rnGrNamDs = userDataSources.Item("RnGrNamDs");
            UserDataSource rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
            UserDataSource rnUseDs = userDataSources.Item("RnUseDs");

            try
            {
                currentForm.Freeze(true);
                rnGrCodDs.ValueEx = "";
                rnGrNamDs.ValueEx = "";
                rnGrRmkDs.ValueEx = "";
                rnUseDs.ValueEx = "";
            }
            finally
            {
                currentForm.Freeze(false);
                // Releases run from the innermost object outwards: each data source, then the
                // collection, then DataSources, then the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnUseDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnGrRmkDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnGrNamDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnGrCodDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and business object are kept in tempForm and tempUdo so
                // OnFormDataUpdateAfter can reuse them for the same update. The form is released
                // here only when the update is refused, because that handler otherwise needs it.
                tempForm = businessObjectInfo.CurrentForm;

                // A fresh document is created for each update; LoadFromForm fills it from the form
                // before LoadToFormBeforeUpdate checks it.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pf_ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception exc)
            {
                // On an exception the form is released and cleared just as on a refused update, so
                // tempForm stays set only when validation passed.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                if (tempForm != null)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Runs after the update is saved and reuses tempUdo, already filled from the form, to
        /// write its values back into tempForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                // The form is unfrozen on failure as well. The error goes to the status bar
                // because the after event can no longer be cancelled.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Releasing and nulling tempForm ends the pairing, so the next update starts from
                // a new form reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Refuses the delete when CanDelete returns false; otherwise it clears the four user data
        /// sources before the record is removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            currentForm.Freeze(true);

            try
            {
                IReasonNcmr Udo = UdoFactoryClass.CreateDocument("", ObjectTypes.pf_ReasonNcmr);
                ((UIUDOBean)(object)Udo).LoadFromForm(currentForm);
                if (!Udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These data sources are fetched only on the allowed path and released in
                    // their own finally block, apart from the form released below.
                    DataSources dataSources = currentForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;

                    UserDataSource rnGrCodDs = userDataSources.Item("RnGrCodDs");
                    UserDataSource rnGrNamDs = userDataSources.Item("RnGrNamDs");
                    UserDataSource rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                    UserDataSource rnUseDs = userDataSources.Item("RnUseDs");

                    try
                    {
                        rnGrCodDs.ValueEx = "";
                        rnGrNamDs.ValueEx = "";
                        rnGrRmkDs.ValueEx = "";
                        rnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnUseDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnGrRmkDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnGrNamDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rnGrCodDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", (object)exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// After a record is loaded, the document is filled from the form, and LoadToFormAfterLoad
        /// writes its values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            currentForm.Freeze(true);

            try
            {
                IReasonNcmr cos = UdoFactoryClass.CreateDocument("", ObjectTypes.pf_ReasonNcmr);
                ((UIUDOBean)(object)cos).LoadFromForm(currentForm);
                ((UIUDOBean)(object)cos).LoadToFormAfterLoad(currentForm);
                // Writing values may switch the form out of OK mode. Setting OK mode marks the
                // loaded record as unchanged, while view mode is left as it is.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception exc)
            {
                // Load errors go to the status bar instead of SetBubbleEvent because the load has
                // already happened.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_ReasonNcmr form type are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}
