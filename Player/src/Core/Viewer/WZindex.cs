/*
 * Pairs a z value with a window handle and sorts instances by z in descending order, because
 * CompareTo compares the other item's z to this one's. Sorting items with z 2 and 5 puts 5 first.
 */
using System;

namespace Player.src.Core.Viewer
{
    class WZindex : IComparable
    {
        public int z;
        public IntPtr handle;
        public WZindex(int z, IntPtr handle)
        {
            this.z = z;
            this.handle = handle;
        }

        public int CompareTo(object obj)
        {

            if (obj is WZindex)
            {
                WZindex item = (WZindex)obj;

                return item.z.CompareTo(this.z);
            }
            // Comparing with null or with any other type throws.
            throw new Exception("Wrong type");
        }
    }

}
