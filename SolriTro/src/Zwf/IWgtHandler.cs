/*
 * Extends IZwfHandler with adding key/value pairs, building editing and play files, getting a
 * folder and saving feed data.
 */
using System.IO;

namespace SolriTro.Zwf
{
    public interface IWgtHandler : IZwfHandler
    {

        void AddDefaultValue(string key, string value);

        void BuildEditingFile();

        void AddSmartValue(string key, string value);

        void BuildPlayFile();

        DirectoryInfo GetFolder();

        void SaveFeeds(string[] feedsData);
    }
}
