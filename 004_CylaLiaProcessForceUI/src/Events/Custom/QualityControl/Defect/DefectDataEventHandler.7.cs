/*
 * Handles data events on Defect forms. Before an add, update or delete, each handler builds a new
 * Defect object, fills it from the form and lets it validate or adjust the form; if that fails, it
 * refuses the event with a translated message. After an add, and before an approved delete, it
 * empties four user data sources. Update is split across two handlers that share the tempForm and
 * tempUdo fields, so the After handler depends on the Before handler having stored them. Most
 * handlers freeze the form while they work and release the COM references they obtained in finally
 * blocks.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler : ApplicationDataEvent
    {


        /// <summary>
        /// A false result from LoadToFormBeforeAdd cancels the add and shows the object's
        /// ErrorDescription. Any exception also cancels it, using the exception message, and is
        /// registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Redraw is suspended while the object reads and writes the form. The finally
                // unfreezes the form on every path, including the early return.
                form.Freeze(true);
                {
                    IDefect udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                    ((UIUDOBean)udo).LoadFromForm(form, true);

                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    {
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                        // Returning here still runs the finally, so the form is unfrozen and
                        // released.
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form reference from businessObjectInfo is released here and must not be used
                // afterwards in this call.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Once the add has succeeded, the four user data sources are set to empty strings. They
        /// are fetched before the try, so the finally can release each of them.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var DfGrCodDs = userDataSources.Item("DfGrCodDs");
            var DfGrNamDs = userDataSources.Item("DfGrNamDs");
            var DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
            var DfUseDs = userDataSources.Item("DfUseDs");
            try
            {
                form.Freeze(true);
                DfGrCodDs.ValueEx = "";
                DfGrNamDs.ValueEx = "";
                DfGrRmkDs.ValueEx = "";
                DfUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // References are released in reverse order of acquisition: the items first, then
                // the collections that produced them, then the form.
                Memory.ReleaseComObject(DfUseDs);
                Memory.ReleaseComObject(DfGrRmkDs);
                Memory.ReleaseComObject(DfGrNamDs);
                Memory.ReleaseComObject(DfGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Validation works the same way as for an add, but goes through LoadToFormBeforeUpdate. On
        /// refusal or exception, tempForm is released here. On success, tempForm and tempUdo are
        /// left for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    // The form and object are kept in fields, released only on refusal, because
                    // OnFormDataUpdateAfter reloads the form from this same object; the After
                    // handler relies on this Before handler having run first.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                    }
                    return;

                }
                catch (Exception exc)
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    Memory.ReleaseComObject(tempForm);
                }
                return;
            }
        }

        /// <summary>
        /// Writes the state held by tempUdo back into tempForm after the update. Failures can only
        /// be reported on the status bar at this point, not by refusing the event. tempForm is
        /// released in the finally in both cases.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) appears in both branches because the finally does not unfreeze;
                // an exception thrown by LoadToForm must still unfreeze the form.
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// The Defect object built from the form decides through CanDelete whether deletion is
        /// allowed. A refusal uses a message with no detail. An allowed delete empties the four
        /// user data sources before the delete continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefect udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var DfGrCodDs = userDataSources.Item("DfGrCodDs");
                    var DfGrNamDs = userDataSources.Item("DfGrNamDs");
                    var DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
                    var DfUseDs = userDataSources.Item("DfUseDs");
                    // The inner finally releases the data-source references even if a ValueEx
                    // setter throws. The outer catch then refuses the delete with the exception
                    // message.
                    try
                    {
                        DfGrCodDs.ValueEx = "";
                        DfGrNamDs.ValueEx = "";
                        DfGrRmkDs.ValueEx = "";
                        DfUseDs.ValueEx = "";

                    }
                    finally
                    {
                        Memory.ReleaseComObject(DfUseDs);
                        Memory.ReleaseComObject(DfGrRmkDs);
                        Memory.ReleaseComObject(DfGrNamDs);
                        Memory.ReleaseComObject(DfGrCodDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }

            }
            catch (Exception exc)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The object is loaded from the form, and LoadToFormAfterLoad then writes its derived
        /// state back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                {


                    IDefect udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                    ((UIUDOBean)udo).LoadFromForm(form, true);
                    ((UIUDOBean)udo).LoadToFormAfterLoad(form);

                    // In SAP Business One, writing field values can switch a form into update
                    // mode. Resetting to OK mode keeps the freshly loaded record shown as
                    // unchanged, while a form in view mode keeps its mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // An after-load event cannot be refused, so errors here are only shown on the
                // status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Defect reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }

    }
}
