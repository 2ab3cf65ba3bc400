/*
 * Serializable group record: player reports, each naming the reported player, the reporter and a
 * reason, plus kick strings; both arrays start empty.
 */
using System;

namespace ElteVan.Mimicry.Game.Reports
{
    [Serializable]
    public class GroupData
    {
        public GroupReport[] reports = Array.Empty<GroupReport>();
            
        public string[] kicks = Array.Empty<string>();
    }

    [Serializable]
    public class GroupReport
    {
        public string playerId;
            
        public string reporterId;
            
        public UI.Menus.Components.ReportReason reason;
    }
}
