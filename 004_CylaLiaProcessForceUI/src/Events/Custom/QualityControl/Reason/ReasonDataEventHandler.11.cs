/*
 * Handles SAP Business One form data events for the Reason form. Before add, update and delete, a
 * Reason business object is filled from the form and asked to validate or approve the action, and
 * a false answer cancels the event through SetBubbleEvent with a translated message. After add,
 * and before an allowed delete, four user data sources on the form are cleared. Update is split
 * over two events: OnFormDataUpdateBefore keeps the form and business object in the tempForm and
 * tempUdo fields, and OnFormDataUpdateAfter writes that object back and releases the form, so the
 * two must run in that order on the same handler instance. After a load, the object refreshes the
 * form and the form's mode is reset.
 */
using System;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the add when the business object rejects the form contents; the message carries
        /// udo.ErrorDescription, or the exception message if any step throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the object reads and writes fields;
                    // the finally block unfreezes and releases the form on every path, including a
                    // cancelled add.
                    form.Freeze(true);
                    IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    udo.LoadFromForm(form, true);
                    // A false result from LoadToFormBeforeAdd is the only signal that the add must
                    // not go ahead; no exception is raised for it.
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch(Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs once the record is saved and empties the four user data sources, which are
        /// form-level values not bound to a database table, leaving them blank for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                // Each COM object fetched from here on is released in the finally block in reverse
                // order of acquisition, the form last.
                UserDataSource RnGrCodDs = userDataSources.Item("RnGrCodDs");
                UserDataSource RnGrNamDs = userDataSources.Item("RnGrNamDs");
                UserDataSource RnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                UserDataSource RnUseDs = userDataSources.Item("RnUseDs");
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Stored in fields rather than locals so OnFormDataUpdateAfter can write the
                    // same business object back to the same form; the form is released here only
                    // when the update is cancelled.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    tempUdo.LoadFromForm(tempForm, true);
                    // On rejection the form is released and the field set to null at once, so no
                    // form reference is held while the update is cancelled.
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    // The null check covers an exception raised before CurrentForm was stored,
                    // when the field still holds null from an earlier release.
                    if (tempForm != null)
                        Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back to the same form, then
        /// releases the form and clears the field in finally, so each update needs its own
        /// before-event to set tempForm and tempUdo again.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempUdo.LoadToForm(tempForm);
                    // Freeze(false) is called in both the normal path and the catch block, so the
                    // form is unfrozen whether or not LoadToForm succeeds.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    // An after-event cannot cancel anything, so a failure here is only shown on
                    // the status bar and logged.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);

                }
                finally
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Refuses deletion when CanDelete returns false; the early return still passes through the
        /// outer finally, so the form is unfrozen and released.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReason udo =  UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    udo.LoadFromForm(form, true);
                    if(!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }
                    // Only reached when deletion is allowed; the four user data sources are
                    // cleared before the record is removed, mirroring OnFormDataUpdateAfter's
                    // sibling OnFormDataAddAfter.
                    DataSource dataSource = form.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource RnGrCodDs = userDataSources.Item("RnGrCodDs");
                    UserDataSource RnGrNamDs = userDataSources.Item("RnGrNamDs");
                    UserDataSource RnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                    UserDataSource RnUseDs = userDataSources.Item("RnUseDs");
                    try
                    {
                        RnGrCodDs.ValueEx = "";
                        RnGrNamDs.ValueEx = "";
                        RnGrRmkDs.ValueEx = "";
                        RnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(RnUseDs);
                        Memory.ReleaseComObject(RnGrRmkDs);
                        Memory.ReleaseComObject(RnGrNamDs);
                        Memory.ReleaseComObject(RnGrCodDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }

                }
                catch (Exception e)
                {

                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Lets the business object adjust the form after a record is loaded; a failure is reported
        /// on the status bar rather than cancelling the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    udo.LoadFromForm(form, true);
                    udo.LoadToFormAfterLoad(form);
                    // Setting OK mode marks the loaded form as unchanged, so values written by
                    // LoadToFormAfterLoad are not treated as user edits; view mode is left alone
                    // so a read-only form stays read-only.
                    if(form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for forms whose type string equals "DORBEFEN_Reason" exactly; the ==
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
