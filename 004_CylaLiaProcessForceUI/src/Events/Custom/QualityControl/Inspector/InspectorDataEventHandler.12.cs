/*
 * Handles the data events (add, update, delete, load) of the SAP Business One form whose type is
 * "DORBEFEN_Inspector". Each handler builds an Inspector document from the form's current values
 * through UdoFactoryClass and LoadFromForm, then lets that document check or rewrite the form. A
 * false result or an exception in a before-event cancels the action through SetBubbleEvent(false,
 * ...). Update is split across two events: OnFormDataUpdateBefore stores the form and document in
 * tempForm and tempUdo, and OnFormDataUpdateAfter consumes them. Every handler releases the COM
 * objects it obtained.
 */
using System;

using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    partial class InspectorDataEventHandler : ApplicationDataEvent
	{
        public InspectorDataEventHandler()
            : base() { }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, showing the document's
        /// ErrorDescription. An exception cancels it too, showing the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while the document reads from it and writes to
                // it. The finally unfreezes and releases the form on every path, including the
                // early return in the catch.
                form.Freeze(true);

                IInspector udo = (IInspector)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Inspector);
                ((UIUDOBean)udo).LoadFromForm(form, true); 

                if (((UIUDOBean)udo).LoadToFormBeforeAdd(form) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

                // A return inside a catch still runs the finally, so the form is unfrozen and
                // released here as well.
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Empties the seven user data sources once the add is done. A failure here only goes to
        /// the status bar, because there is no bubble event left to cancel.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            DataSource DS = form.DataSources;
            
            UserDataSources userDS = DS.UserDataSources;

            try
            {
                userDS.Item("InEmpFrDs").ValueEx = ""; userDS.Item("InEmpScDs").ValueEx = ""; userDS.Item("InEmpLsDs").ValueEx = "";
                userDS.Item("InGrCodDs").ValueEx = ""; userDS.Item("InGrNamDs").ValueEx = ""; userDS.Item("InGrRmkDs").ValueEx = "";
                userDS.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases in the reverse order the objects were obtained: userDS, then DS, then
                // form.
                Memory.ReleaseComObject(userDS);
                Memory.ReleaseComObject(DS);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Keeps the form and document in fields for OnFormDataUpdateAfter. The form is released
        /// and nulled here only when validation fails or throws. Otherwise it stays held until the
        /// after-event's finally releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm is assigned first, so the catch can still release it if document
                // creation or loading throws.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IInspector)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Inspector);

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;

                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }

                return;
            }

        }

        /// <summary>
        /// Writes the document built in OnFormDataUpdateBefore back into the same form. It needs
        /// both fields to be set by that earlier event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                // Freeze(false) is called on both the success path and the failure path, so the
                // form is unfrozen whichever way the write-back ends. The finally releases
                // tempForm.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releasing and nulling tempForm means each update holds the form for only one
                // before/after pair.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Cancels the delete with a translated message when CanDelete returns false. Otherwise it
        /// clears the user data sources and lets the delete go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IInspector IInspector = (IInspector)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Inspector);
                ((UIUDOBean)IInspector).LoadFromForm(form, true);

                if (IInspector.CanDelete() == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                    // This early return still runs the outer finally, which unfreezes and releases
                    // the form.
                    return;
                }

                DataSource DS = form.DataSources;
                UserDataSources userDS = DS.UserDataSources;
                
                // The empty catch means a missing or failing data source item never blocks the
                // delete. The inner finally releases userDS and DS, and the outer finally releases
                // the form.
                try
                {
                    userDS.Item("InEmpFrDs").ValueEx = ""; userDS.Item("InEmpScDs").ValueEx = ""; userDS.Item("InEmpLsDs").ValueEx = "";
                    userDS.Item("InGrCodDs").ValueEx = ""; userDS.Item("InGrNamDs").ValueEx = ""; userDS.Item("InGrRmkDs").ValueEx = "";
                    userDS.Item("InWhsCdDs").ValueEx = "";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(userDS);
                    Memory.ReleaseComObject(DS);
                }

            }
            catch (Exception ex)
            {
                // Only exceptions from document creation, loading, CanDelete, or reaching the data
                // sources get here and cancel the delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is loaded, LoadToFormAfterLoad writes values derived by the document back
        /// into the form. An error is only reported, because a load cannot be cancelled through a
        /// bubble event.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IInspector IInspector = (IInspector)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Inspector);
                ((UIUDOBean)IInspector).LoadFromForm(form, true);

                ((UIUDOBean)IInspector).LoadToFormAfterLoad(form);

                // Puts the form into OK mode after the write-back. View mode is the one exception
                // and is kept unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) { form.Mode = BoFormMode.fm_OK_MODE; }
                
            }
            catch (Exception ex)
            {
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
        /// Accepts only events whose FormTypeEx equals "DORBEFEN_Inspector" exactly. The comparison
        /// is ordinal and case-sensitive, so any other form type is passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }

	}
}
