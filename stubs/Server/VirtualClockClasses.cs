// Stand-in for the HR server's virtual clock (not to be had): VirtualClockInClockOutMobile (and its
// kiosk twin) as PelneRix's VirtualClockInClockOutRemote and OfflineClockInOutHandler call it. The
// punches it keeps and the areas where punching is allowed come from data.json ("virtualClock").
using System;
using System.Collections.Generic;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerPunchArea
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double RadiusMeters { get; set; }
    }

    public class ServerPunch
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public DateTime When { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        // "mobile", or "offline" for a punch kept on the phone and sent later.
        public string Origin { get; set; }
    }

    public class ServerVirtualClock
    {
        // The clock device the phones punch on, and whether it asks for a face photo.
        public int DeviceId { get; set; }
        public bool FaceRecognition { get; set; }
        // How many punches the history shows, newest first.
        public int HistorySize { get; set; }
        public List<ServerPunchArea> Areas { get; set; } = new List<ServerPunchArea>();
        public List<ServerPunch> Punches { get; set; } = new List<ServerPunch>();

        public ServerPunch Add(int pEmployeeId, DateTime pWhen, double pLat, double pLon, string pOrigin)
        {
            ServerPunch punch = new ServerPunch { Id = Punches.Count == 0 ? 1 : Punches.Max(p => p.Id) + 1, EmployeeId = pEmployeeId, When = pWhen, Latitude = pLat, Longitude = pLon, Origin = pOrigin };
            Punches.Add(punch);
            return punch;
        }

        // Offline punches ([s badge, dt when, i device, i, i, i, i 5, s user, s password, ..., B picture, f lat, f lon, b sso],
        // OfflineClockInOutHandler.BuildRequestBuffer): each user is checked, then all are kept, or none.
        public void AddOffline(ServerData pData, RPCBuffer pEntries)
        {
            List<(ServerUser, RPCRecord)> entries = new List<(ServerUser, RPCRecord)>();
            foreach (RPCRecord entry in pEntries)
            {
                ServerUser user = pData.Users.Find(u => string.Equals(u.User, entry[7].asString, StringComparison.OrdinalIgnoreCase));
                if (user == null || (!entry[21].asBoolean && user.Password != entry[8].asString))
                    throw new ServerError("Offline punch refused: invalid user name or password for " + entry[7].asString + ".");
                entries.Add((user, entry));
            }
            foreach ((ServerUser user, RPCRecord entry) in entries)
                Add(user.EmployeeId, entry[1].asDateTime, entry[19].asFloat, entry[20].asFloat, "offline");
        }

        // Meters between two positions (haversine).
        public static double Distance(double pLat1, double pLon1, double pLat2, double pLon2)
        {
            double rad = Math.PI / 180, dLat = (pLat2 - pLat1) * rad, dLon = (pLon2 - pLon1) * rad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(pLat1 * rad) * Math.Cos(pLat2 * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }

    public class VirtualClock : ServerClass
    {
        private ServerVirtualClock Clock => Data.VirtualClock;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_GET_CONFIG_CONSIST_LOCATION: // [] -> the app reads nothing
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_BATIDASTIMER_TIME_GET: // [] -> TIME_SET [dt now]
                    reply.writeDateTimeField(true, DateTime.Now);
                    return (ApplicationRPCMessages.AM_BATIDASTIMER_TIME_SET, reply);
                case ApplicationRPCMessages.AM_GET_VIRTUAL_CLOCK_DEVICE_INFO: // [] -> [i deviceId, b face]
                    reply.writeIntField(true, Clock.DeviceId);
                    reply.writeBoolField(false, Clock.FaceRecognition);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_BATIDASTIMER_BATIDA_SET: // [s badge, f lat, f lon, b perimeter, B face, (dt when)] -> SET_OK [s msg, b valid]
                    (string message, bool valid) = punch(pIn);
                    reply.writeStringField(true, message);
                    reply.writeBoolField(false, valid);
                    return (ApplicationRPCMessages.AM_BATIDASTIMER_BATIDA_SET_OK, reply);
                case ApplicationRPCMessages.AM_GET_PUNCH_HISTORY: // [] -> [i id, d date, t time] newest first
                    foreach (ServerPunch punch in Clock.Punches.Where(p => p.EmployeeId == Session.User.EmployeeId).OrderByDescending(p => p.When).Take(Clock.HistorySize))
                    {
                        reply.writeIntField(true, punch.Id);
                        reply.writeDateField(false, punch.When.Date);
                        reply.writeTimeField(false, punch.When);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GRAVA_MARCACAO_OFFLINE: // offline punches -> echo
                    Clock.AddOffline(Data, pIn);
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }

        private (string, bool) punch(RPCBuffer pIn)
        {
            double lat = pIn.fieldAsFloat[1], lon = pIn.fieldAsFloat[2];
            if (pIn.fieldAsBool[3])
            {
                if (lat == 0 && lon == 0)
                    return ("Punch refused: your position is needed to punch in this area.", false);
                (ServerPunchArea area, double meters) = Clock.Areas.Select(a => (a, ServerVirtualClock.Distance(lat, lon, a.Latitude, a.Longitude))).OrderBy(a => a.Item2).FirstOrDefault();
                if (area == null || meters > area.RadiusMeters)
                    return (area == null ? "Punch refused: no area allows punching." : string.Format("Punch refused: you are {0:0} m from {1}, outside its {2:0} m perimeter.", meters, area.Name, area.RadiusMeters), false);
            }
            DateTime when = pIn.fieldCount > 5 ? pIn.fieldAsDateTime[5] : DateTime.Now;
            Clock.Add(Session.User.EmployeeId, when, lat, lon, "mobile");
            return (string.Format("Punch registered at {0:HH:mm}.", when), true);
        }
    }
}
