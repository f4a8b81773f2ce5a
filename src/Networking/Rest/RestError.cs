/*
 * Fields of a server error body: timestamp, HTTP status code, error name, message text and request
 * path.
 */
using System;
using DCCommons.Networking.Rest;

namespace DealOrNoDeal.Networking.Rest
{
    public class RestError : DCRestError
    {
        public DateTime Timestamp;
        public int Status;
        public string Error;
        public string Message;
        public string Path;
    }
}
