/*
 * Handles the data events of forms whose type is DORBEFEN_InsNcmr in the SAP Business One UI.
 * Before an add, update or delete, each handler builds an InspectorNcmr document from the form and
 * lets that document check or prepare the data. SetBubbleEvent(false, …) cancels the operation
 * when the document refuses. After an add, and before an allowed delete, seven user data sources
 * are cleared. After a load, the document writes its values back into the form. The update pair
 * shares the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter on the same instance.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Handlers;
using CylaLia.Core.UI.Events.Modifiers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using CylaLia.ProcessForce.API.Utils;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using BFF = CylaLia.ProcessForce.API.Core.Factory.BusinessObjectFactoryClass;
using UIUDO = CylaLia.ProcessForce.API.Core.UIUDOBean;
using UFC = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using UF = CylaLia.ProcessForce.API.Core.UIBeanFactory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InsNcmr")]

    internal partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while the document reads the form and LoadToFormBeforeAdd prepares it.
        /// A false result cancels the add, and the document's ErrorDescription is shown in the
        /// translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInspectorNcmr udo = UFC.CreateDocument("", ObjectTypes.InspectorNcmr);

                (udo as UIUDO).LoadFromForm(form, true);

                if (!(udo as UIUDO).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
                // Any exception during preparation also cancels the add, so a failed check never
                // lets the record through.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on every path, including a cancelled add, so the form never stays frozen
                // and its COM reference is always released.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The record is already saved here, so a failure is only shown on the status bar and
        /// logged; nothing can be cancelled.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            try
            {
                // Empties the seven user data sources so they do not carry their values into the
                // next entry on this form.
                uds.Item("InEmpFrDs").ValueEx = "";
                uds.Item("InEmpScDs").ValueEx = "";
                uds.Item("InEmpLsDs").ValueEx = "";
                uds.Item("InGrCodDs").ValueEx = "";
                uds.Item("InGrNamDs").ValueEx = "";
                uds.Item("InGrRmkDs").ValueEx = "";
                uds.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases the child objects before the parent: user data sources first, then the
                // DataSources collection, then the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one keeps the form and does not freeze it or
        /// release it in a finally block; OnFormDataUpdateAfter does that cleanup.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields because OnFormDataUpdateAfter reuses
                // this same instance. For that reason the form is released here only when the
                // update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UFC.CreateDocument("", ObjectTypes.InspectorNcmr);

                (tempUdo as UIUDO).LoadFromForm(tempForm, true);

                // A false result from LoadToFormBeforeUpdate cancels the update with the
                // document's ErrorDescription. Once refused, the form is released and the field
                // cleared.
                if (!(tempUdo as UIUDO).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IInspectorNcmr).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // The form is released only when one is held, and then cleared.
                if (tempForm != null)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Relies on tempUdo and tempForm from OnFormDataUpdateBefore. LoadToForm pushes the
        /// document's values back into the updated form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDO).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Unfreezes here as well, so an error while writing back does not leave the form
                // frozen.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Clearing the field after release keeps a released form from being touched by a
                // later event.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Cancels the delete when the document built from the form reports through CanDelete that
        /// the record may not be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr dummyUdo = UFC.CreateDocument("", ObjectTypes.InspectorNcmr);

                (dummyUdo as UIUDO).LoadFromForm(form, true);

                if (!dummyUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning from inside the try still runs the outer finally, which unfreezes
                    // and releases the form.
                    return;
                }
                else
                {
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    try
                    {
                        // Clears the same seven sources as OnFormDataAddAfter, but only once the
                        // delete is allowed.
                        uds.Item("InEmpFrDs").ValueEx = "";
                        uds.Item("InEmpScDs").ValueEx = "";
                        uds.Item("InEmpLsDs").ValueEx = "";
                        uds.Item("InGrCodDs").ValueEx = "";
                        uds.Item("InGrNamDs").ValueEx = "";
                        uds.Item("InGrRmkDs").ValueEx = "";
                        uds.Item("InWhsCdDs").ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and lets LoadToFormAfterLoad fill the
        /// form from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInspectorNcmr udo = UFC.CreateDocument("", ObjectTypes.InspectorNcmr);

                (udo as UIUDO).LoadFromForm(form, true);

                (udo as UIUDO).LoadToFormAfterLoad(form);

                // Sets OK mode after the values are written back, but a form in view mode stays in
                // view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_InsNcmr reach the handlers above. This is the
        /// same value given to the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
