// Stand-in for the client program's file system: local files, all in the mailbox given to it.
namespace De.Lantavo.Stubs
{
    using De.Lantavo.Common.FileSystem;
    using System;
    using System.IO;
    using System.Security.Cryptography;
    public class LantavoLocalFileSystemFactory : ILantavoFileSystemFactory
    {
        private readonly int _mailboxId;
        public LantavoLocalFileSystemFactory(int mailboxId)
        {
            _mailboxId = mailboxId;
        }
        public ILantavoFileInfo CreateFileInfo(string path)
        {
            return new LantavoLocalFileInfo(new FileInfo(path), _mailboxId);
        }
        private sealed class LantavoLocalFileInfo : ILantavoFileInfo
        {
            private readonly FileInfo _fileInfo;
            public LantavoLocalFileInfo(FileInfo fileInfo, int mailboxId)
            {
                _fileInfo = fileInfo;
                MailboxId = mailboxId;
            }
            public string FullPath
            {
                get { return _fileInfo.FullName; }
            }
            public string DisplayName
            {
                get { return _fileInfo.Name; }
            }
            public int MailboxId { get; }
            private string _fingerprint;
            /// <summary>
            /// The SHA-256 of the content, empty for a missing file; read once.
            /// </summary>
            public string Fingerprint
            {
                get { return _fingerprint ?? (_fingerprint = Exists ? Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(FullPath))) : string.Empty); }
            }
            public long Size
            {
                get { return Exists ? _fileInfo.Length : 0; }
            }
            public DateTime? TimeStamp
            {
                get { return Exists ? _fileInfo.LastWriteTime : (DateTime?)null; }
            }
            public bool Exists
            {
                get { return File.Exists(FullPath); }
            }
        }
    }
}
