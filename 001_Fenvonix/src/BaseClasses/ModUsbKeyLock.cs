using System.Runtime.InteropServices;
using System.Windows;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// P/Invoke bindings for the dongle library. Every function returns an int status to compare
    /// with the LC_ codes below, where 0 is success. byte[] arguments are passed as bare pointers
    /// with no length, so callers must allocate the sizes the comments give: at least 512 bytes for
    /// read, write and update, exactly 8 for encrypt and decrypt, and 24 for set and change
    /// password.
    /// </summary>
    public static class ModUsbKeyLock
    {
		#region " USB Key 관련 함수 DLL Import "
        // 
        // open device
        //
        // vendor
        // [in] vendor key, 0--use 0xa3e5440b
        //
        // index
        // [in] device index, start at 0
        //
        // handle
        // [out] device handle
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_open(int vendor, int index, ref int handle);

        //
        // close device
        //
        // handle
        // [in] device handle
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_close(int handle);

        //
        // verify password
        //
        // handle
        // [in] device handle
        //
        // type
        // [in] password type(user, developer)
        // LC_PASSWORD_USER --user password
        // LC_PASSWORD_DEVELOPER --developer password
        //
        // passwd
        // [in/out] password buffer pointer
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_passwd(int handle, int type, byte[] passwd);

        //
        // read data
        //
        // handle
        // [in] device handle
        //
        // block
        // [in] block number to read
        //
        // buffer
        // [in/out] data buffer pointer, must >= 512 bytes in win32
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_read(int handle, int block, byte[] buffer);

        //
        // write data
        //
        // handle
        // [in] device handle
        //
        // block
        // [in] block number to write
        //
        // buffer
        // [in/out] data buffer pointer, must >= 512 bytes
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_write(int handle, int block, byte[] buffer);

        //
        // encrypt
        //
        // handle
        // [in] device handle
        //
        // plaintext
        // [in] plaintext, must = 8 bytes
        //
        // ciphertext
        // [out] ciphertext, must = 8 bytes
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_encrypt(int handle, byte[] plaintext, byte[] ciphertext);

        //
        // decrypt
        //
        // handle
        // [in] device handle
        //
        // plaintext
        // [out] plaintext, must = 8 bytes
        //
        // ciphertext
        // [in] ciphertext, must = 8 bytes
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_decrypt(int handle, byte[] ciphertext, byte[] plaintext);

        //
        // set password
        //
        // handle
        // [in] device handle
        //
        // type
        // [in] password type(user, developer)
        // LC_PASSWORD_USER --user password
        // LC_PASSWORD_DEVELOPER --developer password
        //
        // newpasswd
        // [in] new password buffer pointer, must = 24 bytes
        //
        // retries
        // [in] max trie times set to this password, 0--unlimited
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_set_passwd(int handle, int type, byte[] newpasswd, int retries);

        //
        // change password
        //
        // handle
        // [in] device handle
        //
        // type
        // [in] password type(user, developer)
        // LC_PASSWORD_USER --user password
        // LC_PASSWORD_DEVELOPER --developer password
        //
        // oldpasswd
        // [in] old password buffer pointer, must = 24 bytes
        //
        // newpasswd
        // [in] new password buffer pointer, must = 24 bytes
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_change_passwd(int handle, int type, byte[] oldpasswd, byte[] newpasswd);

        //
        // get hardware information
        //
        // handle
        // [in] device handle
        //
        // info
        // [out] pointer to the hardware information structure, developer number + serialnumber + 4 bytes reserved
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_get_hardware_info(int handle, ref LC_hardware_info info);

        //
        // get sofeware information
        //
        // info
        // [out] pointer to the software information structure, version number + 4 bytes reserved
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_get_software_info(ref LC_software_info info);

        //
        // calculate password
        //
        // handle
        // [in] device handle
        //
        // buffer
        // [in] update package buffer pointer, must >= 512 bytes
        [DllImport("lc1.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern int LC_update(int handle, byte[] buffer);

        /// <summary>
        /// Sequential layout is 4 + 8 + 4 + 4 = 20 bytes. The marshaller copies exactly 8 serial
        /// bytes through ByValArray, so serialNumber must hold 8 elements when passed in. CharSet
        /// has no effect, since there are no string fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct LC_hardware_info
        {
            public int developerNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] serialNumber;
            public int setDate;
            public int reservation;
        }

        /// <summary>
        /// C# structs default to sequential layout, so this marshals as two 4-byte ints, 8 bytes in
        /// total.
        /// </summary>
        public struct LC_software_info
        {
            public int version;
            public int reservation;
        }
        #endregion

        #region " USB Key 결과값 관련 "
        /// <summary>
        /// These are uint while the functions return int, so compare after a cast. Every code shown
        /// fits in both types.
        /// </summary>
        public static uint LC_SUCCESS = 0x00,
            LC_OPEN_DEVICE_FAILED = 0x01,
            LC_FIND_DEVICE_FAILED = 0x02,
            LC_INVALID_PARAMETER = 0x03,
            LC_INVALID_BLOCK_NUMBER = 0x04,
            LC_HARDWARE_COMMUNICATE_ERROR = 0x05,
            LC_INVALID_PASSWORD = 0x06,
            LC_ACCESS_DENIED = 0x07,
            LC_ALREADY_OPENED = 0x08,
            LC_ALLOCATE_MEMORY_FAILED = 0x09,
            LC_INVALID_UPDATE_PACKAGE = 0x0A,
            LC_SYN_ERROR = 0x0B,
            LC_OTHER_ERROR = 0x0C;
        #endregion
    }
}
