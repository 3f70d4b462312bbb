/*
 * Turns a '|'-separated list of Win32 extended window style names into their combined flag value,
 * and checks style strings for the no-activate and topmost names.
 */
namespace LORSADEX.Tools
{
    public class WinCodes
    {
        private WinCodes()
        { }

        public static int GetEXCode(string EXStyles)
        {
            int result = 0;

            // Tokens must match exactly, so spaces around '|' stop a match, and unknown names or
            // an empty string add nothing. Example: "WS_EX_TOPMOST|WS_EX_LAYERED" gives 0x8 |
            // 0x80000 = 0x80008.
            string[] codes = EXStyles.Split("|".ToCharArray());

            foreach (string code in codes)
            {
                switch (code)
                {
                    // This name is recognised but sets no bit; HasNoActivate tests for it instead.
                    case "WS_EX_NOACTIVATE":
                        break;

                    case "WS_EX_TOOLWINDOW":
                        result |= 0x80;
                        break;

                    case "WS_EX_TOPMOST":
                        result |= 0x8;
                        break;

                    case "WS_EX_NOPARENTNOTIFY":
                        result |= 0x4;
                        break;

                    case "WS_EX_TRANSPARENT":
                        result |= 0x20;
                        break;

                    case "WS_EX_LAYERED":
                        result |= 0x80000;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// This is a substring test, so unlike GetEXCode it is not affected by spacing or
        /// separators.
        /// </summary>
        public static bool HasNoActivate(string ExStyles)
        {
            return ExStyles.Contains("WS_EX_NOACTIVATE");
        }

        public static bool HasTopMost(string ExStyles)
        {
            return ExStyles.Contains("WS_EX_TOPMOST");
        }
    }
}
