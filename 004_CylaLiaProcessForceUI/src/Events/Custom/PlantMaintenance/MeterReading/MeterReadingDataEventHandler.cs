/*
 * Handles data events for meter reading forms. For add, update and delete, the Before handler
 * stores the form and a new meter reading document, built by the factory and filled from the form,
 * in the inherited TemporaryForm and TemporaryUdo fields. The matching After handler reads those
 * fields to call AfterAdd, AfterUpdate or AfterDelete with the action's success flag, then
 * unfreezes and releases the form. Each After handler therefore depends on its Before handler
 * having run first. The load handler uses only local variables.
 */
#region Using

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

#pragma warning disable SA1636
#pragma warning disable SA1633
#pragma warning disable SA1612

#endregion Using

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in the shared field because OnFormDataAddAfter unfreezes and releases this same
            // form.
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

            try
            {
                // On success the form stays frozen until OnFormDataAddAfter unfreezes it, so it
                // remains frozen across the whole add.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception e)
            {
                // On failure the form is unfrozen and released here, and the bubble flag is
                // cleared with the exception message.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e1)
            {
                // Errors from AfterAdd are displayed, not rethrown, and the finally block still
                // ends the freeze started in OnFormDataAddBefore.
                ExceptionHandler.RegisterErrorAndDisplay(e1.Message, true, e1);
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

            TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            try
            {
                // As with add, a successful load leaves the form frozen until
                // OnFormDataUpdateAfter runs.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception e)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                this.SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                // After the document is written back to the form, the user data source "Load" is
                // set to "3". Every COM object obtained on the way is released.
                var x = TemporaryForm.DataSources;
                var y = x.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" source exists, and the catch below handles
                        // that case.
                        var udsLoad = y.Item("Load");
                        try
                        {
                            udsLoad.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsLoad);
                        }
                    }
                    catch
                    {
                        // Creates the missing source as a short number of size 5, then sets the
                        // same value.
                        var udsLoad = y.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            udsLoad.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsLoad);
                        }
                    }
                }
                finally
                {
                    // The data source collections are released in reverse order of retrieval.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(y);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(x);
                }
            }
            catch (System.Exception ex1)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex1.Message, true, ex1);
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

            TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            // Tracks whether the delete was refused or failed. Only then is the form released
            // here, because after a successful check OnFormDataDeleteAfter still uses
            // TemporaryForm.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the document's ErrorDescription becomes the bubble
                // message.
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, ((CylaLia.ProcessForce.API.Core.IUDOBean)TemporaryUdo).ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here on every path.
                // OnFormDataDeleteAfter calls Freeze(false) again on the stored form.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // As in the other After handlers, errors are displayed and the finally block still
                // releases the stored form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Locals are used instead of the shared fields because the work for a load happens
            // entirely within this handler.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            IMeterReading uDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

            try
            {
                form.Freeze(true);
                (uDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (uDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Control setup runs after the document's values are written to the form, so it
                // works from the loaded data.
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, uDO);

                // View mode is kept as is, and any other mode is set to OK mode after loading.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form is released on every path, including after a displayed error.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_MeterRead" are passed to this handler, matching the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match on FormTypeEx.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
