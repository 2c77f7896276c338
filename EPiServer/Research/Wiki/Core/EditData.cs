/*
 * Holds a DateTime timestamp and a user string as one value.
 */
using System;

namespace EPiServer.Research.Wiki.Core
{
    public struct EditData
    {
        public DateTime Timestamp;
        public string User;
    }
}
