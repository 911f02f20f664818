/*
 * Keeps the AppEngine plugin form laid out after it is resized: a FormResizeInfo built from the
 * form's XML repositions the items, and a FormRestoreAdjustHelper first gets to adjust the form
 * or, through DisableEventAfterResize, skip the resize completely.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AppEngine
{
    [EnableEvent("CT_AEPlugin")]
    public partial class AppEnginePluginEventHandler : ApplicationItemEvent
    {
        public AppEnginePluginEventHandler()
        {
            // The layout is read from the XML file under the current working directory, so that
            // directory decides which file is used.
            formresizer = new Core.UI.Tools.FormResizeInfo($@"{Environment.CurrentDirectory}/UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml");
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "CT_AEPlugin")
            {
                this.form = itemEvent.CurrentForm;
                // When the helper has disabled post-resize handling, the method returns before the
                // form is adjusted or resized.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                this.form = application.Forms.Item(itemEvent.FormUID);
                formRestoreAdjHelper.OnFormResize(this.form, ref itemEvent);
                formresizer.Resize(ref this.form);
            }
            else
                formresizer.Resize(ref this.form);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return "CT_AEPlugin" == itemEvent.FormTypeEx;
        }
    }
}
