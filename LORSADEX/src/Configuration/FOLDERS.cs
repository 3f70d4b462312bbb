/*
 * Lists the player folders that IDirectorySettings.GetFolder resolves; Root is zero and the others
 * follow in order.
 */
namespace LORSADEX.Configuration
{
    public enum FOLDERS
    {
        Root = 0,
        Log,
        Temp,
        Modules,
        Viewers,
        ConvCache,
        ConfCache,
        Media,
        Running,
        DebugTemplates
    }
}
