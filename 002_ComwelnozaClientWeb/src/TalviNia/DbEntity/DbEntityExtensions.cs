/*
 * Looks up an entity of any class type by key, through the context's set for that type.
 */
using System.Data.Entity;

namespace TalviNia.DbEntity
{
    /// <summary>
    /// 数据实体的查找
    /// </summary>
    public static class DbEntityExtensions
    {
        /// <summary>
        /// 按主键查找一个实体，没有时为 null
        /// </summary>
        public static T Find<T>(this DbContext entity, object id) where T : class
        {
            return entity.Set<T>().Find(id);
        }
    }
}
