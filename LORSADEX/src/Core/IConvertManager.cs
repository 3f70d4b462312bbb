/*
 * Converts one media file for a region's display settings into a list of resulting files;
 * Available reports whether conversion can be used.
 */
using System.Collections.Generic;
using LORSADEX.Definitions;
using LORSADEX.Plugins;

namespace LORSADEX.Core
{
    public interface IConvertManager
    {
        bool Available { get; }

        List<IMediaFile> Convert(IMediaFile source, IConvertInfo cInfo, IRegionDisplaySettings displaySettings);

        void Initialize();

        void Start();

        void Stop();
    }
}
