/*
 * Validates and refreshes print label definition forms by handling their data events. Before an
 * add, update or delete, it builds a print label definition object from the form's contents and
 * cancels the operation if that object rejects it. After a load or update, it writes the object
 * back to the form. HandleEvent limits all of this to one form type. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and object in the class-level tempForm and tempUdo
 * fields, and OnFormDataUpdateAfter reuses them, so the after handler relies on the before handler
 * having run first.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.UI.Events.Custom;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    [LogAspect]
    internal partial class PrintLabelDefinitionDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        #region Constructor

        public PrintLabelDefinitionDataEventHandler() : base()
        {
        }

        #endregion Constructor

        #region Event Methods

        /// <summary>
        /// Reads the form into a fresh object and lets LoadToFormBeforeAdd validate it. A false
        /// result or any exception shows an error and sets the bubble event to false, which in the
        /// SAP Business One event model stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = (Form)businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IPrintLabelDefinition tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.oPrintLabelDefinition) as IPrintLabelDefinition;

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean)tempUdo).ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawing whether validation passed, failed
                // or threw.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are assigned to fields rather than locals so OnFormDataUpdateAfter can
                // reload the same form and object. Unlike add and delete, the form is not frozen
                // here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.oPrintLabelDefinition) as IPrintLabelDefinition;

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is swallowed, so when the "Load" source already exists
                // from an earlier update, the handler still goes on to reload the form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            try
            {
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen on both the success and failure paths, since no finally
                // block covers this step.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }

            try
            {
                // Set to "1" only after the reload has been attempted; a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = (Form)businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IPrintLabelDefinition tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.oPrintLabelDefinition) as IPrintLabelDefinition;

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);

                // CanDelete decides from the loaded form data; on false its ErrorDescription is
                // shown and the delete is cancelled the same way as a rejected add.
                if (!((API.Core.IUDOBean)tempUdo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((API.Core.IUDOBean)tempUdo).ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = (Form)businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IPrintLabelDefinition tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.oPrintLabelDefinition) as IPrintLabelDefinition;

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);

                // OK mode is set only after the object has been copied back into the form. A
                // failure skips this and just shows the load error, without cancelling anything.
                tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This is an ordinal, case-sensitive comparison, so only forms whose FormTypeEx is
            // exactly this value are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }

        #endregion Event Methods
    }
}
