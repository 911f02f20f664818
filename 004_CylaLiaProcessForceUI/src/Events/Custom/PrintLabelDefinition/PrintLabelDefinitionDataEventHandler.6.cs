/*
 * Handles data events of the print label definition form. Before add, update and delete, it builds
 * a new print label definition document from the form's current values. If the document's check
 * returns false or throws, it cancels the event with SetBubbleEvent(false) and shows a status-bar
 * error. After a load, it writes the document back to the form and sets OK mode. Update is split
 * across two calls: the before handler stores the form and document in tempForm and tempUdo, and
 * the after handler reuses them, so it relies on the before handler having run first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Paging;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler() : base()
        {
        }

        #region Event Handlers
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraws while the document reads the form, and the finally
                // block unfreezes it even when the add is cancelled or an exception is thrown.
                form.Freeze(true);
                IPrintLabelDefinition udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);                    
                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription is shown as the reason.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }               
            }
            catch (Exception ex)
            {
                // An exception during creation or loading is handled like a failed check: the
                // message is shown and the add is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                // tempForm and tempUdo keep this update's form and document for
                // OnFormDataUpdateAfter, which reads them instead of building a new document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // Unlike the add and delete handlers, this one does not freeze the form.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding the "Load" user data source fails if an earlier update on the same form
                // already added it, and the empty catch ignores that so the value can still be set
                // below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex) { tempForm.Freeze(false); StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message); }
            try
            {
                // Sets "Load" to "1" once LoadToForm has run, and any error here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrintLabelDefinition udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);                    
                // The delete goes ahead only when CanDelete returns true; otherwise it is
                // cancelled and the document's ErrorDescription is shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);                        
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrintLabelDefinition udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // Sets OK mode after LoadToForm has written to the form.
                form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                // A load failure is only reported, and no event is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match on FormTypeEx is exact, so only forms of this type reach the handlers
            // above.
            bool loadEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
            
            return loadEvent;
        }
        #endregion
    }
}
