/*
 * Moves a file to a destination path and creates the destination's folder first if it is missing.
 * Any exception, such as a missing source file, is caught and turned into false.
 */
using System;
using System.IO;

namespace BrataVan.Helpers
{
    public static class FileHelper
    {
        public static bool MoveFile(string sourceFile, string destinationPath)
        {
            try
            {
                string directoryPath = Path.Combine(Path.GetDirectoryName(destinationPath));
                // CreateDirectory also creates any missing parent folders along the destination
                // path.
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                if (!File.Exists(destinationPath))
                {              
                    File.Move(sourceFile, destinationPath, false);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
