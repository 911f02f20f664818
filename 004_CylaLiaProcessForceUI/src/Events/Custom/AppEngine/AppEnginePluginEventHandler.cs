/*
 * Handles item events for "CT_AEPlugin" forms. After a resize, the form is fetched from the
 * application, adjusted by the restore helper, then laid out from an XML description.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.AppEngine
{
    using System;
    using PostSharp.Patterns.Diagnostics;


    [CylaLia.Core.UI.Attributes.EnableEvent("CT_AEPlugin")]
    public class AppEnginePluginEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public AppEnginePluginEventHandler()
        {
            // The XML path is built from Environment.CurrentDirectory, so it depends on the
            // working directory when the handler is constructed.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "/UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml");
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.FormTypeEx != "CT_AEPlugin")
                {
                    this.formresizer.Resize(ref form);
                    return;
                }

                this.form = itemEvent.CurrentForm;

                // When this flag is set, the stored form is still updated, but neither the helper
                // nor the layout pass runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                form = base.application.Forms.Item(itemEvent.FormUID);


                // The helper runs first, so the layout pass applies to the form as the helper left
                // it.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                this.formresizer.Resize(ref form);

            }
            catch (Exception)
            {
                throw;
            }
        }


        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Any other form type returns false.
                return itemEvent.FormTypeEx == "CT_AEPlugin";

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
