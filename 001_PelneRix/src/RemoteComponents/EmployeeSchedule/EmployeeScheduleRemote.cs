/*
 * Defines the records used to book health appointments and a remote component that reads and
 * changes them through an RPC client. The constructor takes the employee id from the client.
 * initialize opens a server session, keeps its handle and loads the employee's appointments. Every
 * later method sends one request on that handle, walks the response with a cursor and replaces the
 * matching public list or flag. Each step's input matches a field of a list filled earlier, ending
 * with the hour's cdiConAgendaSaude sent to setNewSchedule. Outside initialize, only an exception
 * yields failure, and its message is returned.
 */
using System;
using System.Collections.Generic;
using PelneRix.Buffer;
using PelneRix.Client;
using System.Threading.Tasks;
using PelneRix.Utils;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.EmployeeSchedule
{
    /// <summary>
    /// One appointment, filled from record fields 0 to 4 in property order.
    /// </summary>
    public class EmployeeScheduleModel
    {
        public int cdiConAgendaSaude { get; set; }
        public string dssAgenda { get; set; }
        public string dssProfissional { get; set; }
        public DateTime dtdAgendamento { get; set; }
        public DateTime dtdHrAgendamento { get; set; }
    }
    public class ScheduleListAvailable : Models.ObservableObject  
    {
        public int cdiTpAgenda { get; set; }
        public string dssTpAgenda { get; set; }
    }
    public class ScheduleProfessionalsList : Models.ObservableObject 
    {
        public int cdiAgendaSaudexProf { get; set; }
        public string dssProfessional { get; set; }
    }
    /// <summary>
    /// Built by getDaysAvailable, which maps response field 0 to dtdExecucaoPrevista, 1 to cdiMes,
    /// 2 to cdiAno and 3 to dtdLastDayOfMonth. It always sets cdiConAgendaSaude to zero, and all
    /// values are integers.
    /// </summary>
    public class DaysAvailableList : Models.ObservableObject 
    {
        public int cdiMes { get; set; }
        public int cdiAno { get; set; }
        public int cdiConAgendaSaude { get; set; }
        public int dtdExecucaoPrevista { get; set; }
        public int dtdLastDayOfMonth { get; set; }
    }
    public class HoursAvailableList : Models.ObservableObject 
    {
        public int cdiConAgendaSaude { get; set; }
        public string onlyHours { get; set; }
    }
    /// <summary>
    /// Filled only by setInfosScreenDateList, with a single entry whose date is the text "0" and
    /// whose hour is the translated "Select" resource.
    /// </summary>
    public class ScreenDateList
    {
        public string dateSelected { get; set; }
        public string hourSelected { get; set; }
    }
    public class EmployeeScheduleRemote : RemoteBaseComponent, IEmployeeScheduleService
    {
        /// <summary>
        /// Server class name passed to the base constructor together with the context.
        /// </summary>
        private const string PClassname = @"ConAgendsServerClass";
        /// <summary>
        /// initialize appends to this list once, and getinfosListMySchedule replaces it as a whole.
        /// </summary>
        public List<EmployeeScheduleModel> infosListMySchedule { get; private set; } = new List<EmployeeScheduleModel>();
        public List<ScheduleListAvailable> infosScheduleListAvailable { get; private set; } = new List<ScheduleListAvailable>();
        public List<ScheduleProfessionalsList> infosScheduleProfessionalsList { get; private set; } = new List<ScheduleProfessionalsList>();
        public List<DaysAvailableList> infosDaysAvailable { get; set; } = new List<DaysAvailableList>();
        public List<HoursAvailableList> infosHoursAvailable { get; set; } = new List<HoursAvailableList>();
        public List<ScreenDateList> infosSreenDateList { get; set; } = new List<ScreenDateList>();
        public int EmployeeId { get; set; }

        public EmployeeScheduleRemote(IRPCClientService pClient, string pContext) : base(pClient, PClassname, pContext)
        {
            EmployeeId = pClient.employeeId;
        }

        public override async Task<(bool, string)> initialize()
        {
            // A second call is reported as a failure, not as success, and does not reload the
            // list.
            if (initialized)
            {
                return (false, "Already initialized.");
            }

            var EmployeeParams = new RPCBuffer();
            EmployeeParams.writeIntField(true, EmployeeId);

            // Two requests go in one transaction. The second carries the employee id, and its
            // response at index 1 is the one read below. Each request code is also listed in
            // trxInds.
            var requests = new[] { new RequestPair(0x70000000, new RPCBuffer()),
                                   new RequestPair(0x710501BC, EmployeeParams)};

            uint[] trxInds = { 0x70000000, 0x710501BC };

            try
            {
                var transaction = await client.simpleTransactionExecute(serverClass, serverContext, requests, trxInds).ConfigureAwait(true);
                var execRes = transaction.Item1;
                // The handle is stored before the result is checked. All other methods of this
                // class send their requests on it, so they need a successful initialize first.
                remoteHandle = transaction.Item2;
                var responses = transaction.Item3;
                var exceptMess = transaction.Item4;
                if (execRes == ExecutionResult.reOK)
                {
                    var rec_infosListMySchedule = responses[1].buffer;
                    // The buffer is rewound and then enumerated record by record, and each
                    // record's fields are read by position 0 to 4.
                    rec_infosListMySchedule.first();
                    foreach (RPCRecord record in rec_infosListMySchedule)
                    {
                        infosListMySchedule.Add(new EmployeeScheduleModel
                        {
                            cdiConAgendaSaude = record[0].asInteger,
                            dssAgenda = record[1].asString,
                            dssProfissional = record[2].asString,
                            dtdAgendamento = record[3].asDateTime,
                            dtdHrAgendamento = record[4].asDateTime,
                        });
                    }
                    // Set only after every record was read, so an exception while reading leaves
                    // the component uninitialized and lets initialize run again.
                    initialized = true;
                    return (true, "");
                }
                else
                {
                    return (false, exceptMess);
                }
            }
            catch (Exception lEx)
            {
                return (false, lEx.Message);
            }
        }

        public async Task<(bool, string)> getinfosListMySchedule()
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                // Same request code as the second request of initialize, but here it is sent with
                // an empty buffer rather than the employee id.
                var response = await client.transactionExecute(remoteHandle, 0x710501BC, buffer, new uint[] { 0x710501BC });
                response.buffer.first();
                var list = new List<EmployeeScheduleModel>();
                // Cursor loop that reads the current row's fields by position and calls next until
                // eof. An empty response yields an empty list, which still replaces the old one
                // and returns success.
                while (response.buffer.eof != true)
                {
                    list.Add(new EmployeeScheduleModel
                    {
                        cdiConAgendaSaude = response.buffer.fieldAsInt[0],
                        dssAgenda = response.buffer.fieldAsString[1],
                        dssProfissional = response.buffer.fieldAsString[2],
                        dtdAgendamento = response.buffer.fieldAsDateTime[3],
                        dtdHrAgendamento = response.buffer.fieldAsDateTime[4],
                    });
                    response.buffer.next();
                }

                // The list is swapped only after all rows were read, so an exception midway keeps
                // the previous list.
                infosListMySchedule = list;
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        public async Task<(bool, string)> getScheduleListAvailable()
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                var response = await client.transactionExecute(remoteHandle, 0x710501BD, buffer, new uint[] { 0x710501BD });
                response.buffer.first();
                var list = new List<ScheduleListAvailable>();
                while (response.buffer.eof != true)
                {
                    list.Add(new ScheduleListAvailable
                    {
                        cdiTpAgenda = response.buffer.fieldAsInt[0],
                        dssTpAgenda = response.buffer.fieldAsString[1]
                    });
                    response.buffer.next();
                }

                // Replaced wholesale, so earlier entries never mix with the new response.
                infosScheduleListAvailable = list;
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        public async Task<(bool, string)> getScheduleProfessionaisList(int cdiTpAgenda)
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                // The type code, a cdiTpAgenda taken from infosScheduleListAvailable, is the only
                // parameter.
                buffer.writeIntField(true, cdiTpAgenda);
                var response = await client.transactionExecute(remoteHandle, 0x710501BF, buffer, new uint[] { 0x710501BF });
                response.buffer.first();
                var list = new List<ScheduleProfessionalsList>();
                while (response.buffer.eof != true)
                {
                    list.Add(new ScheduleProfessionalsList
                    {
                        cdiAgendaSaudexProf = response.buffer.fieldAsInt[0],
                        dssProfessional = response.buffer.fieldAsString[1]
                    });
                    response.buffer.next();
                }

                infosScheduleProfessionalsList = list;
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        public async Task<(bool, string)> setNewSchedule(int cdiConAgendaSaude)
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                buffer.writeIntField(true, cdiConAgendaSaude);
                // The response is only rewound, never read, so any call that completes without an
                // exception counts as success.
                var response = await client.transactionExecute(remoteHandle, 0x710501BE, buffer, new uint[] { 0x710501BE });
                response.buffer.first();
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        public async Task<(bool, string)> setCancelSchedule(int cdiConAgendaSaude)
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                buffer.writeIntField(true, cdiConAgendaSaude);
                // Cancels by the same appointment code that setNewSchedule books, and the response
                // content is not inspected here either.
                var response = await client.transactionExecute(remoteHandle, 0x710501C0, buffer, new uint[] { 0x710501C0 });
                response.buffer.first();
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        public async Task<(bool, string)> getDaysAvailable(int cdiAgendaSaudexProf, int cdiMes, int cdiAno)
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                // Parameters are written in the order professional code, month, year, which is the
                // order the request expects them in.
                buffer.writeIntField(true, cdiAgendaSaudexProf);
                buffer.writeIntField(true, cdiMes);
                buffer.writeIntField(true, cdiAno);
                var response = await client.transactionExecute(remoteHandle, 0x710501C1, buffer, new uint[] { 0x710501C1 });
                response.buffer.first();
                var list = new List<DaysAvailableList>();
                while (response.buffer.eof != true)
                {
                    list.Add(new DaysAvailableList
                    {
                        cdiMes = response.buffer.fieldAsInt[1],
                        cdiAno = response.buffer.fieldAsInt[2],
                        cdiConAgendaSaude = 0,
                        dtdExecucaoPrevista = response.buffer.fieldAsInt[0],
                        dtdLastDayOfMonth = response.buffer.fieldAsInt[3]
                    });
                    response.buffer.next();
                }

                infosDaysAvailable = list;
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        public async Task<(bool, string)> getHoursAvailable(int cdiAgendaSaudexProf, DateTime selectedDay)
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                buffer.writeIntField(true, cdiAgendaSaudexProf);
                // The selected day follows the professional code as a date-time field.
                buffer.writeDateTimeField(true, selectedDay);
                var response = await client.transactionExecute(remoteHandle, 0x710501C2, buffer, new uint[] { 0x710501C2 });
                response.buffer.first();
                var list = new List<HoursAvailableList>();
                while (response.buffer.eof != true)
                {
                    // Each row gives the appointment code that setNewSchedule expects and the hour
                    // as text.
                    list.Add(new HoursAvailableList
                    {
                        cdiConAgendaSaude = response.buffer.fieldAsInt[0],
                        onlyHours = response.buffer.fieldAsString[1]
                    });
                    response.buffer.next();
                }

                infosHoursAvailable = list;
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        public async Task<(bool, string)> setInfosScreenDateList()
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                // Sends the professionals request with type code zero. The response is not read,
                // so the call only decides whether an exception occurs.
                buffer.writeIntField(true, 0);
                var response = await client.transactionExecute(remoteHandle, 0x710501BF, buffer, new uint[] { 0x710501BF });
                var list = new List<ScreenDateList>();
                // The list always ends up with exactly one placeholder entry, replacing any
                // previous content.
                list.Add(new ScreenDateList
                {
                    dateSelected = "0",
                    hourSelected = Translation.getValueFromResource("Select")
                });

                infosSreenDateList = list;
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }

        /// <summary>
        /// Defaults to false and is otherwise set by getShowBtnSchedule or directly through its
        /// public setter.
        /// </summary>
        public bool isShowBtnSchedule { get; set; }

        public async Task<(bool, string)> getShowBtnSchedule()
        {
            string message = null;
            bool ok = false;
            try
            {
                var buffer = new RPCBuffer();
                var response = await client.transactionExecute(remoteHandle, 0x710502AB, buffer, new uint[] { 0x710502AB });
                response.buffer.first();
                // Only field 0 of the first row is read.
                isShowBtnSchedule = response.buffer.fieldAsBool[0];
                ok = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return (ok, message);
        }
    }
}
