/*
 * Handles SAP Business One form-data events for DORBEFEN_Defect forms, the only form type
 * HandleEvent accepts. Before an add or delete, a defect document is built from the form through
 * UdoFactoryClass and LoadFromForm and then checked. A failed check or an exception cancels the
 * event through SetBubbleEvent with a translated message. After an add, and before an allowed
 * delete, four user data sources on the form are blanked. An update spans two calls that share the
 * tempForm and tempUdo fields, and most handlers release the COM objects they fetch in a finally
 * block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// PostSharp's Log aspect is switched off for this constructor, which only calls the base
        /// constructor.
        /// </summary>
        [Log(AttributeExclude = true)]
        public DefectDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while the document is read, and the
                // finally block unfreezes it so an exception cannot leave the form frozen.
                Form.Freeze(true);

                IDefect udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Defect);
                (udo as UIUDOBean).LoadFromForm(Form, true);

                // LoadToFormBeforeAdd returns false when the document rejects the add, and its
                // ErrorDescription then becomes part of the translated message. Setting the bubble
                // event to false stops the add.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, and its message and the exception itself are
                // handed to ExceptionHandler.RegisterError.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// Runs after the add and blanks the group code, name, remark and use user data sources so
        /// the form shows them empty for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

            SAPbouiCOM.DataSource dataSource = Form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

            SAPbouiCOM.UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
            SAPbouiCOM.UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
            SAPbouiCOM.UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
            SAPbouiCOM.UserDataSource DfUseDs = userDataSources.Item("DfUseDs");

            try
            {
                Form.Freeze(true);
                
                // ValueEx takes an empty string for each source, so all four are cleared together
                // inside the freeze.
                DfGrCodDs.ValueEx = "";
                DfGrNamDs.ValueEx = "";
                DfGrRmkDs.ValueEx = "";
                DfUseDs.ValueEx = "";
            }
            finally
            {
                Form.Freeze(false);
                // COM objects are released child first, in the reverse of the order they were
                // fetched, ending with the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfUseDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfGrRmkDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfGrNamDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfGrCodDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// On success nothing is frozen or released here, because tempForm and tempUdo stay held
        /// for OnFormDataUpdateAfter. That method must follow for the same update, since it writes
        /// the document back and releases the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are instance fields, so one handler instance can carry only
                // one pending update at a time.
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On a rejected update the form is released at once, because the cancelled
                    // event leaves nothing to carry over.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// LoadToForm writes the document saved in OnFormDataUpdateBefore back to the form.
        /// Freeze(false) appears in both the try and the catch, so the form is unfrozen whichever
        /// path runs.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // An after-event has nothing left to cancel, so failures are shown on the status
                // bar instead of going through SetBubbleEvent.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form held since OnFormDataUpdateBefore is released here whether LoadToForm
                // succeeded or failed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

            try
            {
                Form.Freeze(true);
                IDefect udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Defect);

                (udo as UIUDOBean).LoadFromForm(Form, true);

                // CanDelete judges from the values just loaded whether the defect may be removed.
                // If it may not, the delete is cancelled with a translated message that has no
                // error detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The four user data sources are fetched and blanked only when the delete is
                    // allowed, the same way as after an add.
                    SAPbouiCOM.DataSource dataSource = Form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

                    SAPbouiCOM.UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
                    SAPbouiCOM.UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
                    SAPbouiCOM.UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
                    SAPbouiCOM.UserDataSource DfUseDs = userDataSources.Item("DfUseDs");

                    try
                    {
                        DfGrCodDs.ValueEx = "";
                        DfGrNamDs.ValueEx = "";
                        DfGrRmkDs.ValueEx = "";
                        DfUseDs.ValueEx = "";
                    }
                    finally
                    {
                        // These releases sit in their own finally block, so the data sources are
                        // freed even if blanking one of them throws. The outer finally then
                        // releases the form.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfUseDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfGrRmkDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfGrNamDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DfGrCodDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            
            try
            {
                Form.Freeze(true);
                // After a record loads, the document is rebuilt from the form and
                // LoadToFormAfterLoad pushes its values back onto the same form.
                IDefect udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Defect);
                (udo as UIUDOBean).LoadFromForm(Form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(Form);
                // For example, a form left in update mode by those writes is set to OK mode, while
                // a form in view mode keeps view mode.
                if(Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load failures cannot cancel anything, so they go to the status bar and the error
                // register, and the form is still unfrozen and released.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Defect form type are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
