/*
 * Orders media files by Order ascending, as MediaFile.CompareTo does.
 */
using System.Collections.Generic;

using LORSADEX.Definitions;

namespace ImagePlugin
{
    public class SortFiles<T> : IComparer<T> where T : IMediaFile
    {
        public int Compare(T x, T y)
        {
            return x.Order.CompareTo(y.Order);
        }
    }
}
