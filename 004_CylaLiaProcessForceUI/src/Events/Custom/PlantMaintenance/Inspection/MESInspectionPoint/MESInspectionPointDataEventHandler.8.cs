/*
 * Handles the data events of the MES inspection point form: before add, update and delete, and
 * after load. Each handler freezes the form, builds the inspection point document from the factory
 * using the form's type, and fills the document from the form. The document then checks or adjusts
 * the form. Setting BubbleEvent to false stops the pending add, update or delete when a check
 * fails or an exception is thrown, and a status-bar message is shown. Every handler unfreezes the
 * form and releases its COM reference in a finally block, so the form object is not usable after
 * the handler returns.
 */
using System.Windows.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// The event name here is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    [Log]
    class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Runs before a new record is saved. LoadToFormBeforeAdd returning false rejects the add,
        /// and the document's ErrorDescription becomes part of the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items. The finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                IMESInspectionPoint document = UdoFactoryClass.CreateDocument(businessObjectInfo.GetFormTypeEx(), businessObjectInfo.FormType) as IMESInspectionPoint;
                (document as UIUDOBean).LoadFromForm(form);
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    BubbleEvent = false;
                    SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", document.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                BubbleEvent = false;
                SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The error is both shown to the user and registered with the exception handler.
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// No work is done once an add has completed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        /// <summary>
        /// Runs before a record is deleted. CanDelete on the document loaded from the form decides
        /// whether the delete may go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IMESInspectionPoint document = UdoFactoryClass.CreateDocument(businessObjectInfo.GetFormTypeEx(), businessObjectInfo.FormType);
                (document as UIUDOBean).LoadFromForm(form);

                if (!document.CanDelete())
                {
                    BubbleEvent = false;
                    SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // Before the delete proceeds, three user data sources on the form are cleared.
                    // Each COM object obtained along the way is released in the finally block,
                    // innermost first.
                    var dbs = form.DataSources;
                    var uds = dbs.UserDataSources;
                    var medstalk = uds.Item("MICodeDS");
                    var pointIdDS = uds.Item("PointIdDS");
                    var aspPntIdDS = uds.Item("AspPntIdDS");

                    // Any failure while clearing these values is swallowed, so it does not block
                    // the delete.
                    try
                    {
                        medstalk.ValueEx = "";
                        pointIdDS.ValueEx = "";
                        aspPntIdDS.ValueEx = "";

                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(aspPntIdDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pointIdDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(medstalk);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbs);
                    }
                }
            }
            catch (System.Exception e)
            {
                BubbleEvent = false;
                SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document writes its derived values back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IMESInspectionPoint document = UdoFactoryClass.CreateDocument(businessObjectInfo.GetFormTypeEx(), businessObjectInfo.FormType);
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToFormAfterLoad(form);

                // If those writes left the form in update mode, it is put back into OK mode, so
                // the freshly loaded record is not shown as edited.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }


            }
            catch (System.Exception e)
            {
                // A load error is only reported and registered. Unlike the before-handlers,
                // BubbleEvent is not changed here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);   
            }
        }

        /// <summary>
        /// Returns true only for this form type. For example, a FormTypeEx of
        /// "DORBEFEN_MESInspPoint" gives true, and any other value gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        /// <summary>
        /// Runs before an edited record is saved. LoadToFormBeforeUpdate lets the document adjust
        /// the form. Any exception stops the update and shows the raw exception message, without a
        /// translation.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            dynamic document = UdoFactoryClass.CreateDocument(businessObjectInfo.GetFormTypeEx(), businessObjectInfo.FormType);

            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToFormBeforeUpdate(form);

            }
            catch (System.Exception e)
            {
                BubbleEvent = false;
                SetStatusBarMessage(e.Message);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


    }
}
