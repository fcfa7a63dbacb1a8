/*
 * Describes one page of consumption records: page position, totals and previous/next flags, plus a
 * list of Items entries. Each entry keeps its identifiers as long, its points as double, and its
 * start, end and timestamps as strings. Member is typed object, so it accepts any value.
 */
using System.Collections.Generic;

namespace WpfAppTest.Model
{
    public class ConsumeRecord
    {
        public int IndexFrom { get; set; }
        public int PageIndex { get; set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; set; }
        public bool HasPreviousPage { get; set; }
        public bool HasNextPage { get; set; }
        public List<Items> Items { get; set; }

    }

    public class Items
    {
        public long No { get; set; }
        public long UserId { get; set; }
        public int TypeId { get; set; }
        public double ConsumptionPoint { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Function { get; set; }
        public int Platform { get; set; }
        public int Duration { get; set; }
        public int Status { get; set; }
        public object Member { get; set; }
        public long Id { get; set; }
        public string CreateTime { get; set; }
        public string UpdateTime { get; set; }

    }

}
