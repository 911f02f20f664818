/*
 * Handles menu clicks on the form type named in the attribute and sends each click to one of four
 * actions. Matrix add and delete clicks build a new test property document through the factory,
 * pass it to the matrix helper to change a row, and then dispose the context menu. Business
 * partner relation clicks load a document from the current form, wrap its relations in a model,
 * and store that model on the form. For menu UIDs 1281 and 1282, the form is captured before the
 * click and focus moves to the code field after it, so the before handler must run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using System.Collections.Generic;

    using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using CylaLia.ProcessForce.API.UI.Tools;

    [EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// This only stores the form for UIDs 1281 and 1282, for use in OnMenuClickAfter; every
        /// other menu passes through here untouched.
        /// </summary>
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") { mForm = menuEvent.CurrentForm; }
            }
            catch { throw; }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The branches are tested in order, so a click that the matrix helper classifies
                // as AddRow or Delete never reaches the prefix check or the UID check below.
                if (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    // The helper gets a newly created test property document along with the event,
                    // and the context menu is disposed only after the row has been added.
                    CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.AddRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.TestProperty) as CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty);

                    CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }
                else if (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // This mirrors the add branch: a fresh document is created for the delete, and
                    // the menu is disposed afterwards.
                    CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DeleteRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.TestProperty) as CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty);

                    CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }
                else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    // Unlike the matrix branches, this document is loaded from the current form,
                    // so the model receives the relations the form currently holds.
                    var d = API.Core.Factory.UdoFactoryClass.CreateDocument( string.Empty, API.Core.ObjectTypes.TestProperty ) as API.Documents.QualityControl.TestProperty.ITestProperty;
                    (d as API.Core.UIUDOBean).LoadFromForm( menuEvent.CurrentForm );
                    var manager =
                        new BusinessPartnerRelationsModel<API.Documents.QualityControl.TestProperty.ITestProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations>( menuEvent.CurrentForm, API.Core.ObjectTypes.TestProperty, d.BusinessPartnerRelations );
                    // The model is initialized with a one-entry list holding "DORBEFEN_TPR2".
                    manager.Initialize( new List<string> { "DORBEFEN_TPR2" } );
                    // The model is stored under the form's unique ID with the key "manager", so
                    // any later lookup of that key for this form returns this model.
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource( menuEvent.CurrentForm.UniqueID, "manager", manager );
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // This uses the form stored in OnMenuClickBefore rather than the event's form,
                    // so focus goes to "tprCodTbx" on the form that was current when the click
                    // began.
                    ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
                }
            }
            catch { throw; }
        }
    }
}
