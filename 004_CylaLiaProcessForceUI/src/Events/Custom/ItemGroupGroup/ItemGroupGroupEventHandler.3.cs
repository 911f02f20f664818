/*
 * Handles item events for forms of type DORBEFEN_ItemGrpGrp: it sizes the form's rectangle,
 * refreshes the form after edits and holds back matrix loads. HandleEvent picks out the form by
 * its type, and each override reacts to one kind of event on it. A form-load builds a
 * RectangleResizer from the form's XML defaults and raises isFormResizedForInitialization. The
 * next resize event consumes that flag, so the first resize after loading leaves the rectangle
 * alone. A "Load" user data source counts down how many matrix loads to cancel, and validating a
 * listed item round-trips the form through an item group group document.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using Core.Attributes.Form;
    using CylaLia.Core.UI.VCL;
    using CylaLia.Core.UI.Menu;
    using CylaLia.ProcessForce.API.Core.Navigation;
    using CylaLia.Core.UI.VCL.Control;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Forms.Common.CommandBars;

    [LogCompileTimeAspects]
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    partial class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize flag starts raised, so a resize that arrives before any form-load is also
        /// skipped; ItemsToValidate starts empty, so OnValidateAfter acts only on item IDs added to
        /// it.
        /// </summary>
        public ItemGroupGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form formObject;
            int load;
            try
            {
                formObject = itemEvent.CurrentForm;
                try
                {
                    // A missing "Load" source or a non-numeric value throws here, and the inner
                    // catch swallows it, so the matrix load goes ahead.
                    load = Convert.ToInt32(formObject.DataSources.UserDataSources.Item("Load").Value);
                    // Example: with Load at 2 the next two loads are cancelled as the counter goes
                    // 2, 1, 0, and the third proceeds; zero or a negative value never cancels
                    // anything.
                    if (load > 0)
                    {
                        // Setting the bubble flag to false cancels this matrix load before it
                        // happens.
                        this.SetBubbleEvent(false);
                        formObject.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchPanel has an empty body, so an item press has no effect here.
                this.SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value really changed and the item's UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged)
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing stops the form from redrawing during the round-trip, and
                            // the finally block unfreezes it even if loading fails.
                            form.Freeze(true);
                            // Creates an empty document, reads the form's current values into it
                            // and writes them back, so the form is refreshed from the document's
                            // view of those values.
                            var doc = (API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otItemGroupGroup)) as IItemGroupGroup;
                            (doc as API.Core.UIUDOBean).LoadFromForm(form);
                            (doc as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // Errors show briefly in the status bar instead of propagating out of
                            // the handler.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // RectangleResizer reads both defaults from the form's XML file under the
                    // current working directory.
                    int defHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    int defWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");

                    // A zero in either dimension, or any exception while reading, falls back to a
                    // height of 330 and a width of 520.
                    if (defHeight == 0 || defWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defHeight, defWidth);
                    }

                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Marks the next resize as part of initialization, so OnFormResizeAfter skips it.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The flag is cleared on every call, including before-action ones, so after a load
                // only the first resize is skipped and each later after-event resizes Rect.
                if (!itemEvent.BeforeAction  && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            { 
                // Limits this handler to forms whose extended type equals the type named in
                // EnableEvent.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
