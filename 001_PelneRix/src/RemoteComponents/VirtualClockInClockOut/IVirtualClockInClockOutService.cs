/*
 * Declares a virtual clock-in and clock-out service on top of IRemoteBaseComponentService,
 * exposing employee and device ids, punch history, the last clock time, offline and face flags,
 * and a SQLite database, with async calls to initialize, punch, and fetch history or clock time.
 */
using PelneRix.Database.SqLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.VirtualClockInClockOut
{
  public interface IVirtualClockInClockOutService : IRemoteBaseComponentService
  {
    int employeeId { get; }
    List<PunchInfo> punchHistory { get; }
    DateTime lastClockTime { get; }
    bool getFace { get; }
    bool offline { get; }
    int deviceId { get; }
    SqLiteDatabase database { get; }

    Task<(bool Success, string resultMessage)> initialize(bool pGetClockTime);
    Task<(bool Success, string resultMessage)> doPunch(DateTime? pPunchDateTime = default(DateTime?), bool pUseSSO = false);
    /// <summary>
    /// Overload that also passes latitude, longitude and face image bytes.
    /// </summary>
    Task<(bool Success, string resultMessage)> doPunch(double pLat, double pLon, byte[] pFaceImage, DateTime? pPunchDateTime = default(DateTime?), bool pUseSSO = false);
    Task<(bool Success, string resultMessage)> getPunchHistory();
    Task<(bool Success, DateTime punchDateTime, string resultMessage)> getClockTime();
  }
}
