/*
 * Resizes the "CT_AEPlugin" form after resize events. HandleEvent accepts only that form type, and
 * OnFormResizeAfter lets a restore-adjust helper act first, then applies the layout from the
 * form's XML definition.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AppEngine
{
    [EnableEvent("CT_AEPlugin")]
    public class AppEnginePluginEventHandler : ApplicationItemEvent
    {
        public AppEnginePluginEventHandler()
        {
            // The XML path is built from the process working directory, so whether it resolves
            // depends on where the application was started.
            this.formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "/" + "UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml");
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.FormTypeEx == "CT_AEPlugin")
                {
                    form = itemEvent.CurrentForm;
                    // When the helper sets this flag, the method returns before formresizer runs,
                    // so this event leaves the layout untouched.
                    if (formRestoreAdjHelper.DisableEventAfterResize)
                        return;
                    // The form is looked up again by its UID from the application before the
                    // helper adjusts it.
                    form = this.application.Forms.Item(itemEvent.FormUID);
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                }
                formresizer.Resize(ref form);
            }
            catch (Exception)
            {

                throw;
            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type returns false, so this handler ignores it.
            return itemEvent.FormTypeEx == "CT_AEPlugin";
        }
    }
}
