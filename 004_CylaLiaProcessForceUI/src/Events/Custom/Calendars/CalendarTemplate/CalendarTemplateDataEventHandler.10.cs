/*
 * Checks and syncs a calendar template form with its business object around SAP Business One data
 * events. Before add, update and delete, each handler gets a fresh ICalendarTemplate from the
 * factory, fills it from the form and asks it to approve the action. When it refuses, the handler
 * shows the object's error description and cancels the event. The update pair shares the tempForm
 * and tempUdo fields: the before handler assigns them and leaves the form frozen on success, and
 * the after handler reuses that same object to write values back and unfreeze, so it depends on
 * the before handler having run. The load handlers reset a "Load" user data source, then rebuild
 * the form from a new object.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new record is saved; LoadToFormBeforeAdd checks the object and may change
        /// the form, and a false result blocks the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Taken outside the try so the finally block can unfreeze the form on every path.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // Created with an empty key; all of its content comes from the form on the next
                // line.
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError"
                        , tempUdo.ErrorDescription
                        );
                    tempForm.Freeze(false);
                    // Stops the pending add, so the record is not written.
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // Any exception also cancels the add instead of letting it go ahead.
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because OnFormDataUpdateAfter reads this
                // same form and object after the save.
                tempForm = businessObjectInfo.CurrentForm;
                // There is no finally here: on success the form stays frozen until
                // OnFormDataUpdateAfter unfreezes it, and only the failure paths unfreeze now.
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError"
                        , tempUdo.ErrorDescription
                        );
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo left by OnFormDataUpdateBefore to write the object's
        /// values back into the form after the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add throws when the source already exists, and that error is ignored so the
                    // existing source is kept.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }

                try
                {
                    // Set to "3" only after LoadToForm has run; any failure here is swallowed.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";

                }
                catch { }

            }
            catch (System.Exception)
            {
                // Rethrows the exception unchanged, keeping its original stack trace.
                throw;
            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike add and update, delete only asks CanDelete and writes nothing back to the
                // form.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError"
                        , tempUdo.ErrorDescription
                        );
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Item throws when no "Load" source exists yet; the catch then creates it and
                    // sets the same "0", so afterwards the source exists and holds "0".
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // A new object is built from the form just loaded and written straight back,
                    // so it can fill or recompute form fields from the stored data.
                    var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalTemplate) as ICalendarTemplate;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    // Whatever mode LoadToForm left, the form ends in OK mode unless it is in view
                    // mode: fm_UPDATE_MODE becomes fm_OK_MODE, while fm_VIEW_MODE stays.
                    tempForm.Mode = tempForm.Mode == BoFormMode.fm_VIEW_MODE ? BoFormMode.fm_VIEW_MODE : BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception e)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An ordinal, case-sensitive match, so only forms whose FormTypeEx is exactly this
            // string are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
