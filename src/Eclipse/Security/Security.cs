/*
 * Produces two fingerprints: a SHA-1 hex digest of the running executable's bytes, and a key
 * derived from machine and user details. GetExecutableHash gets those bytes from GetExecutableMS,
 * which reads them through a temporary copy. GetUserKey and GetUserKeyBin both pass the text from
 * GetOperatingSystemInfo through GetHash, and return the result as hex or as raw bytes.
 */
using System;
using System.Text;
using Eclipse_Developer.IO;
using Eclipse_Developer.Helpers;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Eclipse.Security
{
    public abstract class Security
    {
        public static string GetExecutableHash()
        {
            MemoryStream ms = GetExecutableMS();
            EndianIO io = new EndianIO(ms, EndianType.BigEndian);
            io.Open();
            string hash = ExtraFunctions.BytesToHexString(SHA1.Create().ComputeHash(io.In.ReadBytes((int)io.In.BaseStream.Length)));
            io.Close();
            ms.Close();
            return hash;
        }
        public static string GetUserKey()
        {
            return ExtraFunctions.BytesToHexString(GetHash(GetOperatingSystemInfo()));
        }
        public static byte[] GetUserKeyBin()
        {
            return GetHash(GetOperatingSystemInfo());
        }
        public static void ClearProgramDebugCache()
        {

        }
        public static MemoryStream GetExecutableMS()
        {
            try
            {
                // The copy goes to the root of the drive the program starts from; for example,
                // startup path C:\Tools gives C:\AlterationTempExecutableData. An existing file
                // there is deleted first because File.Copy without overwrite throws if the target
                // exists.
                string name = string.Format("{0}:\\AlterationTempExecutableData", Application.StartupPath[0]);
                if (File.Exists(name))
                {
                    File.Delete(name);
                }
                File.Copy(Application.ExecutablePath, name);
                BinaryReader current = new BinaryReader(new FileStream(name, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
                byte[] data = current.ReadBytes((int)current.BaseStream.Length);
                MemoryStream mstr = new MemoryStream(data);
                current.Close();
                File.Delete(name);
                return mstr;
            }
            catch
            {
                // Any failure in copying or reading ends the process with exit code 0, so the null
                // return is never reached.
                Environment.Exit(0);
                return null;
            }
        }
        private static string GetOperatingSystemInfo()
        {
            string info = "Eclipse Security Data" + Environment.NewLine;
            info += Environment.MachineName + Environment.NewLine;
            info += Environment.ProcessorCount + Environment.NewLine;
            info += Environment.SystemDirectory + Environment.NewLine;
            info += Environment.OSVersion.Version + Environment.NewLine;
            info += Environment.UserName + Environment.NewLine;
            return info;
        }
        private static byte[] GetHash(string str)
        {
            SHA1 sha = SHA1.Create();
            byte[] output = sha.ComputeHash(ASCIIEncoding.ASCII.GetBytes(str));
            // Each byte but the last is XORed with the one after it, working left to right, so it
            // meets the next byte before that byte changes. For example, bytes 0x0F, 0xF0 become
            // 0xFF, 0xF0, and the last byte stays as hashed.
            for (int i = 0; i < output.Length - 1; i++)
            {
                output[i] ^= output[i + 1];
            }
            return output;
        }
    }
}
