/*
 * Handles menu clicks on the DORBEFEN_OlProdTepl form. Before menu UIDs 1281 or 1282 run, it
 * stores the current form in mForm. After a click, it adds or deletes a matrix row through
 * MatrixContextMenuManager, or sets focus on the form's codeEdt field. A UDOException from these
 * steps is shown on the status bar, and other exceptions propagate.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateMenuEventhandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // mForm is read in OnMenuClickAfter, so setting focus for these two UIDs depends
                // on this before-event having run first for the same form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Create)
                {
                    // A new template document from the factory, created with an empty string, is
                    // passed to the row operation; the Delete branch does the same.
                    IOrderlessProductionTemplate template = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UDO_F_OrderlessProductionTemplate_D);
                    MatrixContextMenuManager.AddRow(menuEvent, template);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UDO_F_OrderlessProductionTemplate_D) as IOrderlessProductionTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else
             if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "codeEdt");
                }
            }
            catch (CylaLia.ProcessForce.API.Core.UDOException e)
            {
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
            }
           
        }
    }
}
