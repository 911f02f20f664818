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
