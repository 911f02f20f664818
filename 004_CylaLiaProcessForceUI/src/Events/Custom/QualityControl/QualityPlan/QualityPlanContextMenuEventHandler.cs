/*
 * Handles context menu clicks on quality plan forms. Before a click on menu ids 1281 or 1282, the
 * current form is stored in mForm, and after the click focus is moved to its CodeTbx field. A
 * "qualityPlanMn" click reads the plan's code and name from the form, duplicates the form data,
 * then reloads the copy with that name and an underscore-marked code. Matrix add-row and delete
 * clicks go to MatrixContextMenuManager with a new quality plan document, after which the context
 * menu is disposed.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
    using CylaLia.ProcessForce.API.UI.Tools;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using PostSharp.Patterns.Diagnostics;

    [Log(Verbosity = LogVerbosity.Debug, AttributePriority = 2)]
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanContextMenuEventHandler : ApplicationContextMenuEvent
    {


        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored here so the after-click handler can set focus on this form for the same
                // menu ids.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "qualityPlanMn")
            {

                IQualityPlan quality = (IQualityPlan)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QualityPlan);
                ((API.Core.UIUDOBean)quality).LoadFromForm(menuEvent.CurrentForm);


                // Code and Name are read before the form is duplicated, so the copy can be given
                // the source plan's values.
                string Code = quality.Code;
                string Name = quality.Name;

                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);

                IQualityPlan NewQualityPlan = (IQualityPlan)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QualityPlan);
                ((API.Core.UIUDOBean)NewQualityPlan).LoadFromForm(menuEvent.CurrentForm);

                NewQualityPlan.Code = Code;
                NewQualityPlan.Name = Name;
                // A code of up to 19 characters gets an underscore appended, so QP01 becomes
                // QP01_. A longer code has its last character replaced, so a 20-character code
                // stays at 20 characters.
                if (NewQualityPlan.Code.Length <= 19)
                    NewQualityPlan.Code = $"{NewQualityPlan.Code}_";
                else
                    NewQualityPlan.Code = $"{NewQualityPlan.Code.Substring(0, NewQualityPlan.Code.Length - 1)}_";
                ((API.Core.UIUDOBean)NewQualityPlan).LoadToForm(menuEvent.CurrentForm);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // This check runs separately from the branches above, so a click on 1281 or 1282
            // always refocuses the form stored before the click.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodeTbx");
            }
        }
    }
}
