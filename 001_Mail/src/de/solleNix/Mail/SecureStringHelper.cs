/*
 * Converts passwords between plain strings and SecureString, and decrypts DPAPI-protected bytes
 * back into text. Reading a SecureString copies it to unmanaged memory, which is wiped afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace de.solleNix.Mail
{
    public class SecureStringHelper
    {
        public string ConvertToUnsecureString(byte[] securePassword)
        {
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            byte[] rawSecret = null;
            try
            {
                // Decryption uses the current Windows user's key, so the bytes must have been
                // protected by that user with the same entropy.
                rawSecret = ProtectedData.Unprotect(securePassword, salt, DataProtectionScope.CurrentUser);
            }
            catch (Exception e)
            {
                Log("StringHelper Ex: {0} Stack: {1}",e.Message, e.StackTrace);
            }
            // The decrypted bytes are read as UTF-16, so they must have been encoded that way
            // before protection.
            return Encoding.Unicode.GetString(rawSecret);
        }

        private void Log(string value, params object[] par) { }

        public string ConvertToUnsecureString(SecureString securePassword)
        {
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");

            IntPtr unmanagedString = IntPtr.Zero;

            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs even when PtrToStringUni throws, overwriting the unmanaged copy with zeros
                // before freeing it.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }


        public SecureString ConvertToSecureString(string unsecureString)
        {
            SecureString theSecure = new SecureString();

            foreach (char c in unsecureString)
            {
                theSecure.AppendChar(c);
            }

            // Once read-only, callers can no longer append to or alter the password.
            theSecure.MakeReadOnly();
            return theSecure;

        }

        public SecureString ConvertToSecureString(char[] unsecureArray)
        {
            SecureString theSecure = new SecureString();

            foreach (char c in unsecureArray)
            {
                theSecure.AppendChar(c);
            }
            theSecure.MakeReadOnly();
            return theSecure;

        }
    }
}
