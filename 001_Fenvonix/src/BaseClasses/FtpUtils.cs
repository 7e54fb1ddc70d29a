/*
 * Wraps FluentFTP calls for a file server using the host, user, password and port fixed at
 * construction. Each public operation opens its own connection through Connect, makes one
 * FluentFTP call on a path normalized by Remote, and disposes the client when the using block
 * ends. No connection or other state is shared between calls, so they can be made in any order.
 * Exceptions are swallowed and turned into false, or -1 for sizes. The only method that reports
 * why it failed is GetRequest_NoService, which passes the exception message back through its ref
 * parameter.
 */
using System;
using FluentFTP;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// 이미지/파일 서버(FTP) 작업 도구. 작업마다 접속하고 끊는다.
    /// 원격 경로의 '\' 는 '/' 로 바꿔서 쓴다.
    /// </summary>
    public class FtpUtils
    {
        private readonly string m_host;
        private readonly string m_user;
        private readonly string m_password;
        private readonly int m_port;

        public FtpUtils(string _host, string _user, string _password, string _port)
        {
            m_host = _host;
            m_user = _user;
            m_password = _password;
            // A port that does not parse, or parses to zero or less, falls back to the standard
            // FTP port: "abc" or "0" gives 21, while "2121" is kept.
            if (!int.TryParse(_port, out m_port) || m_port <= 0) m_port = 21;
        }

        /// <summary>
        /// Returns an already connected client, and the caller owns its disposal. A connection
        /// failure throws here, and the calling method's catch turns it into its failure result.
        /// </summary>
        private FtpClient Connect()
        {
            var client = new FtpClient(m_host, m_user, m_password, m_port);
            client.Connect();
            return client;
        }

        private static string Remote(string _path)
        {
            // Null becomes an empty string, and backslashes become slashes, so "img\car\a.jpg" is
            // sent as "img/car/a.jpg".
            return (_path ?? string.Empty).Replace('\\', '/');
        }

        /// <summary>
        /// 서버에 접속해서 _remotePath 목록을 읽을 수 있는지 본다. 실패하면 _msg 에 이유를 넣는다.
        /// </summary>
        public bool GetRequest_NoService(string _remotePath, ref string _msg)
        {
            try
            {
                using (var client = Connect())
                {
                    // The listing result is discarded. Reading it without an exception is what
                    // counts as success.
                    client.GetNameListing(Remote(_remotePath));
                }
                return true;
            }
            catch (Exception ex)
            {
                // _msg is written only on failure and keeps the caller's value when the check
                // succeeds.
                _msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// _parentPath 안에 _dirName(마지막 이름)의 폴더가 있는지
        /// </summary>
        public bool CheckFtpDir(string _parentPath, string _dirName)
        {
            // Keeps only the last segment of _dirName. "a\b\c\" becomes "a/b/c/", then "a/b/c",
            // and the segment is "c". With _parentPath "root/" the checked path is "root/c".
            string name = Remote(_dirName).TrimEnd('/');
            name = name.Substring(name.LastIndexOf('/') + 1);
            string path = Remote(_parentPath).TrimEnd('/') + "/" + name;
            try
            {
                using (var client = Connect())
                {
                    return client.DirectoryExists(path);
                }
            }
            catch (Exception)
            {
                // A connection error also returns false, so the caller cannot tell a missing
                // folder from an unreachable server.
                return false;
            }
        }

        public bool MakeDir(string _path)
        {
            try
            {
                using (var client = Connect())
                {
                    // Returns FluentFTP's own result rather than true.
                    return client.CreateDirectory(Remote(_path));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool RemoveDir(string _path)
        {
            try
            {
                using (var client = Connect())
                {
                    // Returns true whenever no exception is thrown.
                    client.DeleteDirectory(Remote(_path));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsFTPFileExsit(string _path)
        {
            try
            {
                using (var client = Connect())
                {
                    return client.FileExists(Remote(_path));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool DeleteFTP(string _path)
        {
            try
            {
                using (var client = Connect())
                {
                    client.DeleteFile(Remote(_path));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 파일 크기(byte). 없거나 실패하면 -1
        /// </summary>
        public long GetFileSize(string _path)
        {
            try
            {
                using (var client = Connect())
                {
                    return client.GetFileSize(Remote(_path));
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 로컬 파일을 _remoteDir 폴더에 올린다. _remoteName 이 비었으면 로컬 파일 이름을 쓴다.
        /// _isOverwrite 가 false 면 같은 이름의 파일이 이미 있을 때 그대로 둔다.
        /// </summary>
        public bool Upload(string _remoteDir, string _localPath, string _remoteName, bool _isOverwrite)
        {
            string name = string.IsNullOrEmpty(_remoteName) ? System.IO.Path.GetFileName(_localPath) : _remoteName;
            // With _remoteDir "up\cars\" and an empty _remoteName for "C:\x\a.jpg", the target is
            // "up/cars/a.jpg".
            string remote = Remote(_remoteDir).TrimEnd('/') + "/" + name;
            try
            {
                using (var client = Connect())
                {
                    // The final true asks FluentFTP to create missing remote folders. With
                    // _isOverwrite false, an existing file gives a Skipped status.
                    FtpStatus status = client.UploadFile(_localPath, remote, _isOverwrite ? FtpRemoteExists.Overwrite : FtpRemoteExists.Skip, true);
                    // Any status other than Failed, including Skipped, counts as success. An
                    // upload skipped because the file already exists therefore returns true.
                    return status != FtpStatus.Failed;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 서버 파일(_remotePath)을 로컬(_localPath)에 받는다.
        /// </summary>
        public bool Download(string _localPath, string _remotePath)
        {
            try
            {
                using (var client = Connect())
                {
                    // Only Success counts here, unlike Upload. The local path is passed through
                    // unchanged, not normalized by Remote.
                    return client.DownloadFile(_localPath, Remote(_remotePath)) == FtpStatus.Success;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
