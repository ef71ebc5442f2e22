/*
 * Reads and writes settings files that hold JSON, by default under a QueuingSystem folder in the
 * machine-wide application data directory. Read and Save wrap ReadConfig and SaveConfig with
 * relative paths and convert through JsonUtils.
 */
using System;
using System.IO;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 本地配置文件（*.ini 存 JSON）：相对路径放在 CommonApplicationData\QueuingSystem 下
    /// </summary>
    public static class ConfigHelper
    {
        public static string GetPath(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QueuingSystem", fileName);
        }

        /// <summary>
        /// fullPath 为 false 时 fileName 相对于 GetPath
        /// </summary>
        public static T ReadConfig<T>(string fileName, bool fullPath)
        {
            string path = fullPath ? fileName : GetPath(fileName);
            // A missing file yields default(T), which is null for reference types and 0 for
            // numbers, instead of throwing, so callers must handle that value.
            return File.Exists(path) ? JsonUtils.JsonDeserialize<T>(File.ReadAllText(path)) : default(T);
        }

        /// <summary>
        /// 保存文本；append 为 true 时追加到文件末尾
        /// </summary>
        public static void SaveConfig(string fileName, string text, bool fullPath, bool append = false)
        {
            string path = fullPath ? fileName : GetPath(fileName);
            // Creates the parent folder first so the first save on a fresh machine succeeds; it
            // does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (append)
            {
                File.AppendAllText(path, text);
            }
            else
            {
                File.WriteAllText(path, text);
            }
        }

        public static T Read<T>(string fileName)
        {
            return ReadConfig<T>(fileName, false);
        }

        public static void Save<T>(string fileName, T value)
        {
            // Save passes append as false, so the whole file is replaced with the new JSON.
            SaveConfig(fileName, JsonUtils.JsonSerializer(value), false);
        }
    }
}
