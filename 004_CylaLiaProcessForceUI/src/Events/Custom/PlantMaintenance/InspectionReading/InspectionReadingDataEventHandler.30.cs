/*
 * Runs the inspection reading document's logic around the form's data events. Before an add,
 * update or delete, it freezes the form, creates a new inspection reading document from the
 * factory, and loads the form into it. The document then prepares the form or decides whether the
 * delete may go ahead. The form and document are kept in TemporaryForm and TemporaryUdo so the
 * matching after handler can pass ActionSuccess to the same document. That after handler then
 * unfreezes and releases the form, so each before event is expected to be followed by its after
 * event. After a load, a local document refreshes the controls and the form mode, and HandleEvent
 * limits all of this to forms of type "DORBEFEN_InspRead".
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These values are stored in shared members rather than locals because
            // OnFormDataAddAfter reads them later.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);
            try
            {
                // On success the form stays frozen and unreleased until the after handler. On
                // failure the catch unfreezes and releases it at once, and SetBubbleEvent(false,
                // ...) cancels the add with the exception message.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception Ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd is called whether or not the add succeeded, with ActionSuccess telling it
            // which. The finally unfreezes and releases the form even if AfterAdd throws.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);
            try
            {
                // This follows the add path: the form stays frozen for OnFormDataUpdateAfter
                // unless loading fails, in which case the update is cancelled.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception Ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the document is written back to the form, the user data source "Load" is
                // set to "3". The data source collections are released in the finally even if
                // setting the value fails.
                var DS = TemporaryForm.DataSources;
                var UDS = DS.UserDataSources;
                try
                {
                    // Item throws when no "Load" source exists yet. The catch then adds one as a
                    // short number of length 5 and sets the same value, so both paths end with
                    // "3".
                    var Load = UDS.Item("Load");
                    try
                    {
                        Load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Load);
                    }
                }
                catch
                {
                    var Load = UDS.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        Load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Load);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DS);
                }
            }
            catch (System.Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);
            // This flag records whether the delete was refused. Only in that case is the form
            // released here; otherwise OnFormDataDeleteAfter releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // CanDelete lets the document refuse the delete, and its ErrorDescription becomes
                // the message shown when the event is cancelled.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    cancelled = true;
                }
            }
            catch (System.Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
                cancelled = true;
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here whether or not the delete goes
                // ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                // This runs after DeleteBefore has already unfrozen the form, and it still
                // releases the form stored there.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            // A local form and document are used instead of the shared members because no later
            // handler needs them.
            IInspectionReading UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);
            try
            {
                Form.Freeze(true);
                (UDO as UIUDOBean).LoadFromForm(Form);
                (UDO as UIUDOBean).LoadToFormAfterLoad(Form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(Form, UDO);
                // A form in view mode is left as it is; any other mode becomes OK mode once the
                // loaded data is on the form.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This matches the form type named in the EnableEvent attribute, so other forms' data
            // events are not handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
