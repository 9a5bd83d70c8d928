/*
 * Checks the machine-bound key and executable hash from Eclipse.Security.Security against values
 * recomputed here with SHA-1. Each is compared as uppercase hex text, and the key also as raw
 * bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Eclipse_Developer.Tests
{
    public class SecurityTests
    {
        private static string Hex(byte[] data)
        {
            // BitConverter gives uppercase pairs joined by dashes, so bytes 0x0A, 0xFF become
            // "0A-FF" and then "0AFF".
            return BitConverter.ToString(data).Replace("-", "");
        }

        [Fact]
        public void TheUserKeyIsTheFoldedHashOfTheMachineText()
        {
            string text = "Eclipse Security Data" + Environment.NewLine + Environment.MachineName + Environment.NewLine +
                Environment.ProcessorCount + Environment.NewLine + Environment.SystemDirectory + Environment.NewLine +
                Environment.OSVersion.Version + Environment.NewLine + Environment.UserName + Environment.NewLine;
            byte[] hash = SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(text));
            // Each byte is XORed with the one after it, and the last of the 20 is kept as it is;
            // for hash bytes 0x12, 0x34 the first folded byte is 0x26.
            byte[] folded = hash.Select((b, i) => i < hash.Length - 1 ? (byte)(b ^ hash[i + 1]) : b).ToArray();

            Assert.Equal(folded, Eclipse.Security.Security.GetUserKeyBin());
            Assert.Equal(Hex(folded), Eclipse.Security.Security.GetUserKey());
        }

        [Fact]
        public void TheExecutableHashIsTheHashOfTheRunningExecutable()
        {
            byte[] executable = File.ReadAllBytes(Application.ExecutablePath);
            Assert.Equal(Hex(SHA1.Create().ComputeHash(executable)), Eclipse.Security.Security.GetExecutableHash());
        }
    }
}
