// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// using (new Memory.ReleaseAtEndComObject(obj)) { ... }: the object is released when the block ends.
using System;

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
