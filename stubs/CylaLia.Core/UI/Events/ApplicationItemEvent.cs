// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the item event handlers: the framework calls, for each item event on a form of the
// handler's type, the method for that event and phase (Before/After).

using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using System.Linq;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent : ApplicationEventBase
    {
        /// <summary>Row and list of the data selector that the handler opened last.</summary>
        public static int DataSelectorRowNo = -1;

        public static string DataSelectorType = string.Empty;

        /// <summary>The form's size and item layout as its XML gives them, for resizing.</summary>
        public FormResizeInfo formresizer;

        /// <summary>The items whose changed value the handler checks when the user leaves them.</summary>
        protected List<string> ItemsToValidate;

        protected List<string> validatingControls;

        protected List<string> controlsToValidate;

        /// <summary>Restores the form's layout after the client resizes it.</summary>
        protected FormRestoreAdjuster formRestoreAdjHelper;

        /// <summary>Whether the handler has laid out its form for its first showing.</summary>
        protected bool isFormResizedForInitialization;

        protected ApplicationItemEvent()
        {
        }

        protected ApplicationItemEvent(Application application) : base(application)
        {
        }

        /// <summary>Whether this handler takes the event at all (after the form type filter).</summary>
        public virtual bool HandleEvent(ref PItemEvent itemEvent)
        {
            return true;
        }

        /// <summary>Called for every item event that the handler takes, before the event's own method.</summary>
        public virtual void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>Rows chosen in a data selector that this handler opened.</summary>
        public virtual void OnDataSelectionAfter(string FormUID, SortedList<int, Dictionary<string, object>> selectedRows)
        {
        }

        public virtual void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs args)
        {
        }

        /// <summary>Item presses and focus on any form, whatever form types the handler names.</summary>
        public virtual void OnAnyFormItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnAnyFormItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnAnyFormItemGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>A form data load on a form of the handler's type, after the client loaded the record.</summary>
        public virtual void OnFormDataLoadAfter(string FormUID, ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        internal void DispatchAnyForm(string formUID, ref PItemEvent itemEvent)
        {
            bool before = itemEvent.BeforeAction;
            if (itemEvent.EventType == BoEventTypes.et_ITEM_PRESSED)
            {
                if (before) OnAnyFormItemPressedBefore(formUID, ref itemEvent);
                else OnAnyFormItemPressedAfter(formUID, ref itemEvent);
            }
            else if (itemEvent.EventType == BoEventTypes.et_GOT_FOCUS && !before)
            {
                OnAnyFormItemGotFocusAfter(formUID, ref itemEvent);
            }
        }

        /// <summary>Called after a menu (find, add, browse) changed the mode of a form of this handler's type.</summary>
        public virtual void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
        }

        public virtual void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public virtual void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        internal void Dispatch(string formUID, ref PItemEvent itemEvent)
        {
            bool before = itemEvent.BeforeAction;
            switch (itemEvent.EventType)
            {
                case BoEventTypes.et_ITEM_PRESSED: if (before) OnItemPressedBefore(formUID, ref itemEvent); else OnItemPressedAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_KEY_DOWN: if (before) OnKeyDownBefore(formUID, ref itemEvent); else OnKeyDownAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_GOT_FOCUS: if (before) OnGotFocusBefore(formUID, ref itemEvent); else OnGotFocusAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_LOST_FOCUS: if (before) OnLostFocusBefore(formUID, ref itemEvent); else OnLostFocusAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_COMBO_SELECT: if (before) OnComboSelectBefore(formUID, ref itemEvent); else OnComboSelectAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_CLICK: if (before) OnClickBefore(formUID, ref itemEvent); else OnClickAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_DOUBLE_CLICK: if (before) OnDoubleClickBefore(formUID, ref itemEvent); else OnDoubleClickAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_MATRIX_LINK_PRESSED: if (before) OnMatrixLinkPressedBefore(formUID, ref itemEvent); else OnMatrixLinkPressedAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_MATRIX_COLLAPSE_PRESSED: if (before) OnMatrixCollapsePressedBefore(formUID, ref itemEvent); else OnMatrixCollapsePressedAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_VALIDATE: if (before) OnValidateBefore(formUID, ref itemEvent); else { OnValidateAfter(formUID, ref itemEvent); (FrmValidator as IFormValidator)?.Validate(itemEvent); } break;
                case BoEventTypes.et_MATRIX_LOAD: if (before) OnMatrixLoadBefore(formUID, ref itemEvent); else OnMatrixLoadAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_DATASOURCE_LOAD: if (before) OnDataSourceLoadBefore(formUID, ref itemEvent); else OnDataSourceLoadAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_LOAD: if (before) OnFormLoadBefore(formUID, ref itemEvent); else OnFormLoadAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_UNLOAD: if (before) OnFormUnLoadBefore(formUID, ref itemEvent); else OnFormUnLoadAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_ACTIVATE: if (before) OnFormActivateBefore(formUID, ref itemEvent); else OnFormActivateAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_DEACTIVATE: if (before) OnFormDeactivateBefore(formUID, ref itemEvent); else OnFormDeactivateAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_CLOSE: if (before) OnFormCloseBefore(formUID, ref itemEvent); else OnFormCloseAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_RESIZE: if (before) OnFormResizeBefore(formUID, ref itemEvent); else { OnFormResizeAfter(formUID, ref itemEvent); CylaLia.Core.UI.Resizing.FormResizer.Scale(itemEvent.CurrentForm); } break;
                case BoEventTypes.et_FORM_KEY_DOWN: if (before) OnFormKeyDownBefore(formUID, ref itemEvent); else OnFormKeyDownAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_MENU_HILIGHT: if (before) OnFormMenuHighLightBefore(formUID, ref itemEvent); else OnFormMenuHighLightAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_PRINT: if (before) OnPrintBefore(formUID, ref itemEvent); else OnPrintAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_PRINT_DATA: if (before) OnPrintDataBefore(formUID, ref itemEvent); else OnPrintDataAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_EDIT_REPORT: if (before) OnEditReportBefore(formUID, ref itemEvent); else OnEditReportAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_CHOOSE_FROM_LIST: if (before) OnChooseFromListBefore(formUID, ref itemEvent); else OnChooseFromListAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_RIGHT_CLICK: if (before) OnRightClickBefore(formUID, ref itemEvent); else OnRightClickAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_MENU_CLICK: if (before) OnMenuClickBefore(formUID, ref itemEvent); else OnMenuClickAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_DATA_ADD: if (before) OnFormDataAddBefore(formUID, ref itemEvent); else OnFormDataAddAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_DATA_UPDATE: if (before) OnFormDataUpdateBefore(formUID, ref itemEvent); else OnFormDataUpdateAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_DATA_DELETE: if (before) OnFormDataDeleteBefore(formUID, ref itemEvent); else OnFormDataDeleteAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_FORM_DATA_LOAD: if (before) OnFormDataLoadBefore(formUID, ref itemEvent); else OnFormDataLoadAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_PICKER_CLICKED: if (before) OnPickerClickedBefore(formUID, ref itemEvent); else OnPickerClickedAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_GRID_SORT: if (before) OnGridSortBefore(formUID, ref itemEvent); else OnGridSortAfter(formUID, ref itemEvent); break;
                case BoEventTypes.et_Drag: if (before) OnDragBefore(formUID, ref itemEvent); else OnDragAfter(formUID, ref itemEvent); break;
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The client application a handler talks to, under the name some handlers give it (GetApplication());
// the form validator the framework runs after each validated item of the handler's forms.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected SAPbouiCOM.Application UiApplication
        {
            get { return GetApplication(); }
        }

        /// <summary>The handler's form validator (an IFormValidator, which the handler sets up with its own steps).</summary>
        protected dynamic FrmValidator;
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// form type an item event handler is enabled for (its [EnableEvent] attribute), which report
// handlers compare with the event's form type.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        /// <summary>The first form type of the handler's [EnableEvent] attribute (null when it names none).</summary>
        protected string TypeEx
        {
            get
            {
                return GetType().GetCustomAttributes(typeof(EnableEventAttribute), true).Cast<EnableEventAttribute>()
                    .SelectMany(a => a.FormTypes ?? new string[0]).FirstOrDefault();
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The matrix columns whose changed value a handler checks (as ItemsToValidate for items) and the
// data selector's row under the name some handlers use; the handlers set and read them, the
// framework only holds them.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected List<string> ColumnsToValidate;

        /// <summary>The row of the data selector that the handler opened last (DataSelectorRowNo).</summary>
        public static int DataSelectorRowNumber
        {
            get { return DataSelectorRowNo; }
            set { DataSelectorRowNo = value; }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The resize state the screens keep between the client's resize events (the form's size from its
// XML file, its size before and after the resize) and the kind of data selector a screen opened;
// the handlers set and read them, the framework only holds them.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected int defaultFormHeight;
        protected int defaultFormWidth;
        protected int currentFormHeight;
        protected int currentFormWidth;
        protected int newFormHeight;
        protected int newFormWidth;
        protected string dataSelectorType;
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The flag the handlers set in their constructor or on form load so that the first resize of the
// form (the one the client raises while opening it) is skipped; the resize handler clears it.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected bool isInitResizing;
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the item
// handlers' look-ups of a form's item, a matrix cell and a matrix's selected row.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        /// <summary>The item of the open form.</summary>
        protected Item GetItem(string formUID, string itemUID)
        {
            return application.Forms.Item(formUID).Items.Item(itemUID);
        }

        /// <summary>The cell's control in the matrix (rows counted from 1).</summary>
        protected object GetMatrixCell(Matrix matrix, string columnUID, int row)
        {
            return matrix.Columns.Item(columnUID).Cells.Item(row).Specific;
        }

        /// <summary>The first selected row of the form's matrix (counted from 1), or -1 when none is.</summary>
        protected int GetSelectedRow(Form form, string matrixUID)
        {
            return UITools.GetSelectedRow(form, matrixUID);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the ids of the controls whose validation a handler watches (it fills and reads the list itself).
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected List<string> ControlsToValidate;
    }
}
