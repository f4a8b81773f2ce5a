/*
 * Shapes of tournament result data. One holds the caller's own entry and tournament next to the
 * winning player. The other is a per-entry list row with winner and seen-finish flags and the
 * related tournament and player.
 */
namespace DealOrNoDeal.Networking.Rest.Response
{
    public class TournamentWinnerResponse
    {
        public TournamentInfo myInfo;
        public WonPlayerInfo wonPlayerInfo;
    }

    public class TournamentInfo
    {
        public long entry;
        public Tournament tournament;
    }

    public class WonPlayerInfo
    {
        public PlayerInfoResponse player;
    }

    public class WinnerListItemInfo
    {
        public int id;
        public int entry;
        public bool winner;
        public bool seenFinish;
        public Tournament tournament;
        public PlayerInfoResponse player;
    }
}
