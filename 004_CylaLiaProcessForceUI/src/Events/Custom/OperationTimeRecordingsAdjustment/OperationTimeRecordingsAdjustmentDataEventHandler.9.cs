/*
 * Handles the data events of one SAP Business One form type by moving its values through an
 * operation time recording adjustment document. Each handler freezes the form, creates a new
 * document with UdoFactoryClass, copies the form into it with LoadFromForm, runs a check or
 * post-update step, and unfreezes the form in a finally block. No state is kept between events,
 * since every call builds its own document. In the before-events, failures become
 * SetBubbleEvent(false, message), and the outer catch blocks rethrow unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Localization;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Adding is refused on every call: the bubble event is set to false with no message, so no
        /// add from this form passes this handler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SetBubbleEvent(false);
            }
            catch { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch { throw; }
        }

        /// <summary>
        /// The update goes through only if LoadToFormBeforeUpdate returns true; otherwise the
        /// document's ErrorDescription is reported with a false bubble event.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    IOperationTimeRecordingAdjustment OTRAdjustment = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OOTRAdjustment);
                    (OTRAdjustment as UIUDOBean).LoadFromForm(oForm);
                    if (!(OTRAdjustment as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    {
                        SetBubbleEvent(false, (OTRAdjustment as IUDOBean).ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception from creating, loading or checking the document also stops the
                    // update, carrying the exception message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// The form is looked up by FormUID through the application here, while the other handlers
        /// use CurrentForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                // There is no catch here, so unlike the other handlers an exception propagates out
                // of this method after the form is unfrozen.
                try
                {
                    oForm.Freeze(true);
                    var OTRAdjustment = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OOTRAdjustment) as IOperationTimeRecordingAdjustment;
                    (OTRAdjustment as UDOBean).LoadFromForm(oForm);
                    (OTRAdjustment as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (OTRAdjustment as UIUDOBean).LoadToForm(oForm);
                    // The "Load" user data source may not exist yet; if Item throws, it is added
                    // as a short number of length 5 and then set to "1".
                    try { oForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                IOperationTimeRecordingAdjustment OTRAdjustment = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OOTRAdjustment);
                try
                {
                    oForm.Freeze(true);
                    (OTRAdjustment as UIUDOBean).LoadFromForm(oForm);
                    // Deletion is stopped with the document's ErrorDescription when CanDelete
                    // returns false; when it returns true the bubble event is left unchanged.
                    if (!(OTRAdjustment as IUDOBean).CanDelete())
                    {
                        SetBubbleEvent(false, (OTRAdjustment as IUDOBean).ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    // After a record loads, its values are read into a new document and written
                    // back to the form with LoadToForm.
                    IOperationTimeRecordingAdjustment OTRAdjustment = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OOTRAdjustment);
                    (OTRAdjustment as UIUDOBean).LoadFromForm(oForm);
                    (OTRAdjustment as UIUDOBean).LoadToForm(oForm);
                }
                catch (System.Exception ex)
                {
                    // An error here still calls SetBubbleEvent(false), even though the load has
                    // already happened.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_OperTRecAdj" are handled, matching the type in
                // EnableEvent.
                return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj"));
            }
            catch { throw; }
        }
    }
}
