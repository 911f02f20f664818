/*
 * Handles context-menu clicks on the quality plan form, which the attribute ties to
 * "DORBEFEN_QualityPlan". The "qualityPlanMn" menu copies the open plan in place on the form and
 * gives the copy a code ending in an underscore. Matrix add-row and delete clicks go to
 * MatrixContextMenuManager, and menus 1281 and 1282 move focus to the code box. The form for that
 * focus step is stored in mForm by OnMenuClickBefore, so the before event has to run before the
 * after event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    class QualityPlanContextMenuEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only menus 1281 and 1282 store the form, because OnMenuClickAfter uses mForm for
                // these same two menus only.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the handler and method name and then rethrown, so the
                // caller still sees the failure.
                CylaLia.Core.UI.Events.LogHelper.Error("QualityPlanContextMenuEventHandler::OnMenuClickBefore", ex);
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            try
            {   
                string tmpCode;
                string tmpName;

                if (menuEvent.MenuUID == "qualityPlanMn")
                {
                    // This first document only reads the source plan's code and name from the form
                    // before FormDataDuplicator changes it.
                    IQualityPlan qualityPlan = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OQUALITYPLAN) as IQualityPlan;
                    qualityPlan.LoadFromForm(menuEvent.CurrentForm);
                    tmpCode = qualityPlan.Code;
                    tmpName = qualityPlan.Name;

                    FormDataDuplicator.Duplicate(menuEvent.CurrentForm);

                    IQualityPlan formQualityPlan = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OQUALITYPLAN) as IQualityPlan;
                    formQualityPlan.LoadFromForm(menuEvent.CurrentForm);
                    // The code and name read before duplication are written back, so the new code
                    // is built from the source plan's code.
                    formQualityPlan.Code = tmpCode;
                    formQualityPlan.Name = tmpName;
                    
                    // A code of 19 characters or fewer gets an underscore added, so "QP01" becomes
                    // "QP01_". A longer code has its last character replaced instead, so a
                    // 20-character code stays 20 characters long.
                    if (formQualityPlan.Code.Length <= 19)
                    {
                        formQualityPlan.Code = string.Format("{0}{1}", formQualityPlan.Code, "_");
                    }
                    else
                    {
                        formQualityPlan.Code = string.Format("{0}{1}", formQualityPlan.Code.Substring(0, formQualityPlan.Code.Length - 1), "_");
                    }
                    formQualityPlan.LoadToForm(menuEvent.CurrentForm);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    // An empty quality plan document is created only to pass to the manager, and
                    // the context menu is disposed after the row is added.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OQUALITYPLAN) as IQualityPlan);

                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OQUALITYPLAN) as IQualityPlan);

                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }

                // This check runs after any of the branches above and uses the form stored by
                // OnMenuClickBefore, not menuEvent.CurrentForm.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeTbx");
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Events.LogHelper.Error("QualityPlanContextMenuEventHandler::OnMenuClickAfter", ex);
                throw;
            }
        }
    }
}
