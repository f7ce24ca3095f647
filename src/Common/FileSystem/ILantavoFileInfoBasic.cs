/*
 * Read-only description of a file; the time stamp is nullable and may be absent.
 */
namespace De.Lantavo.Common.FileSystem
{
    using System;
    public interface ILantavoFileInfoBasic
    {
        string FullPath { get; }
        string DisplayName { get; }
        int MailboxId { get; }
        string Fingerprint { get; }
        long Size { get; }
        DateTime? TimeStamp { get; }
    }
}
