/*
 * Handles SAP Business One data events for the template checkpoint form, moving values between the
 * form and a template checkpoint document object around add, update, delete and load. Each Before
 * handler stores the current form and a new document in TemporaryForm and TemporaryUdo and loads
 * the document from the form. The matching After handler reuses that same pair, passes on the
 * outcome, then unfreezes and releases the form. Before handlers cancel the action with
 * SetBubbleEvent(false, message) on failure, while After handlers only display errors through
 * ExceptionHandler. Load uses its own local form and document, so it never touches the shared
 * pair.
 */
using CylaLia.Core.DI.Interfaces;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// Ties the handler to TemplateCheckpointForm.FormTypeEx, the same form type HandleEvent
    /// compares against.
    /// </summary>
    [EnableEvent(TemplateCheckpointForm.FormTypeEx)]
    class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exceptions from getting the form or creating the document fall outside the inner
            // catch and reach the caller unchanged.
            try
            {
                // The form and document kept here stay in use until OnFormDataAddAfter, which
                // unfreezes and releases the form; on success this method leaves the form frozen.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptTemplateCheckpoint);
                try
                {
                    // The freeze comes first so the loads and control updates below are not
                    // redrawn one by one. On any failure the catch unfreezes and releases the form
                    // here and cancels the add with the exception text as the message.
                    TemporaryForm.Freeze(true);
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(TemporaryForm, true);
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeAdd(TemporaryForm);
                    // Once the document has written its pre-add values back into the form, the
                    // form's controls are set from that document.
                    TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
                }
                catch (System.Exception exc)
                {
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseComObject();
                    SetBubbleEvent(false, exc.Message);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterAdd receives whether the add succeeded. An exception it throws is displayed
                // and logged rather than rethrown.
                try
                {
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    // Runs in finally so the freeze started in OnFormDataAddBefore always ends and
                    // the stored form is released, whatever AfterAdd did.
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseComObject();
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses the same pairing as add: OnFormDataUpdateAfter finishes with this form and
                // document. Only a failure here releases the form early and cancels the update.
                // Unlike add, no control setup follows the loads.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptTemplateCheckpoint);

                try
                {
                    TemporaryForm.Freeze(true);
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(TemporaryForm, true);
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception exc)
                {
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseComObject();
                    SetBubbleEvent(false, exc.Message);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(TemporaryForm);

                    // After the document is reloaded into the form, the user data source named
                    // Load is set to 1.
                    DataSource dataSource = TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {
                        // Item throws when no data source with that name exists yet. The catch
                        // then creates it as a short number of size 5 and sets the same value, so
                        // both paths end with Load equal to 1.
                        UserDataSource UDS = userDataSources.Item("Load");
                        try
                        {
                            UDS.ValueEx = "1";
                        }
                        finally
                        {
                            UDS.ReleaseComObject();
                        }
                    }
                    catch
                    {
                        UserDataSource UDS = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            UDS.ValueEx = "1";
                        }
                        finally
                        {
                            UDS.ReleaseComObject();
                        }
                    }
                    finally
                    {
                        // Both COM wrappers are released in finally, whichever path set the value.
                        userDataSources.ReleaseComObject();
                        dataSource.ReleaseComObject();
                    }

                }
                catch (System.Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseComObject();
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptTemplateCheckpoint);
                // Records whether the delete was refused. Only then is the form released here;
                // otherwise it stays stored for OnFormDataDeleteAfter to release.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(TemporaryForm);
                    // CanDelete decides on the loaded document. A false result cancels the delete
                    // with a translated message that includes the document's Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (System.Exception exc)
                {
                    cancelled = true;
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here on every path, so it is not
                    // left frozen between the Before and After delete events.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        TemporaryForm.ReleaseComObject();
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    // Releases the form kept from OnFormDataDeleteBefore; Freeze(false) repeats
                    // the unfreeze already done there.
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseComObject();
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses locals instead of TemporaryForm and TemporaryUdo, so loading a record does
                // not overwrite a pair stored by a Before handler.
                Form form = businessObjectInfo.CurrentForm;
                ITemplateCheckpoint udo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptTemplateCheckpoint);
                try
                {
                    form.Freeze(true);
                    ((udo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                    ((udo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormAfterLoad(form);
                    // Any mode other than view mode, for example update mode, is switched to OK
                    // mode; view mode is kept as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    TemplateCheckpointForm.SetControls(form, udo, false);
                }
                catch (System.Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    // The form is unfrozen and released on every path. Errors from the load are
                    // only displayed, not rethrown.
                    form.Freeze(false);
                    form.ReleaseComObject();
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for events whose form type equals
                // TemplateCheckpointForm.FormTypeEx, and false for every other form type.
                return (businessObjectInfo.FormTypeEx == TemplateCheckpointForm.FormTypeEx);
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }
    }
}
