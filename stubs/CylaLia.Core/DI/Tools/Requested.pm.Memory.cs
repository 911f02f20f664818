// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// an API object held for a using block (obj.AsReleasable()), released as ReleaseComObject
// releases it when the block ends; the object is its Item.
using System;

namespace CylaLia.Core.DI.Tools
{
    public static partial class Memory
    {
        public sealed class ReleaseLater<T> : IDisposable
        {
            public ReleaseLater(T item)
            {
                Item = item;
            }

            public T Item { get; private set; }

            public void Dispose()
            {
                ReleaseComObject(Item);
            }
        }
    }

    public static partial class MemoryExtensions
    {
        public static Memory.ReleaseLater<T> AsReleasable<T>(this T item)
        {
            return new Memory.ReleaseLater<T>(item);
        }
    }
}
