/*
 * Result of detecting a file; PageDetails starts empty and is get-only, so it is filled but never
 * replaced, and the example program previews its first page.
 */
namespace De.Lantavo.Common.Model
{
    using System;
    using System.Collections.Generic;
    public class LantavoFileDetail
    {
        public List<LantavoPageDetail> PageDetails { get; } = new List<LantavoPageDetail>();
        public string OriginalFileName { get; set; }
        public string DownloadFilePath { get; set; }
        public LantavoFileType FileType { get; set; }
        public LantavoImageDataFormat ImageDataFormat { get; set; }
        public string HashCode { get; set; }
        public long FileSizeInBytes { get; set; }
        public DateTime FilePoolFileLastModified { get; set; }
    }
}
