    /*
     * Before a right-click on a form whose type is "711", stores the clicked row number in
     * FormDataHolder under the form type and the key "RowClicked", so it can be read back after
     * the click. Right-clicks on other form types are ignored. The after hook has an empty body.
     */
    #region Usings

    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;

    #endregion

    namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
    {
        [EnableEvent("711")]
        public class ProjectsContextMenuInitializer: ApplicationRightClickEvent
        {
            #region Public Methods

            public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo,
                bool BubbleEvent, string formTypeEx)
            {
                try
                {
                    // The check uses the formTypeEx parameter with exact, case-sensitive string
                    // equality. The store below uses eventInfo.FormTypeEx instead.
                    if (formTypeEx.Equals("711"))
                    {
                        // Saves eventInfo.Row as it comes, with no range check, so a header or
                        // out-of-grid click is stored too.
                        FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                    }
                }

                catch (Exception ex)
                {
                    throw;
                }
            }

            public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo,
                bool BubbleEvent, string formTypeEx)
            {
                try
                {
                }

                catch (Exception ex)
                {
                    throw;
                }
            }

            #endregion
        }
    }
