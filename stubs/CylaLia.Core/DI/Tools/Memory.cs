// Replacement of the maker's framework (CylaLia.Core), written from its callers: releases the
// objects the DI API hands out (the stand-in's objects are plain .NET objects: nothing to free
// beyond what they hold).

using System;

namespace CylaLia.Core.DI.Tools
{
    public static partial class Memory
    {
        public static void ReleaseComObject(object obj)
        {
            (obj as IDisposable)?.Dispose();
        }

        public static void ReleaseComObject(params object[] objects)
        {
            foreach (object obj in objects ?? new object[0])
                ReleaseComObject(obj);
        }
    }

    public static partial class MemoryExtensions
    {
        /// <summary>Releases the DI API object the method is called on.</summary>
        public static void ReleaseComObject(this object obj)
        {
            Memory.ReleaseComObject(obj);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// using (new Memory.ReleaseAtEndComObject(obj)) { ... }: the object is released when the block ends.
namespace CylaLia.Core.DI.Tools
{
    public static partial class Memory
    {
        public sealed class ReleaseAtEndComObject : IDisposable
        {
            private object obj;

            public ReleaseAtEndComObject(object obj)
            {
                this.obj = obj;
            }

            public void Dispose()
            {
                ReleaseComObject(obj);
                obj = null;
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// an API object held for a using block (obj.AsReleasable()), released as ReleaseComObject
// releases it when the block ends; the object is its Item.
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
