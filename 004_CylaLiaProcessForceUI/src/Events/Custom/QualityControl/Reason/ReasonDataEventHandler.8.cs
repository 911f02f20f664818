/*
 * Handles the add, update, delete and load events of the DORBEFEN_Reason form by passing data
 * between the form and a quality-control reason-group bean made by UdoFactoryClass. Each
 * before-event builds the bean with LoadFromForm and then lets it check the data, either through
 * LoadToFormBeforeAdd or LoadToFormBeforeUpdate, or through CanDelete; if the check fails, the
 * action is cancelled with SetBubbleEvent(false, message). The update events must run in order as
 * a pair, sharing tempForm and tempUdo between them, while every other event builds its own bean.
 * After an add, and before an allowed delete, the four user data sources are cleared. Each handler
 * releases every COM wrapper it obtained.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Factory.ObjectTypeSpecific.Udo;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The add is cancelled, with the bean's ErrorDescription as the message, when
        /// LoadToFormBeforeAdd returns false; otherwise the event bubbles and the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the bean reads and writes the form; the finally
                // block unfreezes and releases the form even when the bean throws.
                form.Freeze(true);

                // A new bean is made for each add, so no bean state carries over between add
                // events.
                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctQCReasonGroup);

                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception both cancels the add and is logged, so the user sees the message
                // and the error is recorded.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Once the add has gone through, the code, name, remark and used-table user data sources
        /// are emptied so the form holds no values from the record just added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource oDS = form.DataSources;
            SAPbouiCOM.UserDataSources oUDS = oDS.UserDataSources;

            SAPbouiCOM.UserDataSource oDSCode = oUDS.Item("RnGrCodDs");
            SAPbouiCOM.UserDataSource oDSName = oUDS.Item("RnGrNamDs");
            SAPbouiCOM.UserDataSource oDSRemark = oUDS.Item("RnGrRmkDs");
            SAPbouiCOM.UserDataSource oDSUsedTable = oUDS.Item("RnUseDs");

            try
            {
                form.Freeze(true);

                oDSCode.ValueEx = "";
                oDSName.ValueEx = "";
                oDSRemark.ValueEx = "";
                oDSUsedTable.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Each COM wrapper is released separately, in the reverse order it was fetched,
                // including the DataSources and UserDataSources collections.
                Memory.ReleaseComObject(oDSUsedTable);
                Memory.ReleaseComObject(oDSRemark);
                Memory.ReleaseComObject(oDSName);
                Memory.ReleaseComObject(oDSCode);
                Memory.ReleaseComObject(oUDS);
                Memory.ReleaseComObject(oDS);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The update pair shares state through tempForm and tempUdo: this handler stores the form
        /// and bean here so OnFormDataUpdateAfter can reload the same bean into the same form, so
        /// the form is released here only when the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    // Unlike the other handlers, this one does not freeze or release the form on
                    // success, because OnFormDataUpdateAfter still needs it.
                    tempForm = businessObjectInfo.CurrentForm;

                    this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctQCReasonGroup);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    // The null check covers an exception thrown before tempForm was assigned, so
                    // release is never called on null.
                    if (tempForm != null)
                    {
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
        }

        /// <summary>
        /// This handler builds no new bean; it reuses tempUdo from OnFormDataUpdateBefore and
        /// writes that bean's state back into the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    // An error at this stage is shown on the status bar rather than through
                    // SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Setting tempForm to null after release means a later update cannot use a COM
                    // reference that has already been freed.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// The delete is blocked when the bean's CanDelete returns false. When it returns true, the
        /// four user data sources are cleared and the delete bubbles on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctQCReasonGroup);

                (udo as UIUDOBean).LoadFromForm(form);
                
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The inner try/finally releases the data-source wrappers as soon as the
                    // fields are cleared, while the outer finally still handles the form.
                    SAPbouiCOM.DataSource oDS = form.DataSources;
                    SAPbouiCOM.UserDataSources oUDS = oDS.UserDataSources;

                    SAPbouiCOM.UserDataSource oDSCode = oUDS.Item("RnGrCodDs");
                    SAPbouiCOM.UserDataSource oDSName = oUDS.Item("RnGrNamDs");
                    SAPbouiCOM.UserDataSource oDSRemark = oUDS.Item("RnGrRmkDs");
                    SAPbouiCOM.UserDataSource oDSUsedTable = oUDS.Item("RnUseDs");

                    try
                    {
                        oDSCode.ValueEx = "";
                        oDSName.ValueEx = "";
                        oDSRemark.ValueEx = "";
                        oDSUsedTable.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oDSUsedTable);
                        Memory.ReleaseComObject(oDSRemark);
                        Memory.ReleaseComObject(oDSName);
                        Memory.ReleaseComObject(oDSCode);
                        Memory.ReleaseComObject(oUDS);
                        Memory.ReleaseComObject(oDS);
                    }
                }

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the bean reads the form and then fills it again through
        /// LoadToFormAfterLoad, for example to fill in values that depend on the loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctQCReasonGroup);

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // Writing to the form can leave it in update mode, so any form not in view mode is
                // reset to OK mode; a form in view mode stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_Reason reach the handlers above; any other form type returns
        /// false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an exact, case-sensitive string equality, so a form type that
            // differs only in letter case returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
