/*
 * Checks that the running assembly carries a valid strong-name signature and a given public key
 * token. VerifyStrongName asks the runtime's mscoree.dll to verify the executing assembly's file
 * with verification forced, and only when the call succeeds and reports the file as actually
 * verified does it pass to CheckToken. CheckToken compares the assembly's public key token byte by
 * byte with the expected token.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace DradeTec {
    internal sealed class StrongName {
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        private static extern bool StrongNameSignatureVerificationEx(
            string wszFilePath, bool fForceVerification, ref bool pfWasVerified
            );

        internal static bool VerifyStrongName() {
            Assembly me = Assembly.GetExecutingAssembly();
            bool wasVerified = false;

            if (StrongNameSignatureVerificationEx(me.Location, true, ref wasVerified)) {
                if (wasVerified){
                    byte[] key={0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
                    return CheckToken(me, key);
                }
            }
            return false;
        }
        /// <summary>
        /// Returns false on a length mismatch, on any differing byte, or when reading the assembly
        /// name fails with a missing file or bad image; null arguments throw instead.
        /// </summary>
        internal static bool CheckToken(Assembly asm, byte[] expectedToken) {
            if (asm == null) {
                throw new ArgumentNullException("assembly");
            }
            if (expectedToken == null) {
                throw new ArgumentNullException("expectedToken");
            }
            try {
                byte[] actual = asm.GetName().GetPublicKeyToken();
                if (actual.Length != expectedToken.Length)
                    return false;
                for (int idx = 0; idx < actual.Length; idx++) {
                    if (actual[idx] != expectedToken[idx]) return false;
                }
                return true;
            } catch (FileNotFoundException) {
                return false;
            } catch (BadImageFormatException) {
                return false;
            }
        }
    }
}
