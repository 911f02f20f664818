// Stand-in for the ERP client's UI API (SAPbouiCOM): the objects some screens hold in using
// blocks (the items, an item, a combo box, a matrix and its columns) can be disposed; in process there is no
// COM reference to release, so disposing them does nothing.

using System;

namespace SAPbouiCOM
{
    public partial class Items : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public partial class Item : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public partial class Matrix : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public partial class Columns : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public partial class ComboBox : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
