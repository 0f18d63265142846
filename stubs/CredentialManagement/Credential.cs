// Stand-in for the CredentialManagement package (not served here): a generic credential in the
// Windows Credential Manager, read and written through advapi32 (CredRead, CredWrite, CredFree).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CredentialManagement
{
    public enum CredentialType
    {
        Generic = 1
    }

    public enum PersistanceType
    {
        LocalComputer = 2
    }

    public class Credential : IDisposable
    {
        public string Target { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public CredentialType Type { get; set; } = CredentialType.Generic;
        public PersistanceType PersistanceType { get; set; } = PersistanceType.LocalComputer;

        public bool Exists()
        {
            IntPtr pointer;
            if (!CredRead(Target, Type, 0, out pointer))
                return false;
            CredFree(pointer);
            return true;
        }

        public bool Load()
        {
            IntPtr pointer;
            if (!CredRead(Target, Type, 0, out pointer))
                return false;
            try
            {
                var native = (NativeCredential)Marshal.PtrToStructure(pointer, typeof(NativeCredential));
                Username = native.UserName;
                Password = native.CredentialBlobSize == 0 ? string.Empty
                    : Marshal.PtrToStringUni(native.CredentialBlob, (int)native.CredentialBlobSize / 2);
            }
            finally
            {
                CredFree(pointer);
            }
            return true;
        }

        public bool Save()
        {
            byte[] blob = Encoding.Unicode.GetBytes(Password ?? string.Empty);
            var native = new NativeCredential
            {
                Type = Type,
                TargetName = Target,
                UserName = Username,
                Persist = PersistanceType,
                CredentialBlobSize = (uint)blob.Length,
                CredentialBlob = Marshal.AllocCoTaskMem(Math.Max(blob.Length, 1))
            };
            try
            {
                Marshal.Copy(blob, 0, native.CredentialBlob, blob.Length);
                return CredWrite(ref native, 0);
            }
            finally
            {
                Marshal.FreeCoTaskMem(native.CredentialBlob);
            }
        }

        public void Dispose()
        {
            Password = null;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NativeCredential
        {
            public uint Flags;
            public CredentialType Type;
            public string TargetName;
            public string Comment;
            public long LastWritten;
            public uint CredentialBlobSize;
            public IntPtr CredentialBlob;
            public PersistanceType Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, CredentialType type, int flags, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredWrite(ref NativeCredential credential, uint flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);
    }
}
