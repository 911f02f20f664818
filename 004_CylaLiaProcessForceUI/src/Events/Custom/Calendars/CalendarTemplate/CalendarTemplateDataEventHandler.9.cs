/*
 * Handles SAP Business One data events for calendar template forms. Before add, update and delete,
 * it builds a calendar template document from the form's contents and cancels the event if the
 * document's check fails. After load and update, it writes the document back into the form. Each
 * handler creates a fresh document through UdoFactoryClass and calls LoadFromForm before any check
 * or LoadToForm call. The handlers share no fields; their only link is the form's "Load" user data
 * source, which is set to "0" before a load and "3" after an update.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;

    /// <summary>
    /// The attribute's form type string is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add with SetBubbleEvent(false) when LoadToFormBeforeAdd returns false or any
        /// step throws. The status bar then shows either the document's ErrorDescription or the
        /// exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form tempForm;
            API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The factory result is cast with "as", so a result that is not an
                // ICalendarTemplate becomes null. The next call then throws, and the catch cancels
                // the add.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

                // The document must be filled from the form first, so the before-add check sees
                // the values the user entered.
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Mirrors the add handler but calls LoadToFormBeforeUpdate. There is no finally block
        /// here: on success the form is left frozen, and on failure it is unfrozen explicitly.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Starts as null because reading CurrentForm is inside the try, so the catch must test
            // it before unfreezing.
            SAPbouiCOM.Form tempForm = null;
            API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                if (tempForm != null)
                    tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs after a successful update and reloads the form from a document built from the
        /// form's current contents. This handler never freezes the form; its Freeze(false) calls
        /// release the freeze that OnFormDataUpdateBefore leaves on its success path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Errors from Add are swallowed, so a form that already has the "Load" source
                    // carries on.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

                // Failures in the reload are reported but not rethrown, so the "Load" value below
                // is still set.
                try
                {
                    tempUdo.LoadFromForm(tempForm);
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets "Load" to "3" once the reload has run; OnFormDataLoadBefore resets it
                    // to "0". Any error here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch
                {
                }
            }
            catch (System.Exception ex)
            {
                // Unlike the before-handlers, this one does not cancel the event; it reports the
                // error and rethrows.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when the document, filled from the form, reports through CanDelete
        /// that it cannot be removed. Nothing is written back to the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Before each load, makes sure the form has a "Load" user data source holding "0".
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // If the source is missing, Item throws and the catch creates it (length 5
                    // here, against length 1 in OnFormDataUpdateAfter) before setting it. A
                    // failure inside the catch reaches the outer handler and is rethrown.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        /// <summary>
        /// After a record loads, it rebuilds the form through the document and then fixes the form
        /// mode. A form not in view mode is set to OK mode, which marks it as having no unsaved
        /// changes after LoadToForm has written its values. A form in view mode is set back to view
        /// mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

                    tempUdo.LoadFromForm(tempForm);
                    tempUdo.LoadToForm(tempForm);
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    else
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
                catch (System.Exception ex)
                {
                    // Errors in the reload are only reported, and the finally block still
                    // unfreezes the form. The outer catch covers failures before the form is
                    // obtained and rethrows them.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        /// <summary>
        /// The string comparison is exact and case-sensitive, so a form type that differs only in
        /// letter case is passed by.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_CalTemplate are handled; all others are passed
            // by.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
