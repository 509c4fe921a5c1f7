// Working replacement of the company framework's FileUtil, written from its callers.
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace MTUnity.Utils
{
    public static class FileUtil
    {
        /// <summary>
        /// Writes UTF-8 text (no byte-order mark). Creates the folder, writes a temporary file
        /// beside the target and then replaces the target with it, so a failed write leaves the
        /// old file whole. Errors are logged, not thrown.
        /// </summary>
        public static void SafeWriteAllText(string path, string text)
        {
            string tempPath = path + ".tmp";
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllText(tempPath, text ?? string.Empty, new UTF8Encoding(false));
                File.Move(tempPath, path, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Debug.LogError("FileUtil.SafeWriteAllText failed for " + path + ": " + e.Message);
                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>The file's bytes, or null when it is missing or cannot be read.</summary>
        public static byte[] SafeReadAllBytes(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return null;
                }
                return File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Debug.LogError("FileUtil.SafeReadAllBytes failed for " + path + ": " + e.Message);
                return null;
            }
        }
    }
}
