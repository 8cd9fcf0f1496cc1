// Stand-in for the HR server's kiosk clock (not to be had): VirtualClockInClockOutMobileKiosk as the
// app's KioskMode and PelneRix's OfflineClockInOutHandler call it, with the messages the app's
// ApCommands (BeldaLor.Pages.Login) name. The kiosk devices (their ids and how an employee identifies
// on each: 7 login, 12 face, 13/14 badge QR) and the employees' badges come from data.json
// ("kiosks"); the punches join the virtual clock's ("virtualClock"), origin "kiosk" (or "offline").
using System;
using System.Collections.Generic;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerKioskDevice
    {
        public int DeviceId { get; set; }
        public string Name { get; set; }
        public int Identification { get; set; }
        public bool GpsTimezone { get; set; }
    }

    public class ServerKiosks
    {
        public List<ServerKioskDevice> Devices { get; set; } = new List<ServerKioskDevice>();
        // Badge number -> employee id.
        public Dictionary<string, int> Badges { get; set; } = new Dictionary<string, int>();
    }

    public class VirtualClockKiosk : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_GET_VIRTUAL_CLOCK_DEVICE_INFO: // vc1w_vc1pIdentity [] -> the kiosk reads nothing
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_BATIDASTIMER_TIME_GET: // vc1r_VirtualClock [i deviceId] -> TIME_SET [dt now, i identification, b gpsTmz]
                    ServerKioskDevice device = find(pIn.fieldAsInt[0]);
                    reply.writeDateTimeField(true, DateTime.Now);
                    reply.writeIntField(false, device.Identification);
                    reply.writeBoolField(false, device.GpsTimezone);
                    return (ApplicationRPCMessages.AM_BATIDASTIMER_TIME_SET, reply);
                case ApplicationRPCMessages.AM_BATIDASTIMER_BATIDA_KIOSK_SET: // vc1p_VirtualClockPunch, see punch -> [b ok, s msg]
                    (bool ok, string message) = punch(pIn);
                    reply.writeBoolField(true, ok);
                    reply.writeStringField(false, message);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GRAVA_MARCACAO_OFFLINE: // offline punches -> echo
                    addOffline(pIn);
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }

        private ServerKioskDevice find(int pDeviceId)
        {
            return Data.Kiosks.Devices.Find(d => d.DeviceId == pDeviceId) ?? throw new ServerError("Unknown kiosk device " + pDeviceId + ".");
        }

        // The employee punching: by login (user and password), else by badge; a face alone is not
        // recognised (the server holds no faces). Null: nobody.
        private ServerUser identify(string pUser, string pPassword, string pBadge)
        {
            if (!string.IsNullOrEmpty(pUser))
                return Data.Users.Find(u => string.Equals(u.User, pUser, StringComparison.OrdinalIgnoreCase) && u.Password == pPassword);
            if (!string.IsNullOrEmpty(pBadge) && Data.Kiosks.Badges.TryGetValue(pBadge.Trim(), out int employeeId))
                return Data.Users.Find(u => u.EmployeeId == employeeId);
            return null;
        }

        // [i device, s photo (base64), s badge, i model, b open, f lat, f lon, dt when], with a login
        // R1 [s user], R2 [s password].
        private (bool, string) punch(RPCBuffer pIn)
        {
            find(pIn.fieldAsInt[0]);
            string badge = pIn.fieldAsString[2];
            double lat = pIn.fieldAsFloat[5], lon = pIn.fieldAsFloat[6];
            DateTime when = pIn.fieldAsDateTime[7];
            string user = null, password = null;
            if (pIn.recordCount > 2)
            {
                pIn.next();
                user = pIn.fieldAsString[0];
                pIn.next();
                password = pIn.fieldAsString[0];
            }
            ServerUser employee = identify(user, password, badge);
            if (employee == null)
                return (false, user != null ? "Punch refused: invalid user name or password." : "Punch refused: employee not recognised.");
            Data.VirtualClock.Add(employee.EmployeeId, when, lat, lon, "kiosk");
            return (true, string.Format("Punch registered at {0:HH:mm} for {1}.", when, employee.FullName));
        }

        // Offline punches ([s badge, dt when, i device, ..., s user, s password, ..., B picture, f lat, f lon, b sso],
        // OfflineClockInOutHandler.BuildRequestBuffer): each employee is identified, then all are kept, or none.
        private void addOffline(RPCBuffer pEntries)
        {
            List<(ServerUser, RPCRecord)> entries = new List<(ServerUser, RPCRecord)>();
            foreach (RPCRecord entry in pEntries)
            {
                ServerUser employee = identify(entry[7].asString, entry[8].asString, entry[0].asString);
                if (employee == null)
                    throw new ServerError("Offline punch refused: employee not recognised (" + (entry[7].asString + " " + entry[0].asString).Trim() + ").");
                entries.Add((employee, entry));
            }
            foreach ((ServerUser employee, RPCRecord entry) in entries)
                Data.VirtualClock.Add(employee.EmployeeId, entry[1].asDateTime, entry[19].asFloat, entry[20].asFloat, "offline");
        }
    }
}
