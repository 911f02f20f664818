/*
 * Handles SAP Business One form data events (add, update, delete and load) for forms of type
 * DORBEFEN_Trade by moving data between the form and a Trade document made by UdoFactoryClass.
 * Each Before handler stores the current form and a new Trade document in the shared TemporaryForm
 * and TemporaryUdo fields, freezes the form and loads the document from it. The matching After
 * handler reports ActionSuccess to that same document, then unfreezes and releases the form, so it
 * relies on its Before handler having run first on this instance. Errors in Before handlers cancel
 * the action through SetBubbleEvent, and errors in After handlers are registered and displayed
 * instead of thrown. HandleEvent limits all of this to the one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    /// <summary>
    /// Class to handle Trade's events
    /// </summary>
    [EnableEvent(@"DORBEFEN_Trade")]
    [Log]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Method called for FormDataEvent-type event before add data.
        /// </summary>
        /// <param name="businessObjectInfo">FormDataEvent info structure.</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field because OnFormDataAddAfter unfreezes and releases this same
                // form, which stays frozen between the two calls.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is created for each add, so values from an earlier event on this
                // handler are not carried over.
                TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Trade);
                try
                {
                    // The form is unfrozen only in the catch below or in OnFormDataAddAfter.
                    // Values are read from the form into the document, and then the document
                    // writes back what it prepares before the add.
                    TemporaryForm.Freeze(true);
                    ((API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((API.Core.UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception e)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                    // message) cancels the add and shows the exception message.
                    TemporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (System.Exception)
            {
                // Failures outside the inner block, such as in the factory call, are rethrown
                // unchanged; the form has not been frozen at that point.
                throw;
            }
        }

        /// <summary>
        /// Method called for FormDataEvent-type event after successfull or unsuccessfull add data.
        /// </summary>
        /// <param name="businessObjectInfo">FormDataEvent info structure.</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document gets ActionSuccess whether the add succeeded or failed.
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                // The error is shown but not rethrown, so the finally block still runs.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Undoes the Freeze(true) from OnFormDataAddBefore and releases the COM reference
                // held in TemporaryForm.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Method called for FormDataEvent-type event before update data.
        /// </summary>
        /// <param name="businessObjectInfo">FormDataEvent info structure.</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same setup as the add path; OnFormDataUpdateAfter relies on these two fields.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Trade);
                try
                {
                    // The document writes back the values it prepares before the update instead of
                    // those for an add.
                    TemporaryForm.Freeze(true);
                    ((API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((API.Core.UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception e)
                {
                    // The update is cancelled with the exception message, and the form is unfrozen
                    // and released because OnFormDataUpdateAfter is not counted on to do it.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method called for FormDataEvent-type event after successfull or unsuccessfull update data.
        /// </summary>
        /// <param name="businessObjectInfo">FormDataEvent info structure.</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                // When the update failed, the method returns early, and the finally block still
                // unfreezes and releases the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                // The collections are held in locals so that each COM object can be released in
                // the finally block below.
                SAPbouiCOM.DataSource dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no user data source named Load, and the
                        // catch below then creates it.
                        SAPbouiCOM.UserDataSource dataSource = userDataSources.Item("Load");
                        try
                        {
                            // The data source is released in the finally block whether or not the
                            // write succeeds.
                            dataSource.ValueEx = "2";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                    catch
                    {
                        // Added as a short number of size 5, so both paths end with Load set to 2.
                        SAPbouiCOM.UserDataSource dataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dataSource.ValueEx = "2";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                finally
                {
                    // Released in the reverse order of retrieval, after any inner data source has
                    // been released.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Method called for FormDataEvent-type event before delete data.
        /// </summary>
        /// <param name="businessObjectInfo">FormDataEvent info structure.</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Delete uses the same shared fields so that OnFormDataDeleteAfter can reach the
                // document and the form.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    ((API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                    // LoadFromForm is called here without the second argument. A document that
                    // refuses deletion cancels the event with a translated message that includes
                    // its Code.
                    if (!TemporaryUdo.CanDelete())
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
                catch (System.Exception e)
                {
                    // Any exception while loading or checking also cancels the delete.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here at once, whatever the
                    // outcome.
                    TemporaryForm.Freeze(false);
                    // The form is released only when the delete was cancelled; otherwise it stays
                    // in TemporaryForm for OnFormDataDeleteAfter to release.
                    if (!GetBubbleEvent())
                        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method called for FormDataEvent-type event after successfull or unsuccessfull delete data.
        /// </summary>
        /// <param name="businessObjectInfo">FormDataEvent info structure.</param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                // The error is shown but not rethrown, so the form is still unfrozen and released
                // below.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Method called for FormDataEvent-type event after load data.
        /// </summary>
        /// <param name="businessObjectInfo">FormDataEvent info structure.</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Load has no After counterpart, so locals are used instead of the shared fields,
                // and both are dealt with in the finally block.
                var form = businessObjectInfo.CurrentForm;
                API.Documents.PlantMaintenance.Trade.ITrade udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Trade);
                try
                {
                    form.Freeze(true);
                    ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                    ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
                    // Any mode other than view mode is set to OK mode after the document has
                    // written its values back.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception e)
                {
                    // Load errors are displayed rather than cancelling, since the data has already
                    // been loaded.
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method called before event run to determine whether one should run the event or not.
        /// </summary>
        /// <param name="businessObjectInfo">Event info structure.</param>
        /// <returns>True if the event should be run otherwise false should be returned.</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only an exact, case-sensitive match of FormTypeEx with DORBEFEN_Trade lets the
                // other handlers run.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
