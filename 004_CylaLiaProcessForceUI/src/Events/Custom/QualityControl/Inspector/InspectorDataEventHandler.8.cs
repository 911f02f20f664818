/*
 * Handles SAP Business One data events for forms whose type is "DORBEFEN_Inspector" by moving form
 * contents into an Inspector UDO document and letting that document validate or update the form.
 * Before add, update and delete, a failed check or an exception cancels the action through
 * SetBubbleEvent(false, message). The after-events can only show a status-bar error. After add and
 * before delete, seven user data sources are emptied. Update is split across two calls that share
 * the tempForm and tempUdo fields: the before-handler fills them and the after-handler uses and
 * clears them. Exceptions are also passed to ExceptionHandler.RegisterError.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using PostSharp.Patterns.Diagnostics;



namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    [Log]
    internal partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler() : base() { }
        /// <summary>
        /// Reads the form into a new document with LoadFromForm(form, true) and then asks
        /// LoadToFormBeforeAdd to approve it. A false result cancels the add, and the document's
        /// ErrorDescription goes into the translated message. The form stays frozen while the
        /// document writes to it, and the finally unfreezes and releases it on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspector uDODocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (uDODocument as UIUDOBean).LoadFromForm(form, true);
                if (!(uDODocument as UIUDOBean).LoadToFormBeforeAdd(form)) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", uDODocument.ErrorDescription)); 
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a half-built document is never saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false); Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs once the record is added and resets the seven user data sources to empty strings.
        /// The add has already happened at this point, so an error is shown on the status bar
        /// instead of cancelling anything.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource DS = form.DataSources;
            UserDataSources uds = DS.UserDataSources;
            try
            {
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {                
                // Releases the COM objects from child to parent: the user data sources, then the
                // data source collection, then the form.
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(DS);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Keeps the form and document in fields so OnFormDataUpdateAfter can reuse them. When
        /// validation passes, the form is deliberately left unreleased here. When it fails, the
        /// update is cancelled and the field is released and set to null.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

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
                ExceptionHandler.RegisterError(e.Message, true, e);
                // The null check avoids releasing a field that may not hold a form.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo from OnFormDataUpdateBefore. Nothing in either update
        /// handler calls Freeze(true), but both paths here unfreeze the form, and the finally
        /// releases tempForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document's state back into the same form that was read before the update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Clears the shared field in every outcome so the next update pair starts without
                // a leftover form.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        /// <summary>
        /// Lets the document decide through CanDelete whether deletion is allowed. A refusal
        /// cancels the delete with a fixed translated message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspector uDODocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (uDODocument as UIUDOBean).LoadFromForm(form, true);
                if (!uDODocument.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    DataSource DS = form.DataSources;
                    UserDataSources uds = DS.UserDataSources;
                    // Any failure while clearing the user data sources is ignored by the empty
                    // catch, so it never stops the delete.
                    try
                    {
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
                        // Only the data source objects are released here; the outer finally
                        // releases the form.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(DS);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false); Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The local tempForm and tempUdo hide the same-named fields, so a load never disturbs a
        /// pending update pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspector tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Writing values into the form during load can change its mode. Resetting to OK
                // mode keeps the loaded record from looking edited, while a form in view mode
                // keeps that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false); Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this exact type reach the handlers above; the string matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
