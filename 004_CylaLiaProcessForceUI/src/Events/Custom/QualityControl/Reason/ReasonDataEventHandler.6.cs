/*
 * Handles data events of the DORBEFEN_Reason form by passing the form contents through a Reason
 * object that UdoFactoryClass creates. Before an add or an update, the object is filled from the
 * form, and its check decides whether the event goes on; a failed check or any exception cancels
 * the event with a translated message. For updates, OnFormDataUpdateBefore stores the form and
 * object in shared members and OnFormDataUpdateAfter reads them, so the two must run in that
 * order. After an add, and before a delete that is allowed, four group user data sources are
 * cleared; after a load, the object refreshes the form.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    internal partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler()
            : base()
        {

        }

        /// <summary>
        /// Validates a new Reason before it is added. LoadFromForm copies the form into a fresh
        /// object, and LoadToFormBeforeAdd returns false when it rejects the data. In that case
        /// SetBubbleEvent(false, ...) stops the add and shows the object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repainting while the object writes to the form; the finally block
                // unfreezes and releases the form even when an error occurs.
                tempForm.Freeze(true);

                IReason tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Reason);

                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }

            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and the error is logged through
                // ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After an add, blanks the group code, name, remarks and use user data sources so the next
        /// entry starts empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSource tempDSource = tempForm.DataSources;
            UserDataSources tempUDS = tempDSource.UserDataSources;
            UserDataSource tempUDSCode = tempUDS.Item("RnGrCodDs");
            UserDataSource tempUDSName = tempUDS.Item("RnGrNamDs");
            UserDataSource tempUDSRemarks = tempUDS.Item("RnGrRmkDs");
            UserDataSource tempUSEForGroup = tempUDS.Item("RnUseDs");
            try
            {
                tempForm.Freeze(true);

                tempUDSCode.ValueEx = "";
                tempUDSName.ValueEx = "";
                tempUDSRemarks.ValueEx = "";
                tempUSEForGroup.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);

                // The COM wrappers are released in reverse order of acquisition, children before
                // the collections and the form that produced them.
                Memory.ReleaseComObject(tempUSEForGroup);
                Memory.ReleaseComObject(tempUDSRemarks);
                Memory.ReleaseComObject(tempUDSName);
                Memory.ReleaseComObject(tempUDSCode);
                Memory.ReleaseComObject(tempUDS);
                Memory.ReleaseComObject(tempDSource);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Unlike add and delete, this method stores the form and object in shared members instead
        /// of locals and does not release them, because OnFormDataUpdateAfter uses the same object
        /// to reload the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Reason);

                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                // A false result cancels the update and shows the object's ErrorDescription.
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Needs tempForm and tempUdo as set by OnFormDataUpdateBefore. It writes the object back
        /// into the form and unfreezes the form on both the normal and the error path; errors here
        /// only reach the status bar and the log, with no bubble cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((tempUdo as UIUDOBean)).LoadToForm(tempForm);
                tempForm.Freeze(false);

            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Refuses the delete when CanDelete returns false and returns early; the outer finally
        /// still unfreezes and releases the form. When the delete is allowed, it clears the same
        /// four group user data sources that are cleared after an add.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSource tempDSource = null;
            UserDataSources tempUDS = null;
            UserDataSource tempUDSCode = null;
            UserDataSource tempUDSName = null;
            UserDataSource tempUDSRemarks = null;
            UserDataSource tempUSEForGroup = null;
            try
            {
                tempForm.Freeze(true);

                IReason tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Reason);

                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // The data sources are fetched only after the CanDelete check, so the early return
                // leaves only the form to release. The inner finally releases the data sources
                // even if clearing them throws.
                tempDSource = tempForm.DataSources;
                tempUDS = tempDSource.UserDataSources;

                tempUDSCode = tempUDS.Item("RnGrCodDs");
                tempUDSName = tempUDS.Item("RnGrNamDs");
                tempUDSRemarks = tempUDS.Item("RnGrRmkDs");
                tempUSEForGroup = tempUDS.Item("RnUseDs");

                try
                {
                    tempUDSCode.ValueEx = "";
                    tempUDSName.ValueEx = "";
                    tempUDSRemarks.ValueEx = "";
                    tempUSEForGroup.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(tempUSEForGroup);
                    Memory.ReleaseComObject(tempUDSRemarks);
                    Memory.ReleaseComObject(tempUDSName);
                    Memory.ReleaseComObject(tempUDSCode);
                    Memory.ReleaseComObject(tempUDS);
                    Memory.ReleaseComObject(tempDSource);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the object from the form and lets LoadToFormAfterLoad
        /// write its view back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IReason tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Reason);

                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                ((tempUdo as UIUDOBean)).LoadToFormAfterLoad(tempForm);
                // OK mode marks the freshly loaded form as having no pending changes. A form in
                // view mode keeps view mode, so it stays read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
    }
}
