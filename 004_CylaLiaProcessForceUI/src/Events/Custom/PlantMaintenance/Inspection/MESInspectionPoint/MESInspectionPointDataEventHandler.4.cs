/*
 * Runs the business rules of the MES inspection point form when SAP Business One raises form data
 * events for it. HandleEvent limits handling to forms of type "DORBEFEN_MESInspPoint". Each
 * non-empty handler freezes the form, creates an MES inspection point document from the UDO
 * factory, fills it from the form with LoadFromForm, and then runs a check or write-back for its
 * stage. Before-add, before-delete and before-update cancel the event through SetBubbleEvent when
 * that step fails. After-load can only report the error. Each of them unfreezes and releases the
 * form COM object in finally, so the form reference is not usable after the handler returns.
 */
using System;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before a record is added. If LoadToFormBeforeAdd returns false, the add is
        /// cancelled and the message includes the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes form values. The
                // finally block always undoes it, so the form cannot stay frozen after a failure.
                form.Freeze(true);
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint) as API.Documents.PlantMaintenance.Inspection.MESInspectionPoint.IMESInspectionPoint;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(document as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", document.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, and it is logged through ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Releasing the form in finally frees the COM reference on the success, cancel and
                // exception paths.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Left empty, so nothing extra happens after an add succeeds.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.PlantMaintenance.Inspection.MESInspectionPoint.IMESInspectionPoint document = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint) as API.Documents.PlantMaintenance.Inspection.MESInspectionPoint.IMESInspectionPoint;
                (document as API.Core.UIUDOBean).LoadFromForm(form);

                // A record that CanDelete refuses is never deleted. The user sees the message, and
                // the data sources below stay unchanged.
                if (!document.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // Only when deletion is allowed are the three user data sources cleared, so
                    // their values do not carry over once the record is gone.
                    DataSources dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource MICodeDS = userDataSources.Item("MICodeDS");
                    UserDataSource PointIdDS = userDataSources.Item("PointIdDS");
                    UserDataSource AspPntIdDS = userDataSources.Item("AspPntIdDS");
                    // Errors while clearing are swallowed, so a failed reset alone does not block
                    // the delete.
                    try
                    {
                        MICodeDS.ValueEx = "";
                        PointIdDS.ValueEx = "";
                        AspPntIdDS.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        // The COM objects are released in reverse order of how they were obtained,
                        // with children before the collections that returned them.
                        Memory.ReleaseComObject(AspPntIdDS);
                        Memory.ReleaseComObject(PointIdDS);
                        Memory.ReleaseComObject(MICodeDS);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint) as API.Documents.PlantMaintenance.Inspection.MESInspectionPoint.IMESInspectionPoint;
                (document as API.Core.UIUDOBean).LoadFromForm(form);

                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // If writing values back put the form into update mode, it is set to OK mode. A
                // freshly loaded record therefore does not show as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // An after-event cannot be cancelled, so the error is only shown in the status bar
                // and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact string comparison against the form type. Events from every other form skip
            // this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The document is created before the try block and kept untyped. It is cast to
            // UIUDOBean for each call.
            var document = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint);
            try
            {
                form.Freeze(true);
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (Exception ex)
            {
                // Any exception cancels the update, and the raw exception message is shown as it
                // is.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
