/*
 * Handles SAP Business One data events for the test protocol template form. HandleEvent limits
 * them to form type "DORBEFEN_TestTempl". Each add, update, delete and load handler creates a
 * template object through UdoFactoryClass and fills it from the form with LoadFromForm. The object
 * then validates the data or writes it back to the form. In a before event, a failed check cancels
 * the action through SetBubbleEvent(false, ...) with a translated message. An update spans two
 * calls that share the fields tempForm and tempUdo: OnFormDataUpdateBefore sets them, and
 * OnFormDataUpdateAfter uses them and then releases the form.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Tools.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolTemplateDataEventHandler()
            : base()
        { }

        /// <summary>
        /// Runs before a record is added. LoadToFormBeforeAdd validates the template built from the
        /// form, and a false result blocks the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var theForm = businessObjectInfo.CurrentForm;
            try
            {
                ///Temporary disable redraw
                theForm.Freeze(true);
                ///New data
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.qc_TestPTemplateCT);
                ///Load data from form
                ((udo as UIUDOBean)).LoadFromForm(theForm, true);
                // On rejection the message includes the template's own ErrorDescription, so the
                // user sees why the add was refused.
                if (!((udo as UIUDOBean)).LoadToFormBeforeAdd(theForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception exception)
            {
                // An exception also cancels the add, and it is logged through ExceptionHandler as
                // well as shown.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                ///Redraw
                theForm.Freeze(false);
                // The finally block releases the form's COM reference whether the add goes ahead
                // or not.
                Memory.ReleaseComObject(theForm);
            }
        }

        /// <summary>
        /// After an add, the user data sources TemGrNmDs and TemUseDs are emptied, so the form no
        /// longer shows the previous group name and usage values.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var theForm = businessObjectInfo.CurrentForm;
            var ds = theForm.DataSources;
            var uds = ds.UserDataSources;
            UserDataSource GroupNameDs = uds.Item("TemGrNmDs");
            UserDataSource UsedDs = uds.Item("TemUseDs");
            try
            {
                ///Temporary disable redraw
                theForm.Freeze(true);
                // Errors while clearing are swallowed by the empty catch, so the add's result is
                // not affected.
                GroupNameDs.ValueEx = "";
                UsedDs.ValueEx = "";
            }
            catch { }
            finally
            {
                ///Redraw
                theForm.Freeze(false);
                // References are released in reverse order of acquisition: the single data
                // sources, then their collections, then the form.
                Memory.ReleaseComObject(UsedDs);
                Memory.ReleaseComObject(GroupNameDs);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(theForm);
            }
        }

        /// <summary>
        /// Stores the form and a template loaded from it in the shared fields, so
        /// OnFormDataUpdateAfter works on the same object. Nothing is frozen or released here
        /// because the after handler releases tempForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.qc_TestPTemplateCT);
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update, with tempUdo's
                // ErrorDescription in the message.
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        /// <summary>
        /// Writes the template prepared before the update back onto the stored form. Freeze(false)
        /// is called on both the success and the error path.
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

            var theForm = businessObjectInfo.CurrentForm;
            try
            {
                ///Temporary disable redraw
                theForm.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the user data
                // source "Load" to "1".
                if (businessObjectInfo.ActionSuccess)
                {
                    theForm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // If "Load" does not exist yet, Item throws and the catch creates it as a
                        // short number of length 5 before setting it.
                        theForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        theForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        theForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                ///Redraw
                theForm.Freeze(false);
                Memory.ReleaseComObject(theForm);
                // tempForm is released and then set to null, so the next update starts with a
                // fresh reference.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Runs before a delete. When CanDelete reports that the template may not be removed, the
        /// delete is cancelled. Otherwise the two template user data sources are emptied and the
        /// delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var theForm = businessObjectInfo.CurrentForm;
            try
            {
                ///Temporary disable redraw
                theForm.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.qc_TestPTemplateCT);
                ((udo as UIUDOBean)).LoadFromForm(theForm, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These references are taken only in the allowed branch and released in the
                    // inner finally. The form itself is released by the outer finally.
                    var ds = theForm.DataSources;
                    var uds = ds.UserDataSources;
                    UserDataSource GroupNameDs = uds.Item("TemGrNmDs");
                    UserDataSource UsedDs = uds.Item("TemUseDs");
                    try
                    {
                        GroupNameDs.ValueEx = "";
                        UsedDs.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(UsedDs);
                        Memory.ReleaseComObject(GroupNameDs);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                ///Redraw
                theForm.Freeze(false);
                Memory.ReleaseComObject(theForm);
            }
        }

        /// <summary>
        /// Runs after a record is loaded. The template refills the form through
        /// LoadToFormAfterLoad, and SetControlsOnQCTestProtocolTemplateForm sets the form's
        /// controls from the template.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var theForm = businessObjectInfo.CurrentForm;
            try
            {
                ///Temporary disable redraw
                theForm.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.qc_TestPTemplateCT);
                ///Load data from form
                ((udo as UIUDOBean)).LoadFromForm(theForm, true);
                ((udo as UIUDOBean)).LoadToFormAfterLoad(theForm);
                theForm.SetControlsOnQCTestProtocolTemplateForm((ITestProtocolTemplate)udo);

                // View mode is kept as it is. Any other mode, such as update mode caused by the
                // refill, becomes OK mode.
                if (theForm.Mode != BoFormMode.fm_VIEW_MODE)
                  theForm.Mode = BoFormMode.fm_OK_MODE;


            }
            catch (Exception exception)
            {
                // A load cannot be cancelled, so errors are only shown in the status bar and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                ///Redraw
                theForm.Freeze(false);
                Memory.ReleaseComObject(theForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Accepts only events whose FormTypeEx is exactly "DORBEFEN_TestTempl", the same value
            // as the EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl");
        }
    }
}
