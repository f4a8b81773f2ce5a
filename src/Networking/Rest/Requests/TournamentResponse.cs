/*
 * One page of a paged tournament listing: the page's items, the page index and size, and the total
 * page and item counts.
 */
using DealOrNoDeal.Networking.Rest.Response;
using System.Collections.Generic;

namespace DealOrNoDeal.Networking.Rest.Requests
{
    public class TournamentResponse
    {
        public List<TournamentItem> items { get; set; }
        public int totalPages { get; set; }
        public int totalItems { get; set; }
        public int page { get; set; }
        public int size { get; set; }
    }
}
