/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_IgdClTp" by passing the
 * form's contents through an ingredient classification business object that the factory creates
 * for ObjectTypes.DORBEFEN_OWIPROD. Before add, update and delete, the object is filled from the
 * form and asked whether the action may go ahead; a refusal or an exception shows a status-bar
 * error and cancels the event. After a load, the object is read from the form and written back,
 * and the form is put into OK mode. Update spans two events: the before-handler stores the form
 * and object in the tempForm and tempUdo fields, and the after-handler reuses them, so it depends
 * on the before-handler having run first for the same form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    using global::CylaLia.ProcessForce.API.Core;
    using global::CylaLia.ProcessForce.API.Core.Factory;
    using global::CylaLia.ProcessForce.API.Documents.Ingredients;
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.Core.UI.Tools;

    /// <summary>
    ///     Dodaje obsługę zdarzeń dla formularza Klasyfikacja Produktów Wiodących na Surowcu.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="IngredientClassificationFormDataEventHandler" /> class.
        /// </summary>
        public IngredientClassificationFormDataEventHandler()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Block - Form before Add Event. If form mode etc. has been changed in interface, it should be also set in businessObject.CurrentForm
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The outer catch only rethrows, so errors that escape the inner block reach the
            // caller unchanged; the inner catch is where failures are reported and the add is
            // cancelled.
            try
            {

                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form repainting while the business object reads and
                    // writes it; the finally block unfreezes the form whether validation passes,
                    // fails or throws.
                    form.Freeze(true);

                    // A fresh object is created for each event, so nothing carries over from
                    // earlier adds; the first factory argument is passed as an empty string.
                    IIngredientClassificationType udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWIPROD) as IIngredientClassificationType;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadFromForm copies the form's current values into the object, and
                    // LoadToFormBeforeAdd then returns false when the add must not go ahead,
                    // leaving the reason in ErrorDescription for the message below.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);

                        // Setting the bubble event to false stops SAP from carrying out the add,
                        // so the record is not written.
                        this.SetBubbleEvent(false);


                    }
                }
                catch (System.Exception ex)
                {
                    // An exception also cancels the add, so the record is only written when
                    // validation finishes and returns true; RegisterError logs the message
                    // together with the exception.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///     Event handler for FORM_DATA_ADD Event. After form mode change to OK
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after an add; the try/catch only rethrows.
            try
            {


            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///     Event handler for FORM_DATA_UPDATE Event. Before updataing data source.
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and object are kept in fields rather than locals because
                    // OnFormDataUpdateAfter needs the same instances once SAP has saved the data.
                    // Unlike add and delete, the form is not frozen here.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWIPROD) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Same pattern as the add check: the object is filled from the form, and a
                    // false result from LoadToFormBeforeUpdate blocks the update with the reason
                    // from ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);

                        this.SetBubbleEvent(false);

                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // Any exception during the check cancels the update as well, so a half-checked
                    // record is not saved.
                    this.SetBubbleEvent(false);

                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///     Event handler for FORM_DATA_UPDATE Event. After updataing data source.
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    try
                    {
                        // The "Load" user data source is added on every update; when it already
                        // exists on the form, Add throws and the empty catch ignores it, so the
                        // source is effectively created once per form.
                        tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch (System.Exception)
                    {
                    }

                    try
                    {
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);
                        // The form is unfrozen on both the success path and the error path. A
                        // failure while writing back is only reported and logged, because the data
                        // has already been saved at this point.
                        tempForm.Freeze(false);
                    }
                    catch (System.Exception ex)
                    {
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                    try
                    {
                        // Setting "Load" to "1" after the write-back marks that the form has been
                        // refreshed; a failure here is ignored.
                        tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch (System.Exception)
                    {
                    }
                }
                catch (System.Exception)
                {
                    // These nested catches only rethrow, so an exception from this handler reaches
                    // the caller as it is.
                    throw;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///     Block - Form before Delete Event. If form mode etc. has been changed in interface, it should be also set in businessObject.CurrentForm
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the object reads it and runs its delete check;
                    // the finally block unfreezes it on every path.
                    form.Freeze(true);

                    IIngredientClassificationType udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWIPROD) as IIngredientClassificationType;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the record may be removed; when it returns false,
                    // the error text comes from ErrorDescription and the delete is cancelled.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);

                        this.SetBubbleEvent(false);

                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // An exception during the check cancels the delete too, so a record is only
                    // removed after CanDelete returns true.
                    this.SetBubbleEvent(false);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///     Event handler for FORM_DATA_DELETE Event. After deleting data.
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after a delete; the handler only rethrows.
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///     Event handler for FORM_DATA_LOAD Event. Before updataing data source.
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs before a load; the handler only rethrows.
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///     Event handler for FORM_DATA_LOAD Event. After updataing data source.
        /// </summary>
        /// <param name="businessObjectInfo">
        ///     keeps information about form
        /// </param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // The object is filled from the freshly loaded form and then written back to
                    // it, so whatever LoadToForm sets up from the object's data appears on every
                    // loaded record.
                    IIngredientClassificationType udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWIPROD) as IIngredientClassificationType;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Writing values into a form in OK mode switches it to update mode in SAP, so
                    // the mode is set back to OK to show the loaded record as unchanged; view mode
                    // is left alone so a read-only form stays read-only.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }

                }
                catch (System.Exception ex)
                {
                    // A load error is only shown and logged; after-events are not cancelled here,
                    // so the record stays loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// The event is handled only when the form type exactly matches "DORBEFEN_IgdClTp", the
        /// same ID as in the EnableEvent attribute; the string comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
