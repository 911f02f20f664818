/*
 * Handles the data events of inspection reading forms in the SAP Business One UI by passing each
 * add, update, delete and load through an inspection reading document created by UdoFactoryClass.
 * Each Before handler stores the form and a new document in TemporaryForm and TemporaryUdo,
 * freezes the form, and loads the form's values into the document. The matching After handler
 * reuses those two fields, reports the outcome through ActionSuccess, then unfreezes and releases
 * the form. Before and After calls must therefore come in pairs for the same form, since each
 * After handler reads whatever the last Before handler stored. Failures in Before handlers cancel
 * the action through SetBubbleEvent, while failures in After and load handlers are registered and
 * displayed instead.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {

        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are kept in fields because OnFormDataAddAfter needs the same
            // objects once the add has run.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspection_Reading);
            try
            {
                // The form stays frozen from here until OnFormDataAddAfter or the catch below
                // unfreezes it, so screen updates are held back for the whole add.
                TemporaryForm.Freeze(true);
                // The document first reads the form's current values, then LoadToFormBeforeAdd
                // writes its prepared values back to the form before the record is stored.
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // On failure the form is unfrozen and released here, and false is bubbled with the
                // error message so the add is cancelled.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
                return;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess tells the document whether the add succeeded, so AfterAdd runs for
                // both outcomes.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezes and releases the form held since OnFormDataAddBefore, even when
                // AfterAdd throws.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same pattern as the add: the fields are shared with OnFormDataUpdateAfter, and the
            // form stays frozen until then.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspection_Reading);

            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
                return;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // After the update the document's values are written back into the form, then the
                // user data source "Load" is set to 3.
                TemporaryUdo.LoadToForm(TemporaryForm);
                SAPbouiCOM.DataSources DataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources UserDataSources = DataSource.UserDataSources;

                try
                {
                    // Item throws when no "Load" data source exists; the outer catch then adds it
                    // as a short number of size 5 and sets the same value, so either path ends
                    // with "Load" holding 3.
                    SAPbouiCOM.UserDataSource UserDataSource = UserDataSources.Item("Load");
                    try
                    {
                        UserDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                    }
                }
                catch
                {
                    SAPbouiCOM.UserDataSource UserDataSource = UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        UserDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                    }
                }
                finally
                {
                    // The data source collections are released whether the item was found or
                    // added.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSource);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

            }
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspection_Reading);
            // Decides whether the form is released here; when the delete goes ahead, the form
            // stays held for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with the document's
                // ErrorDescription as the message.
                if (!(TemporaryUdo.CanDelete()))
                {
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    cancelled = true;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                cancelled = true;
                // The return still runs the finally block, which unfreezes the form and, since
                // cancelled is true, releases it.
                return;
            }
            finally
            {
                // Unlike add and update, the form is unfrozen before the delete proceeds, whatever
                // the outcome.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is released here after a delete that was not cancelled in
                // OnFormDataDeleteBefore.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load uses local variables rather than the shared fields, because no After step
            // follows it.
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.IInspectionReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspection_Reading);
            try
            {
                Form.Freeze(true);
                udo.LoadFromForm(Form);
                // After the document takes the loaded values, LoadToFormAfterLoad writes its
                // values back and UISetFormControls sets the form's controls from the document.
                udo.LoadToFormAfterLoad(Form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(Form, udo);
                // Any mode other than view mode becomes OK mode, so the form shows no pending
                // changes after values are written back during the load.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    Form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms of type "DORBEFEN_InspRead", the same type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
