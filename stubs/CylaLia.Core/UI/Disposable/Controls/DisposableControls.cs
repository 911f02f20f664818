// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Disposable wrappers of the client's form items and controls, as the item costing screen uses them:
// an item's Specific comes wrapped (matrix, folder, combo box, linked button), a matrix hands out its
// columns, cells and common settings wrapped the same way, and each wrapper releases the control's COM
// reference when disposed.

using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.Core.UI.Disposable.Controls
{
    internal static class DisposableWrap
    {
        /// <summary>The client control wrapped in its disposable counterpart; any other object as it is.</summary>
        internal static object Wrap(object control)
        {
            switch (control)
            {
                case global::SAPbouiCOM.Matrix matrix: return new DisposableMatrix(matrix);
                case global::SAPbouiCOM.Folder folder: return new DisposableFolder(folder);
                case global::SAPbouiCOM.ComboBox comboBox: return new DisposableComboBox(comboBox);
                case global::SAPbouiCOM.LinkedButton linkedButton: return new DisposableLinkedButton(linkedButton);
                default: return control;
            }
        }
    }

    public partial class DisposableItems : IDisposable
    {
        public DisposableItems(global::SAPbouiCOM.Items items)
        {
            SapItems = items;
        }

        public global::SAPbouiCOM.Items SapItems { get; private set; }

        public int Count => SapItems.Count;

        public DisposableItem Item(object index) => new DisposableItem(SapItems.Item(index));

        public static implicit operator DisposableItems(global::SAPbouiCOM.Items items) => items == null ? null : new DisposableItems(items);

        public void Dispose()
        {
            if (SapItems == null) return;
            Memory.ReleaseComObject(SapItems);
            SapItems = null;
        }
    }

    public partial class DisposableItem : IDisposable
    {
        public DisposableItem(global::SAPbouiCOM.Item item)
        {
            SapItem = item;
        }

        public global::SAPbouiCOM.Item SapItem { get; private set; }

        /// <summary>The item's control, wrapped when it is a matrix, folder, combo box or linked button.</summary>
        public dynamic Specific => DisposableWrap.Wrap((object)SapItem.Specific);

        public string UniqueID => SapItem.UniqueID;

        public bool Visible { get => SapItem.Visible; set => SapItem.Visible = value; }

        public bool Enabled { get => SapItem.Enabled; set => SapItem.Enabled = value; }

        public int Left { get => SapItem.Left; set => SapItem.Left = value; }

        public int Top { get => SapItem.Top; set => SapItem.Top = value; }

        public int Width { get => SapItem.Width; set => SapItem.Width = value; }

        public int Height { get => SapItem.Height; set => SapItem.Height = value; }

        public static implicit operator global::SAPbouiCOM.Item(DisposableItem item) => item?.SapItem;

        public void Dispose()
        {
            if (SapItem == null) return;
            Memory.ReleaseComObject(SapItem);
            SapItem = null;
        }
    }

    public partial class DisposableMatrix : IDisposable
    {
        public DisposableMatrix(global::SAPbouiCOM.Matrix matrix)
        {
            SapMatrix = matrix;
        }

        public global::SAPbouiCOM.Matrix SapMatrix { get; private set; }

        public int RowCount => SapMatrix.RowCount;

        public DisposableMatrixColumns Columns => new DisposableMatrixColumns(SapMatrix.Columns);

        public DisposableCommonSettings CommonSetting => new DisposableCommonSettings(SapMatrix.CommonSetting);

        /// <summary>The control of a cell (row 1-based), wrapped as an item's Specific is.</summary>
        public dynamic GetCellSpecific(object columnUid, int row) => DisposableWrap.Wrap((object)SapMatrix.GetCellSpecific(columnUid, row));

        public static implicit operator global::SAPbouiCOM.Matrix(DisposableMatrix matrix) => matrix?.SapMatrix;

        public void Dispose()
        {
            if (SapMatrix == null) return;
            Memory.ReleaseComObject(SapMatrix);
            SapMatrix = null;
        }
    }

    public partial class DisposableMatrixColumns : IDisposable
    {
        public DisposableMatrixColumns(global::SAPbouiCOM.Columns columns)
        {
            SapColumns = columns;
        }

        public global::SAPbouiCOM.Columns SapColumns { get; private set; }

        public int Count => SapColumns.Count;

        public DisposableMatrixColumn Item(object index) => new DisposableMatrixColumn(SapColumns.Item(index));

        public void Dispose()
        {
            if (SapColumns == null) return;
            Memory.ReleaseComObject(SapColumns);
            SapColumns = null;
        }
    }

    public partial class DisposableMatrixColumn : IDisposable
    {
        public DisposableMatrixColumn(global::SAPbouiCOM.Column column)
        {
            SapColumn = column;
        }

        public global::SAPbouiCOM.Column SapColumn { get; private set; }

        public bool Editable { get => SapColumn.Editable; set => SapColumn.Editable = value; }

        public global::SAPbouiCOM.BoExpandType ExpandType { get => SapColumn.ExpandType; set => SapColumn.ExpandType = value; }

        public global::SAPbouiCOM.ValidValues ValidValues => SapColumn.ValidValues;

        /// <summary>The column's linked button, wrapped.</summary>
        public object ExtendedObject => DisposableWrap.Wrap(SapColumn.ExtendedObject);

        public void Dispose()
        {
            if (SapColumn == null) return;
            Memory.ReleaseComObject(SapColumn);
            SapColumn = null;
        }
    }

    public partial class DisposableCommonSettings : IDisposable
    {
        public DisposableCommonSettings(global::SAPbouiCOM.CommonSetting settings)
        {
            SapSettings = settings;
        }

        public global::SAPbouiCOM.CommonSetting SapSettings { get; private set; }

        public bool EnableArrowKey { get => SapSettings.EnableArrowKey; set => SapSettings.EnableArrowKey = value; }

        public void SetCellEditable(int row, int column, bool newVal) => SapSettings.SetCellEditable(row, column, newVal);

        public void SetRowEditable(int row, bool newVal) => SapSettings.SetRowEditable(row, newVal);

        public void Dispose()
        {
            if (SapSettings == null) return;
            Memory.ReleaseComObject(SapSettings);
            SapSettings = null;
        }
    }

    public partial class DisposableComboBox : IDisposable
    {
        public DisposableComboBox(global::SAPbouiCOM.ComboBox comboBox)
        {
            SapComboBox = comboBox;
        }

        public global::SAPbouiCOM.ComboBox SapComboBox { get; private set; }

        public global::SAPbouiCOM.ValidValues ValidValues => SapComboBox.ValidValues;

        public string Value => SapComboBox.Value;

        public void Dispose()
        {
            if (SapComboBox == null) return;
            Memory.ReleaseComObject(SapComboBox);
            SapComboBox = null;
        }
    }

    public partial class DisposableLinkedButton : IDisposable
    {
        public DisposableLinkedButton(global::SAPbouiCOM.LinkedButton linkedButton)
        {
            SapLinkedButton = linkedButton;
        }

        public global::SAPbouiCOM.LinkedButton SapLinkedButton { get; private set; }

        public global::SAPbouiCOM.BoLinkedObject LinkedObject { get => SapLinkedButton.LinkedObject; set => SapLinkedButton.LinkedObject = value; }

        public string LinkedObjectType { get => SapLinkedButton.LinkedObjectType; set => SapLinkedButton.LinkedObjectType = value; }

        public void Dispose()
        {
            if (SapLinkedButton == null) return;
            Memory.ReleaseComObject(SapLinkedButton);
            SapLinkedButton = null;
        }
    }

    public partial class DisposableFolder : IDisposable
    {
        public DisposableFolder(global::SAPbouiCOM.Folder folder)
        {
            SapFolder = folder;
        }

        public global::SAPbouiCOM.Folder SapFolder { get; private set; }

        public void Select() => SapFolder.Select();

        public void Dispose()
        {
            if (SapFolder == null) return;
            Memory.ReleaseComObject(SapFolder);
            SapFolder = null;
        }
    }
}
