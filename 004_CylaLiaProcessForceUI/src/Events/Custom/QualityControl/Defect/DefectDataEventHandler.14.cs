/*
 * Handles the data events of the defect form: before add, update and delete, after add, update and
 * load. Each handler builds a fresh Defect document object, fills it from the form with
 * LoadFromForm, and then either lets it check or rewrite the form, or cancels the event with a
 * translated message through SetBubbleEvent. Update is split across two calls that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for
 * the same form. Every COM object taken from the form is released through Memory.ReleaseComObject
 * once the handler is done with it.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_Defect")]
    internal partial class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Checks a new defect before it is saved: the document object reads the form, and
        /// LoadToFormBeforeAdd decides whether the add may go on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // The form is frozen while the document object reads and rewrites it, and the
                // finally block unfreezes and releases it on every path.
                form.Freeze(true);
                IDefect udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (udo as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add, and the document's own ErrorDescription becomes
                // part of the message shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (System.Exception exception)
            {
                // Any exception also cancels the add, so a failed check can never let the record
                // be saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, showMessageBox: true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Once a defect has been added, clears the four defect group user data sources so that the
        /// next entry starts empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            DataSource dbSource = form.DataSources;
            UserDataSources userForm = dbSource.UserDataSources;

            UserDataSource DfGrCodDs = userForm.Item("DfGrCodDs");
            UserDataSource DfGrNamDs = userForm.Item("DfGrNamDs");
            UserDataSource DfGrRmkDs = userForm.Item("DfGrRmkDs");
            UserDataSource DfUseDs = userForm.Item("DfUseDs");

            try
            {
                form.Freeze(true);

                DfGrCodDs.ValueEx = "";
                DfGrNamDs.ValueEx = "";
                DfGrRmkDs.ValueEx = "";
                DfUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // The COM objects are released in the reverse of the order in which they were
                // taken, from the data sources back to the form.
                Memory.ReleaseComObject(DfUseDs);
                Memory.ReleaseComObject(DfGrRmkDs);
                Memory.ReleaseComObject(DfGrNamDs);
                Memory.ReleaseComObject(DfGrCodDs);
                Memory.ReleaseComObject(userForm);
                Memory.ReleaseComObject(dbSource);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, the form is not frozen here and released only on a refused
            // update, because the same COM object is still needed in the after-update event.
            try
            {
                // The form and document object are kept in fields and not released here, because
                // OnFormDataUpdateAfter reads them again.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update with the document's ErrorDescription. The form
                // is released at once, since no after-update call is expected to use it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, showMessageBox: true, exception);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Finishes an update begun in OnFormDataUpdateBefore. It writes the stored document object
        /// back into the stored form and releases that form whether this succeeds or not.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception exception)
            {
                tempForm.Freeze(false);
                // An event that has already happened cannot be cancelled, so errors are shown in
                // the status bar and not through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, showMessageBox: true, exception);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Refuses the delete when the document's CanDelete returns false. Otherwise it clears the
        /// defect group user data sources before the delete goes on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IDefect udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (udo as UIUDOBean).LoadFromForm(form, true);

                if (!udo.CanDelete())
                {
                    // This message takes no argument, unlike the add and update errors, which pass
                    // on ErrorDescription or the exception text.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These data sources are taken and released only on the branch where the
                    // delete is allowed.
                    DataSource dbSource = form.DataSources;
                    UserDataSources userForm = dbSource.UserDataSources;

                    UserDataSource DfGrCodDs = userForm.Item("DfGrCodDs");
                    UserDataSource DfGrNamDs = userForm.Item("DfGrNamDs");
                    UserDataSource DfGrRmkDs = userForm.Item("DfGrRmkDs");
                    UserDataSource DfUseDs = userForm.Item("DfUseDs");
                    try
                    {
                        DfGrCodDs.ValueEx = "";
                        DfGrNamDs.ValueEx = "";
                        DfGrRmkDs.ValueEx = "";
                        DfUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(DfUseDs);
                        Memory.ReleaseComObject(DfGrRmkDs);
                        Memory.ReleaseComObject(DfGrNamDs);
                        Memory.ReleaseComObject(DfGrCodDs);
                        Memory.ReleaseComObject(userForm);
                        Memory.ReleaseComObject(dbSource);
                    }
                }
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, showMessageBox: true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is loaded, the document object reads the form and LoadToFormAfterLoad
        /// writes its values back in.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefect udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Writing values into the form can mark it as changed. Setting OK mode shows the
                // loaded record as unchanged, and view mode is left alone so the form stays
                // read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception exception)
            {
                // The load has already happened and cannot be cancelled, so errors only go to the
                // status bar and the error handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, showMessageBox: true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_Defect are handled; all others are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so a form type that differs only in case
            // is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
