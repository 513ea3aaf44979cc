/*
 * Connects the process to a UNC share with explicit credentials through the NetUseAdd and
 * NetUseDel functions of NetApi32.dll. Login stores the path and credentials in fields, then
 * NetUseWithCredentials registers the connection. NetUseDelete later removes the connection for
 * the stored path, so it belongs after a Login. LastError keeps the last return code.
 */
using System;
using System.Runtime.InteropServices;

namespace QuavoZa.Communication.LocalNetwork
{
    //Probably needs admin or service rights: http://support.microsoft.com/kb/211145
    public class UNCAccess
    {
        string sUNCPath;
        string sUser;
        string sPassword;
        string sDomain;
        int iLastError;

        /// <summary>
        /// Sequential Unicode layout lets the marshaller pass this as the level 2 structure
        /// NetUseAdd is called with, so the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct USE_INFO_2
        {
            internal string ui2_local;
            internal string ui2_remote;
            internal string ui2_password;
            internal uint ui2_status;
            internal uint ui2_asg_type;
            internal uint ui2_refcount;
            internal uint ui2_usecount;
            internal string ui2_username;
            internal string ui2_domainname;
        }

        [DllImport("NetApi32.dll", SetLastError=true, CharSet = CharSet.Unicode )]
        static internal extern uint NetUseAdd(
            string UncServerName,
            uint Level,
            ref USE_INFO_2 Buf,
            out uint ParmError);

        [DllImport("NetApi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static internal extern uint NetUseDel(
            string UncServerName,
            string UseName,
            uint ForceCond);

        public UNCAccess()
        {
            
        }
        /// <summary>
        /// Connects at once. The bool from Login is dropped, and a failed connection surfaces as
        /// the exception Login throws.
        /// </summary>
        public UNCAccess(string UNCPath, string User, string Domain, string Password)
        {
            this.Login(UNCPath, User, Domain, Password);
        }

        public int LastError
        {
            get { return iLastError; }
        }

        /// <summary>
        /// Drops one trailing backslash, so "\\server\share\" becomes "\\server\share", the same
        /// form NetUseDelete later passes. Login never returns false: it returns true or throws.
        /// </summary>
        public bool Login(string UNCPath,string User, string Domain, string Password)
        {
            sUNCPath = UNCPath;
            if (sUNCPath.EndsWith("\\"))
            {
                sUNCPath = sUNCPath.Substring(0, sUNCPath.Length - 1);
            }
            sUser = User;
            sPassword = Password;
            sDomain = Domain;
            return NetUseWithCredentials();
        }

        private bool NetUseWithCredentials()
        {
            try
            {
                uint returncode;
                USE_INFO_2 useinfo;
                uint paramErrorIndex;

                useinfo = new USE_INFO_2();

                useinfo.ui2_remote = sUNCPath;
                useinfo.ui2_username = sUser;
                useinfo.ui2_domainname = sDomain;
                useinfo.ui2_password = sPassword;
                useinfo.ui2_asg_type = 0;
                useinfo.ui2_usecount = 1;
                // A non-zero return code is stored in LastError and turned into a Win32Exception,
                // so the catch below handles every failure the same way.
                returncode = NetUseAdd(null, 2, ref useinfo, out paramErrorIndex);
                iLastError = (int)returncode;
                if (returncode == 0)
                {
                    return true;
                }
                throw new System.ComponentModel.Win32Exception(iLastError);
            }
            catch (Exception ex)
            {
                //Check if we have access
                try
                {
                    // A failed NetUseAdd still counts as success when the share folder can be
                    // reached. Otherwise the original error is wrapped in a new exception.
                    bool b = System.IO.Directory.Exists(sUNCPath);
                    if (b)
                    {
                        return true;
                    }
                }
                catch { }
                throw new System.Exception("Could not logon to share {" + sUNCPath + "}. See inner exception for details.", ex);
            }
        }

        public bool NetUseDelete()
        {
            try
            {
                uint returncode;
                returncode = NetUseDel(
                    null,
                    sUNCPath,
                    2
                    );

                iLastError = (int)returncode;
                return (returncode == 0);
            }
            catch
            {
                // An exception from the call itself, rather than a non-zero code, records the
                // thread's last Win32 error instead.
                iLastError = Marshal.GetLastWin32Error();
                return false;
            }
        }
    }
}
