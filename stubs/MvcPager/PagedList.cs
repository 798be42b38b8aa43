// Stands in for Webdiyer MvcPager (not served here): the paged list and the ToPagedList extension the web app calls.
using System.Collections.Generic;
using System.Linq;

namespace MvcPager
{
    /// <summary>One page of a sequence, with the page it is and how many items the whole sequence holds.</summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(IEnumerable<T> items, int pageIndex, int pageSize, int totalItemCount)
        {
            AddRange(items);
            CurrentPageIndex = pageIndex;
            PageSize = pageSize;
            TotalItemCount = totalItemCount;
        }

        public int CurrentPageIndex { get; private set; }
        public int PageSize { get; private set; }
        public int TotalItemCount { get; private set; }
    }

    public static class PageLinqExtensions
    {
        /// <summary>Takes page pageIndex (1-based) of pageSize items; the query runs in the database.</summary>
        public static PagedList<T> ToPagedList<T>(this IQueryable<T> allItems, int pageIndex, int pageSize)
        {
            if (pageIndex < 1) pageIndex = 1;
            var items = allItems.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
            return new PagedList<T>(items, pageIndex, pageSize, allItems.Count());
        }

        public static PagedList<T> ToPagedList<T>(this IEnumerable<T> allItems, int pageIndex, int pageSize)
        {
            return allItems.AsQueryable().ToPagedList(pageIndex, pageSize);
        }
    }
}
