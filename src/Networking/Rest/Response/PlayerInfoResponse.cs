/*
 * Player profile data as read from the server. The mixed-case field names still bind, because
 * Newtonsoft matches JSON names without regard to case.
 */
using System;

namespace DealOrNoDeal.Networking.Rest.Response
{
    public class PlayerInfoResponse
    {
        public int id;
        public string Email;
        public string FirstName;
        public string username;
        public string LastName;
        public int AvailablePlays;
        public DateTime AvailablePlaysNextUpdateTime;
        public long fbID;
        public long totalWinAmount;
        public DateTime SubscriptionExpireDate;
    }
}
