/*
 * Holds shared static settings: an identifier string and a default-active flag.
 */
namespace WebbrowserPlugin
{
  public class Constants
  {
    public static string Identifier = "WebbrowserPlugin";
    public static bool DefaultActive = true;
  }
}
