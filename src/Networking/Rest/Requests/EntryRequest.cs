/*
 * Request body pairing a tournament id with an entry value, serialized as tournamentId and entry.
 */
namespace DealOrNoDeal.Networking.Rest.Requests
{
    public class EntryRequest
    {
        public int tournamentId;
        public int entry;

        public EntryRequest(int tournamentId, int entry)
        {
            this.tournamentId = tournamentId;
            this.entry = entry;
        }
    }
}
