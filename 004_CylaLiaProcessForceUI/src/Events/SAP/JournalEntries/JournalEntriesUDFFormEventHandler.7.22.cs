/*
 * Puts the user-defined-fields form of the form type named in the attribute into edit mode and
 * controls its menu visibility. Each handler looks up the form's model in the shared
 * BaseModelsManager by FormUID and casts it to UDFFormModel.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.SAP;
using PostSharp.Patterns.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using Item = SAPbouiCOM.Item;
using CylaLia.ProcessForce.Models.Tables;
using CylaLia.ProcessForce.UI.Enums;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {


        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.InnerEvent.KeyDown && itemEvent.InnerEvent.CharPressed == 116) //F5
            {
                var form = SapFormUIDProxy.GetForm(FormUID);
                var baseModel = Manager.BaseModelsManager.GetBaseModelByFormUID(FormUID);
                // The model registered for this form must be a UDFFormModel, or the cast throws.
                var udfFormModel = (UDFFormModel)baseModel;
                // Only view mode is switched, so F5 leaves add or edit mode as it is.
                if (udfFormModel.Mode == SAPModels.SAPModels.FormModel.Mode.View)
                    udfFormModel.SetFormMode((int)BoFormMode.fm_EDIT_MODE);
            }
        }

    
    

    

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = SapFormUIDProxy.GetForm(FormUID);
            // With no form found, it returns before any model lookup.
            if (form == null) return;

            var model = (UDFFormModel)Manager.BaseModelsManager.GetBaseModelByFormUID(FormUID);
            // Every loaded form enters edit mode, whatever mode it opened in.
            model.SetFormMode((int)BoFormMode.fm_EDIT_MODE);
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = SapFormUIDProxy.GetForm(itemEvent.FormUID);
            var model = (UDFFormModel)Manager.BaseModelsManager.GetBaseModelByFormUID(FormUID);

            // The projection path found for the model's UDF name is passed with the event so the
            // helper can decide which menus to show.
            var pojectionPath = UDFFormProjectionEditorModel.GetPojectionPath(model.UDFName);
            Helpers.SAPHelper.SetForgeinMenuVisibility(form, itemEvent, model.UDFName, pojectionPath);
        }

        /// <summary>
        /// Nothing is done before the highlight; visibility is set only afterwards.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }


    }
}
