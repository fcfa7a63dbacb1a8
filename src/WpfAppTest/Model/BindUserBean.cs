/*
 * Holds one page of bound accounts. It keeps paging counters and previous/next flags, plus a list
 * of ItemDto entries, each pairing an account with a bind time kept as a string.
 */
using System.Collections.Generic;

namespace WpfAppTest.Model
{
    internal class BindUserBean
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; set; }
        public int IndexFrom { get; set; }
        public bool HasPreviousPage { get; set; }
        public bool HasNextPage { get; set; }
        public List<ItemDto> Items { get; set; }

        public class ItemDto
        {
            public string Account { get; set; }
            public string BindStudentCodeTime { get; set; }
        }
    }
}
