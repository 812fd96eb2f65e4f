/*
 * Reads and writes one INI file through the Windows kernel32 profile-string functions. The
 * constructor resolves the path, by default the running assembly's name plus ".ini" relative to
 * the current directory, and writes a header of comment lines if the file is missing. Read, Write
 * and the delete helpers all use that assembly name as the default section.
 */
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EPR.FrameworkLogic
{
    class IniFile // revision IniFile V1.2
    {
        string Path;
        string EPRNote = "; Evolved Police Response - V1.2 - By DraviTra\r\n" +
            "; ----------------------------------------------\r\n" +
            "; If you wish to restore the original settings, just delete this ini file.\r\n" +
            "; Highly Recommended to change this in-game instead of in this ini file.\r\n" +
            "; ----------------------------------------------";
        /// <summary>
        /// Assembly name, used both for the default file name and as the default section.
        /// </summary>
        string EXE = Assembly.GetExecutingAssembly().GetName().Name;

        internal IniFile(string IniPath = null)
        {
            if (!File.Exists(IniPath ?? EXE + ".ini"))
            {
                Path = new FileInfo(IniPath ?? EXE + ".ini").FullName;
                File.WriteAllText(Path, EPRNote);
            }
            else
            {
                Path = new FileInfo(IniPath ?? EXE + ".ini").FullName;
            }
        }

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString", CharSet = CharSet.Unicode)]
        static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        internal void ResetFile()
        {
            // Overwrites the file with only the header lines, which removes every section and key.
            File.WriteAllText(Path, EPRNote);
        }

        internal string Read(string Key, string Section = null)
        {
            StringBuilder RetVal = new StringBuilder(255);
            // A missing key returns an empty string, and values longer than 254 characters are cut
            // to fit the 255-character buffer.
            GetPrivateProfileString(Section ?? EXE, Key, "", RetVal, 255, Path);
            return RetVal.ToString();
        }

        internal void NormalWriteNextLine(string text)
        {
            File.WriteAllText(Path, File.ReadAllText(Path) + "\n" + text);
        }

        internal void Write(string Key, string Value, string Section = null)
        {
            WritePrivateProfileString(Section ?? EXE, Key, Value, Path);
        }

        internal void DeleteKey(string Key, string Section = null)
        {
            // Passing a null value makes WritePrivateProfileString delete the key.
            Write(Key, null, Section ?? EXE);
        }

        internal void DeleteSection(string Section = null)
        {
            // A null key and a null value delete the whole section.
            Write(null, null, Section ?? EXE);
        }

        internal bool KeyExists(string Key, string Section = null)
        {
            // A key that is present but has an empty value counts as missing.
            return Read(Key, Section).Length > 0;
        }
    }
}
