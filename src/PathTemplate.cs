/*
 * Builds the server config file path from a root folder that must be set first: a cfgFolderPath of
 * D:\app gives D:\app\Config\ServerConfig.ini, and a null root gives \Config\ServerConfig.ini.
 */
namespace ObjServer.code
{
    public class PathTemplate
    {
        /*项目相关文件夹*/
        public const string CONFIG_PATH = @"\Config";
        /*配置文件夹相关文件路径*/
        public const string SERVER_CONFIG = @"\ServerConfig.ini";
        /*根目录文件夹路径 是由外部实际赋值的*/
        public static string cfgFolderPath;

        public static string ConfigPath
        {
            get
            {
                return cfgFolderPath + CONFIG_PATH;
            }
        }
        public static string ServerConfig
        {
            get
            {
                return ConfigPath + SERVER_CONFIG;
            }
        }

    }
}
