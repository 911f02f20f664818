/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_MESInspPoint" by building
 * a fresh MES inspection point document from UdoFactoryClass for each event. The add, delete, load
 * and update handlers freeze the form and copy its values into that document with LoadFromForm.
 * The document then validates or writes values back to the form. Afterwards the handlers unfreeze
 * the form and release the COM form reference. The before-event handlers cancel the action through
 * SetBubbleEvent(false, ...), while the load handler can only report errors on the status bar.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.UI.Events.Forms;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Translations;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using CylaLia.Core.DI.Tools;

    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler() { }

        /// <summary>
        /// Before an add, the document loaded from the form gets the final say. If
        /// LoadToFormBeforeAdd returns false, the add is cancelled with the document's
        /// ErrorDescription. Any exception also cancels the add and is registered with
        /// ExceptionHandler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint newObject = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMESInspectionPoint) as IMESInspectionPoint;
                (newObject as UIUDOBean).LoadFromForm(form, true);

                if (!(newObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", newObject.ErrorDescription));
                    return;
                }

            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This finally block also runs after the early return above, so the form is
                // unfrozen and released on every path.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //no standard cations now
        }

        /// <summary>
        /// A delete is refused with a translated message when the document built from the form
        /// reports CanDelete() false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint newObject = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMESInspectionPoint);
                (newObject as UIUDOBean).LoadFromForm(form, true);
                if (!newObject.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // Once deletion is allowed, the three user data sources are cleared. The empty
                // catch below means a failure while clearing never blocks the delete.
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var MICodeDS = userDataSources.Item("MICodeDS");
                var PointIdDS = userDataSources.Item("PointIdDS");
                var AspPntIdDS = userDataSources.Item("AspPntIdDS");
                try
                {
                    MICodeDS.ValueEx = "";
                    PointIdDS.ValueEx = "";
                    AspPntIdDS.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    // The COM objects are released in reverse order of retrieval, inside finally
                    // so they are freed even if clearing throws.
                    Memory.ReleaseComObject(AspPntIdDS);
                    Memory.ReleaseComObject(PointIdDS);
                    Memory.ReleaseComObject(MICodeDS);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad lets the document write its own values into
        /// the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint newObject = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMESInspectionPoint);
                (newObject as UIUDOBean).LoadFromForm(form, true);
                (newObject as UIUDOBean).LoadToFormAfterLoad(form);
                // If the form is in update mode at this point, it is reset to OK mode, so a
                // freshly loaded record is not shown as edited.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception ex)
            {
                // A load cannot be cancelled, so errors only go to the status bar and the error
                // register.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Matches only this exact, case-sensitive form type; events from other forms are ignored
        /// by this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // The document is created outside the try, so an exception from the factory here is
            // not caught by this handler.
            IMESInspectionPoint newObject = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMESInspectionPoint) as IMESInspectionPoint;
            try
            {
                form.Freeze(true);
                (newObject as UIUDOBean).LoadFromForm(form, true);
                (newObject as UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (System.Exception ex)
            {
                // The update is cancelled with the raw exception text. Unlike add and delete, the
                // message is not translated and the error is not registered.
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
