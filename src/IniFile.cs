/*
 * Reads single values from an INI file. Each ReadString call rereads the whole file as UTF-8 and
 * tracks the current section line by line. It returns the trimmed text after the first '=' of the
 * first matching key in that section. A missing file, section or key gives the default.
 */
using System;
using System.IO;
using System.Text;

namespace renvofen.micaps3
{
    #region  ==============配置文件IniFile 定义==============
    /// <summary>
    /// 模块配置文件（UTF-8 的 INI）；文件、节或键不存在时取默认值
    /// </summary>
    public class IniFile
    {
        private string _path;

        public IniFile(string path)
        {
            // 路径用反斜杠拼成，换成本机的分隔符
            _path = path.Replace('\\', Path.DirectorySeparatorChar);
        }
        public string ReadString(string section, string key, string defaultValue)
        {
            if (!File.Exists(_path))
            {
                return defaultValue;
            }
            // current stays null until the first section header, so keys above any header match
            // only when section is null.
            string current = null;
            foreach (string text in File.ReadAllLines(_path, Encoding.UTF8))
            {
                string line = text.Trim();
                // Requiring equal > 0 skips lines with nothing before '='. Section and key names
                // are compared case-sensitively after trimming.
                int equal = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (current == section && equal > 0 && line.Substring(0, equal).Trim() == key)
                {
                    return line.Substring(equal + 1).Trim();
                }
            }
            return defaultValue;
        }
    }
    #endregion
}
