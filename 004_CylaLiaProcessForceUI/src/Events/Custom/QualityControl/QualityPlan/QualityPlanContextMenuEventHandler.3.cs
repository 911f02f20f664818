/*
 * Handles context menu clicks on the quality plan form. For menus 1281 and 1282 the before handler
 * stores the current form in mForm, and the after handler puts focus on its CodeTbx field. The
 * "qualityPlanMn" menu duplicates the form's data, puts back the original code and name, and marks
 * the code with a trailing underscore. Matrix insert and delete context events add or remove a row
 * through MatrixContextMenuManager with a new quality plan document, then dispose the context
 * menu.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")] class QualityPlanContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Keeps the form from the before event so that the after handler for the same menus
            // can set focus on it.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "qualityPlanMn")
            {
                // The code and name are read from the form before FormDataDuplicator runs, so the
                // copy loaded afterwards can be given them again.
                IQualityPlan templateQualityPlan =  UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityPlan) as IQualityPlan;
                templateQualityPlan.LoadFromForm(menuEvent.CurrentForm);
                string code = templateQualityPlan.Code;
                string name = templateQualityPlan.Name;

                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
                IQualityPlan instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityPlan) as IQualityPlan;
                instance.LoadFromForm(menuEvent.CurrentForm);
                instance.Code = code;
                instance.Name = name;
                // A code of 19 characters or fewer gets an underscore appended, so "QP1" becomes
                // "QP1_". A longer code has its last character replaced instead, so a 20-character
                // code stays 20 characters and ends in "_".
                if (instance.Code.Length <= 19)
                {
                    instance.Code = String.Format("{0}{1}", instance.Code, "_");
                }
                else
                {
                    instance.Code = String.Format("{0}{1}", instance.Code.Substring(0, instance.Code.Length - 1), "_");
                }
                instance.LoadToForm(menuEvent.CurrentForm);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Insert)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // Runs after whichever branch above was taken, and uses the form stored by
            // OnMenuClickBefore rather than the one in this event.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
               FormTools.SetFocusOnEditTextItem(mForm, "CodeTbx");
            }

        }
    }
}
