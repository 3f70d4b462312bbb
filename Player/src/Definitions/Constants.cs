/*
 * Holds default settings for the player as public static fields, not constants. Each value can
 * therefore be reassigned at run time and is read directly by other code, as InitItem does with
 * its timeout fallbacks. The class derives from a base Constants class and adds names, file names,
 * folder names, communication, display, sync and web defaults. Two fields are computed when the
 * class is first used: the player name from the machine name and the config version from an
 * assembly version.
 */
using System;
using System.IO;
using System.Reflection;

namespace Player.src.Definitions
{
    /**
     * Define constants.
     * General settings for project.
     * */
    public class Constants : LORSADEX.Constants
    {
        public Constants()
        {
        }

        // General settings
        public static string Player_Name = Environment.MachineName;

        public static string Company_Name = "Valvavel AB";
        /// <summary>
        /// Evaluated once during type initialization. GetExecutingAssembly here is the assembly
        /// that contains this class, and that assembly's version becomes the value.
        /// </summary>
        public static string Player_ConfigVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        // Logging config
        public static string Log_Configuration = "log.config";
        public static string Log_Level = "DEBUG";
        public static int Log_LogSize = 100;
        public static int Log_FileCount = 10;

        // Application
        public static string Application_Name = "Valvavel Player";
        public static string Application8_Name = "Valvavel Player 8";
        public static string Application7_Name = "Valvavel Player 7";
        public static string Application6_Name = "Valvavel Player 6";
        /// <summary>
        /// A relative file name. FileInfo resolves it against the current directory at type
        /// initialization, not when the field is used.
        /// </summary>
        public static FileInfo Application_Exefile = new FileInfo("Player.exe");
        /// <summary>
        /// Same file name as Application7_Conffile.
        /// </summary>
        public static string Application8_Conffile = "player.config";
        public static string Application_Conffile = "player9.9.config";
        public static string Application9_8_Conffile = "player9.8.config";
        public static string Application9_conffile  = "player9.config";
        public static string Application7_Conffile = "player.config";

        // Directory structure
        public static string Directory_Root = "";
        public static string Directory_Configuration = "conf";
        public static string Directory_Temp = "temp";
        public static string Directory_Modules = "modules";
        public static string Directory_Viewers = "plugins";
        public static string Directory_Log = "logs";
        public static string Directory_Media = "media";
        public static string Directory_ConvCache = "convcache";
        public static string Directory_ConfCache = "confcache";
        public static string Directory_Running = "";

        // IPC-Channel for communication with player process
        public static string IpcChannel_Name = "SS6PChannel";
        public static String Mediator_Channel_Type = "tcp";
        public static String Mediator_IpAddress = "127.0.0.1";
        public static String Mediator_UserName = "";
        public static String Mediator_Password = "";
        public static int Mediator_Port = 34892;
        public static int Mediator_Contact_Freq = 10;

        public static String Identifier = "";
        public static String Name = "";

        public static int AllowMultipleInstances = 0;
        public static int UserBasedConfig = 0;

        // Playlist
        public static int Display_Default_Time = 12;
        public static int Display_Break_Time = 900;
        public static int Display_Default_Prio = 2;
        public static int Display_Web_Refresh = 300;
        public static int Display_Inactive_PowerOff = 180;
        public static int Display_Rotation = 0;
        public static int Display_Allow_Screensaver = 1;
        public static int Display_PowerOff = 1;
        public static int Display_Maximize = 0;
        public static int X = 0;
        public static int Y = 0;
        public static int Width = 1440;
        public static int Height = 900;

        // PlayMedia
        public static int Cache_Viewers = 1;

        // Sync
        public static int Sync_Contact_Freq = 10;
        public static int Sync_Day_Start = 1;
        public static int Sync_Day_End = 7;
        public static int Sync_Time_Start = 0;
        public static int Sync_Time_End = 1439;
        public static int Sync_Size_Limit = 0;
        public static int Sync_Look_Ahead = 30;
        public static int Sync_History_Freq = 3600;

        public static int Web_Sampling_Time = 4;
        public static int Web_TimeOut = 45;
        public static int Web_Fail_TimeOut = 60;

        /// <summary>
        /// Both values are in seconds, as InitItem adds them with AddSeconds when the configured
        /// init and load timeouts cannot be read.
        /// </summary>
        public static int VInit_Timeout = 10;
        public static int VLoad_Timeout = 20;
    }
}
