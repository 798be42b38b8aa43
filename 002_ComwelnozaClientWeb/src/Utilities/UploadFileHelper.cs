/*
 * Copies the attachments of one entity into another entity of the same type through reflection.
 * The attachment collection is found by its element type, not by its name. Nothing is saved here;
 * only the target's in-memory collection changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 附件上传辅助：新建单据时，把随单据提交的临时附件转到新建的单据下
    /// </summary>
    public class UploadFileHelper
    {
        /// <summary>
        /// 把 source 上的附件集合（类型为 ICollection&lt;TAttachment&gt; 的属性，如 Order.OrderAttachment）
        /// 中的附件加入 target 的同一集合，随 target 一起保存
        /// </summary>
        public void MoveTempAttachmentToNew<TEntity, TAttachment>(TEntity source, TEntity target)
            where TEntity : class
            where TAttachment : class
        {
            // Passing the same object on both sides would copy a collection onto itself, so the
            // method returns with no change.
            if (source == null || target == null || ReferenceEquals(source, target))
            {
                return;
            }
            // Takes the first readable property that GetProperties returns whose type fits
            // ICollection<TAttachment>; if there are two such properties, the second is ignored.
            var property = typeof(TEntity).GetProperties()
                .FirstOrDefault(p => typeof(ICollection<TAttachment>).IsAssignableFrom(p.PropertyType) && p.CanRead);
            if (property == null)
            {
                return;
            }
            var tempAttachments = property.GetValue(source) as ICollection<TAttachment>;
            var newAttachments = property.GetValue(target) as ICollection<TAttachment>;
            if (tempAttachments == null || newAttachments == null)
            {
                return;
            }
            // ToList takes a snapshot first, so adding to the target cannot disturb the loop if
            // both properties return the same collection; null items are dropped.
            foreach (var attachment in tempAttachments.Where(a => a != null).ToList())
            {
                // Skips attachments already present; Contains uses the attachment type's Equals,
                // which is reference equality unless that type overrides it.
                if (!newAttachments.Contains(attachment))
                {
                    newAttachments.Add(attachment);
                }
            }
        }
    }
}
