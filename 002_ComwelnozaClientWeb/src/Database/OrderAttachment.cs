/*
 * Holds one file attached to an order, with its stored path and URLs, thumbnail, size, uploader
 * and a soft-delete flag, and ties it to its order through OrderNo and the Order reference.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
    public class OrderAttachment
    {
        public int AttachmentNo { get; set; }
        public string OrderNo { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string Creator { get; set; }
        public System.DateTime Createtime { get; set; }
        public bool IsDeleted { get; set; }
        public string FileTypeImage { get; set; }
        public bool UploadByCustomer { get; set; }
        public string ThumbnailPath { get; set; }
        public string ThumbnailUrl { get; set; }
        public string FileUrl { get; set; }
        /// <summary>
        /// FileSize is nullable, so an attachment row may carry no recorded size.
        /// </summary>
        public Nullable<decimal> FileSize { get; set; }
    
        public virtual Order Order { get; set; }
    }
}
