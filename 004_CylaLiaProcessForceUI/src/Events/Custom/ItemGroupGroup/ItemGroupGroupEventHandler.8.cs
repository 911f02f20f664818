/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemGrpGrp", and HandleEvent
 * reports whether an event belongs to such a form. Form load builds a RectangleResizer from the
 * form XML's default size, and later resize events rescale the "Rect" item, while the
 * isFormResizedForInitialization flag makes the first resize after load or construction be
 * skipped. A "Load" user data source works as a countdown that cancels matrix loads while it is
 * positive. Validating a listed item round-trips the form data through a document bean.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Documents.WorkOrderNew;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Globals;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Controls;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Base;
using CylaLia.ProcessForce.API.Documents.WorkOrderNew;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers the handler under the same form type string that HandleEvent compares against, and
    /// Log applies the PostSharp diagnostics aspect.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    [Log]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
  {
        public ItemGroupGroupEventHandler() : base() 
        { 
            // Starting true means the first resize event after construction leaves the layout
            // untouched.
            isFormResizedForInitialization = true;
            // The list starts empty, and OnValidateAfter only acts on item UIDs that are in it.
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The value is a countdown: with "2", the next two matrix loads are cancelled
                    // (2→1, then 1→0) and later loads proceed. A missing source or a non-numeric
                    // value lands in the empty catch, so the load goes ahead.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // Cancelling the bubble stops the default processing of this matrix load.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Both conditions are needed: the item's value must have changed and its UID must
                // be in ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing batches the form updates from the read and write below, and the
                        // finally block unfreezes the form even if they throw.
                        form.Freeze(true);

                        // Creates a bean through the factory, reads the form's current values into
                        // it, then writes them back onto the form.
                        var itemGroupGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProductionOrder) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                        (itemGroupGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (itemGroupGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                    }
                    catch (Exception ex)
                    {
                        // A failure is shown as a short error on the status bar and is not passed
                        // on to the caller.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }            
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {            
            try
            {
                try
                {
                    // The XML path is relative to the process's current working directory.
                    string patch = Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml";
                    // Both sizes are read from the form XML for items with this prefix.
                    int height = RectangleResizer.GetDefaultHeight(patch, "DORBEFEN_ItemGrpGrp_");
                    int width = RectangleResizer.GetDefaultWidth(patch, "DORBEFEN_ItemGrpGrp_");
                    // If either size is 0, or reading the XML throws, the resizer falls back to
                    // height 330 and width 520.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
#pragma warning disable CA1031
                catch (Exception ex) { rectangleResizer = new RectangleResizer(330, 520); }
#pragma warning restore CA1031
                // Setting the flag makes the resize fired as part of loading skip rescaling.
                isFormResizedForInitialization = true;
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Rescaling happens only in the after phase and only when the flag is false. For
                // example, after load the first resize is skipped and clears the flag, and a
                // second resize by the user then calls Resize on "Rect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                // The flag is cleared on every resize event, so it only suppresses one.
                isFormResizedForInitialization = false;
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }

        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Uses an exact, case-sensitive comparison of the form type string.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                throw;
            }
#pragma warning restore CA1031
        }
    }
}
