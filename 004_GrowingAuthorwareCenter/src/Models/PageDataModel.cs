/*
 * Pairs a list of items of type T with a separate total count.
 */
using System.Collections.Generic;

namespace Growing.AuthorwareCenter.Models
{
    public class PageDataModel<T>
    {
        public int TotalCount { get; set; }

        public List<T> DataList { get; set; }
    }
}
