/*
 * Implements the clock-in service without a server. initialize loads the user's saved
 * configuration from SQLite, and doPunch writes each punch to the local timesheet entry table
 * instead of sending it. OfflineClockInOutHandler reads the same table through
 * TimesheetEntrySqLite. No clock time is fetched: lastClockTime is recomputed on every read from
 * values in the shared property dictionary, under key names supplied to the constructor. History,
 * terminate and getClockTime complete at once without any remote call.
 */
using PelneRix.Client;
using PelneRix.Database.Models;
using PelneRix.Database.Services;
using PelneRix.Database.SqLite;
using PelneRix.Buffer;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using PelneRix.Utils;

namespace PelneRix.RemoteComponents.VirtualClockInClockOut
{
    public class VirtualClockInClockOutOffline : IVirtualClockInClockOutService
    {
        public int employeeId 
        { 
            get; 
            private set; 
        }

        public DateTime lastClockTime 
        { 
            get
            {
                // Recomputed each time it is read, so two reads can differ; see DateTimeSync.
                return DateTimeSync();
            }
        }

        public List<PunchInfo> punchHistory { get; } = new List<PunchInfo>();
        
        private string _employeeName = "";
        private string _userName = "";
        private string _userPassword = "";
        private VirtualClockInOutUserConfigModel _userConfig = null;
        private readonly int _userId;
        
        public bool offline
        {
            get
            {
                return true;
            }
        }

        public SqLiteDatabase database
        {
            get;
            private set;
        }

        /// <summary>
        /// Always null here; the offline flag tells callers there is no client or remote handle to
        /// use.
        /// </summary>
        public IRPCClientService client 
        { 
            get
            {
                return null;
            }
        }

        public uint remoteHandle => uint.MaxValue;
        public string serverClass => "";
        public string serverContext => "";

        public bool initialized 
        {
            get;
            private set;
        }

        public int deviceId
        {
            get;
            private set;
        }

        public bool getFace
        {
            get;
            private set;
        }

        private System.Collections.Generic.IDictionary<string, object> _prop;
        private string _constTimeSync = "";
        private string _constTimeSyncDif = "";
        private string _constElapsedRealTime = "";
        /// <summary>
        /// Key in the property dictionary whose value, when present, replaces the stored user name
        /// during initialize.
        /// </summary>
        private string _ConstUser = "lastLogin";
        private Int64 _currentElapsedRealtime;
        private bool _IsAndroid;
        public VirtualClockInClockOutOffline(int pUserId,
                                             SqLiteDatabase pDatabase,
                                             string pUserPassword,
                                             System.Collections.Generic.IDictionary<string, object> prop,
                                             string constTimeSync,
                                             string constTimeSyncDif,
                                             string constElapsedRealTime,
                                             Int64 currentElapsedRealtime,
                                             bool pIsAndroid)
        {
            database = pDatabase;
            _userId = pUserId;
            _userPassword = pUserPassword;
            _prop = prop;
            _constTimeSync = constTimeSync;
            _constTimeSyncDif = constTimeSyncDif;
            _constElapsedRealTime = constElapsedRealTime;
            _currentElapsedRealtime = currentElapsedRealtime;
            _IsAndroid = pIsAndroid;
        }

        public Task<(bool, string)> doPunch(DateTime? pPunchDateTime = null, bool pUseSSO = false)
               => doPunch(0, 0, null, pPunchDateTime, pUseSSO);

        public async Task<(bool, string)> doPunch(double pLat, double pLon, byte[] pFaceImage, DateTime? pPunchDateTime = null, bool pUseSSO = false)
        {
            // employeeId, deviceId and _userName are set by initialize, so a punch made before it
            // stores 0 and empty values. The entry is stamped with the current local clock.
            var storage = new TimesheetEntrySqLite(database);
            var entry = new TimesheetEntryModel()
            {
                employeeId = employeeId,
                entryDateTime = DateTime.Now,
                latitude = pLat,
                longitude = pLon,
                userName = _userName,
                deviceId = deviceId,
                userPassword = _userPassword,
                picture = pFaceImage,
                badge = "",
                useSSO = pUseSSO
            };

            // Success is reported as soon as the row is inserted; nothing is sent at this point.
            await storage.insert(entry);

            return (true, Translation.getValueFromResource("OfflineClockInOutConfirm"));
        }

        public Task<(bool, DateTime, string)> getClockTime()
        {
            return Task.Run(() => { return (true, lastClockTime, ""); });
        }

        public Task<(bool, string)> getPunchHistory()
        {
            return Task.Run(() => { return (true, ""); });
        }

        public async Task<(bool, string)> initialize(bool pGetClockTime)
        {
            // The configuration is looked up by the user id given to the constructor.
            // VirtualClockInClockOutRemote writes this table after a successful online initialize.
            _userConfig = await (new VirtualClockInOutUserConfigSqLite(database)).get(_userId);

            object loginName;
            if (_prop.TryGetValue(_ConstUser, out loginName))
                _userConfig.userName = loginName.ToString();

            employeeId = _userConfig.employeeId;
            _employeeName = _userConfig.employeeName;
            _userName = _userConfig.userName;
            deviceId = _userConfig.deviceId;
            getFace = _userConfig.useFaceRecognition;

            initialized = true;

            return (initialized, "");
        }

        public Task<(bool, string)> initialize()
        {
            return initialize(true);
        }

        public Task<(bool, string)> terminate()
        {
            return Task.Run(() => { return (true, ""); });
        }

        private DateTime DateTimeSync()
        {
            object constTimeSync;
            _prop.TryGetValue(_constTimeSync, out constTimeSync);

            object constTimeSyncDif;
            _prop.TryGetValue(_constTimeSyncDif, out constTimeSyncDif);

            object constElapsedRealTime;
            _prop.TryGetValue(_constElapsedRealTime, out constElapsedRealTime);
           
            // On Android the current device time is returned directly, and the stored sync values
            // are ignored.
            if (_IsAndroid)
                return DateTime.Now;

            // Otherwise the result is the stored sync instant moved forward by the time elapsed
            // since then, minus the stored difference in milliseconds. A missing difference value
            // converts to 0.
            if ((constTimeSync != null) && (constElapsedRealTime != null))
            {
                var dataConstTimeSync = Convert.ToDateTime(constTimeSync.ToString());
                // If the stored elapsed-realtime value is greater than the one given to the
                // constructor, or either required value is missing, the fixed date 1 January 2000
                // is returned instead.
                if (Int64.Parse(constElapsedRealTime.ToString()) <= _currentElapsedRealtime)
                {
                    // Elapsed time is truncated to whole seconds before it is scaled to
                    // milliseconds. Example: a sync at 10:00:00, a current time of 10:05:30.7 and
                    // a difference of 2000 give 330 s, then 330000 - 2000 = 328000 ms, so the
                    // result is 10:05:28.
                    Int64 TempoDecorrido = ((Int64)(DateTime.Now - dataConstTimeSync).TotalSeconds) * 1000;
                    TempoDecorrido = TempoDecorrido - Convert.ToInt64(constTimeSyncDif);

                    return dataConstTimeSync.AddMilliseconds(TempoDecorrido);
                }
                else
                    return new DateTime(2000, 1, 1);

            }
            else
                return new DateTime(2000, 1, 1);
        }

    }
}
