    /*
     * Registers before and after right-click hooks for forms under "65211". Both hooks have empty
     * bodies, so right-clicks on these forms pass through unchanged. Only exceptions would leave
     * them, and the catch blocks rethrow those as is.
     */
    namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
    {
        using System;
        using CylaLia.Core.UI.Attributes;
        using CylaLia.Core.UI.Events;

        [EnableEvent("65211")]
        internal class ProductionOrderContextMenuInitializer: ApplicationRightClickEvent
        {
            #region Public Methods

            /// <summary>
            /// The try block is empty, so nothing here can cancel or change the click.
            /// </summary>
            public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo,
                bool BubbleEvent,
                string formTypeEx)
            {
                try
                {
                }

                catch (Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Like the before hook, this leaves eventInfo and the event untouched.
            /// </summary>
            public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo,
                bool BubbleEvent,
                string formTypeEx)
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
