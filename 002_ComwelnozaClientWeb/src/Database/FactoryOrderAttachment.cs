/*
 * Holds one file attached to a factory order: its stored and served locations, a thumbnail, size
 * and visibility flags, plus a navigation reference back to the owning FactoryOrder.
 */
using System;

namespace Com._welnoza.ClientWeb.Database
{
    public class FactoryOrderAttachment
    {
        public int Id { get; set; }
        public string FactoryOrderNo { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string Creator { get; set; }
        public System.DateTime CreateTime { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsPublic { get; set; }
        public string FileTypeImage { get; set; }
        public string ThumbnailPath { get; set; }
        public string ThumbnailUrl { get; set; }
        public string FileUrl { get; set; }
        /// <summary>
        /// Nullable, so an unknown size is kept as null rather than as zero.
        /// </summary>
        public Nullable<decimal> FileSize { get; set; }
    
        public virtual FactoryOrder FactoryOrder { get; set; }
    }
}
