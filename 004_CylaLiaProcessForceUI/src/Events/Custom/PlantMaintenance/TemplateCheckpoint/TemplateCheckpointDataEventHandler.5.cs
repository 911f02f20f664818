/*
 * Handles the add, update, delete and load data events of the template checkpoint form in the SAP
 * Business One UI. Each handler builds a plant maintenance template checkpoint document through
 * UdoFactoryClass, fills it from the form, and writes the results back to the form. The add,
 * update and delete Before handlers keep the form and document in TemporaryForm and TemporaryUdo
 * and freeze the form. The matching After handlers reuse those members, then thaw and release the
 * form. So a Before handler must run first, and the stored members are overwritten by the next
 * Before event. The load handler works only on local objects.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Documents.UserFields;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataEvents;
using CylaLia.Core.UI.Events.MenuEvents;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Creators;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.MasterFiles;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using BusinessObjectInfo = CylaLia.Core.UI.Events.PBusinessObjectInfo;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        { }

        /// <summary>
        /// Starts the add sequence by storing the form and a new document for OnFormDataAddAfter.
        /// On success the form stays frozen until that handler thaws it.
        /// </summary>
        public override void OnFormDataAddBefore(ref BusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A fresh document per event, so nothing from an earlier add carries over into this
            // one.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PLANT_MAINTENANCE_TEMPLATE_CHECKPOINT);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                // Runs after LoadToFormBeforeAdd, so the controls are set from the values the
                // document has just written back.
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (Exception e)
            {
                // On failure the add is cancelled with the exception message, and the form is
                // thawed and released here.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Uses the TemporaryUdo and TemporaryForm stored by OnFormDataAddBefore. ActionSuccess
        /// tells the document whether the add actually went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref BusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // Errors are only displayed, because the add has already been processed by this
                // point.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Thaws and releases whether AfterAdd succeeds or throws, ending the freeze begun
                // in OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same pattern as the add sequence, but it calls LoadToFormBeforeUpdate and does not reset
        /// the controls.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref BusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PLANT_MAINTENANCE_TEMPLATE_CHECKPOINT);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// After the update, the document's values are written back to the form. Then the form's
        /// "Load" user data source is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref BusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // The data source collections are COM objects and are released in the inner
                // finally, whichever branch runs.
                DataSource dataSources = TemporaryForm.DataSources;
                UserDataSources uds = dataSources.UserDataSources;

                try
                {
                    try
                    {
                        // Item throws when no "Load" source exists on the form, so control falls
                        // to the catch, which creates it.
                        var test = uds.Item("Load");
                        try
                        {
                            test.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(test);
                        }
                    }
                    catch
                    {
                        // Creates "Load" as a short number of size 5 and then sets the same "1",
                        // so the value ends up the same on both paths.
                        var test = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            test.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(test);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Vetoes the delete when the document reports that it cannot be deleted, or when loading
        /// from the form fails.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref BusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PLANT_MAINTENANCE_TEMPLATE_CHECKPOINT);
            // Records whether this handler vetoed the delete, which decides whether the form is
            // released here.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the message is translated with the document's Code
                // inserted as its argument.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", new object[] { TemporaryUdo.Code }));
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, delete always thaws here, because the After handler may
                // not run once the delete is vetoed. The form is released here when the delete is
                // vetoed, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Relies on the form and document kept by OnFormDataDeleteBefore when the delete was not
        /// vetoed.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref BusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // Releases the form that OnFormDataDeleteBefore kept when it did not veto the
                // delete.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works on local objects instead of TemporaryForm and TemporaryUdo, so it leaves any
        /// stored add, update or delete state alone.
        /// </summary>
        public override void OnFormDataLoadAfter(ref BusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint creator = UdoFactoryClass.CreateDocument("", ObjectTypes.PLANT_MAINTENANCE_TEMPLATE_CHECKPOINT);
            try
            {
                form.Freeze(true);
                (creator as UIUDOBean).LoadFromForm(form);
                (creator as UIUDOBean).LoadToFormAfterLoad(form);
                // Forms in any mode other than view are put into OK mode, so the freshly loaded
                // record is not treated as holding pending changes. View mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                TemplateCheckpointForm.SetControls(form, creator, false);
            }
            catch (Exception exp)
            {
                // Load errors are displayed only, with nothing cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(exp.Message, true, exp);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits every handler in this class to forms whose FormTypeEx is exactly
        /// "DORBEFEN_TempCheck". Any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref BusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
