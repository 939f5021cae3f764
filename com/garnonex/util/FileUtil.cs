/*
 * Small file helpers that write a whole string as UTF-8, read a whole file back as a string, and
 * list the files in a directory that end in given extensions.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace com.garnonex.util {
    public class FileUtil {
        public static void WriteStringToFile(string fileNamePath, string fileString) {
            // Passing false means overwrite, so any existing content is replaced.
            StreamWriter wrtr = new StreamWriter(fileNamePath, false, Encoding.UTF8);
            wrtr.Write(fileString);
            wrtr.Close();
        }

        public static string ReadStringFromFile(string fileNamePath) {
            StringBuilder sb = new StringBuilder();
            char[] recBuff = new char[1024];
            long readChars = 0;
            int recLen = 1024;

            using (StreamReader rdr = new StreamReader(fileNamePath, Encoding.UTF8)) {
                long dataLength = rdr.BaseStream.Length;
                // recLen starts at 1024 only to enter the loop; Read returns 0 at end of file,
                // which appends nothing and ends it.
                while (recLen > 0) {
                    recLen = rdr.Read(recBuff, 0, 1024);
                    sb.Append(recBuff, 0, recLen);
                    readChars += recLen;
                }
            }
            return sb.ToString();
        }

        public static List<string> ListFiles(string dirPath, string[] exts) {

            List<string> files = new List<string>();

            // A missing directory is created, so the result is an empty list rather than an error.
            if (!Directory.Exists(dirPath)) {
                Directory.CreateDirectory(dirPath);
            }

            var dirInfo = new DirectoryInfo(dirPath);
            foreach (FileInfo file in dirInfo.GetFiles("*")) {
                // skip the files that do not have at least one of the exts extension
                foreach (string ext in exts) {
                    // Matching ignores case, so ext "txt" matches "NOTES.TXT"; a file is added
                    // once per matching entry, so a repeated extension lists it twice.
                    if (file.FullName.ToUpper().EndsWith("." + ext.ToUpper())) {
                        files.Add(file.FullName);
                    }
                }
            }

            return files;
        }
    }
}
