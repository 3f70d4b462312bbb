/*
 * Gives read-only access to configuration values, by free-text name or by a CONFIG_PARAMS key.
 */
namespace LORSADEX.Configuration
{
    public interface IConfigSettings
    {
        string this[string name] { get; }
        string this[CONFIG_PARAMS param] { get; }
    }
}
