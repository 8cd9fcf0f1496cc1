/*
 * Holds display models for a timesheet. One model is a day row with its signed balance in hours,
 * text for the screen and screen readers, and a colour. The other is a detail entry such as a
 * punch. A detail entry's double value has two meanings: clock ticks for most types, or signed
 * hours for event values. Its formatting properties pick the right conversion by type. A day's
 * detail list is built lazily from an RPC buffer and only on the first call.
 */
using System;
using System.Collections.Generic;
using PelneRix.Buffer;
using Xamarin.Forms;

namespace BeldaLor.Pages.Timesheet
{	
    public class TimesheetDayDetailsInfo
    {
        public TimesheetDayDetailsType type { get; private set; }

        public string description { get; private set; }

        public double value { get; private set; }

        public string valueFmt
        {
            get
            {
                // For punches and zero values the number is read as DateTime ticks, so the ticks
                // of 08:15 give "08:15". Event values are hours and TimeSpan's hh prints only the
                // magnitude, so -0.25 becomes "-00:15" with the sign added by hand.
                if (type != TimesheetDayDetailsType.tddEventValue || value == 0)
                    return new DateTime(Convert.ToInt64(value)).ToString("HH:mm");
                else
                {
                    // Positive event values show the plus sign followed by the hours and minutes.
                    if (value > 0)
                        return "+" + TimeSpan.FromHours(value).ToString(@"hh\:mm");
                    else
                        return "-" + TimeSpan.FromHours(value).ToString(@"hh\:mm");
                }
            }
        }

        public string valueFmtForAccessibility
        {
            get 
              {
                if (type != TimesheetDayDetailsType.tddEventValue || value == 0)
                    return description + ", " + App.GetHoraMinutoForAccessibility("", new DateTime(Convert.ToInt64(value)).ToString("HH:mm"));
                else
                {
                    // This follows the same split as valueFmt, but the sign is passed on its own
                    // so the accessibility helper can phrase it.
                    var horaMinutoSignalChar = value > 0 ? "+" : "-";
                    return description + ", " + App.GetHoraMinutoForAccessibility(horaMinutoSignalChar, TimeSpan.FromHours(value).ToString(@"hh\:mm"));
                }
            }
        }

        public TimesheetDayDetailsInfo(TimesheetDayDetailsType pType, string pDescription, double pValue)
        {
            this.type = pType;
            this.description = pDescription;
            this.value = pValue;
        }
    }

	public class TimesheetEventInfo
	{
        public int idPunch { get; private set; }

		public DateTime date { get; private set; }
				
		public double dayTotal { get; private set; }

		public string dateFmt => date.ToString("dd/MM");

		public string dayTotalFmt
        {
			get 
            {
				// A zero total gets no sign character at all.
				var horaMinutoSignalChar = dayTotal > 0 ? "+" : dayTotal < 0 ? "-" : "";

				// An example with 2.75 gives 2 hours and .75 * 60 = 45, so the result is "+02:45".
				// With -1.999 the parts are -1 hours and -59.94 minutes, which rounds to -60; the
				// carry below then makes -2 hours and 0 minutes, giving "-02:00".
				var totalHoras= (int)dayTotal;
                var     qtdeMinutos = (dayTotal - totalHoras);
                qtdeMinutos = Math.Round(qtdeMinutos * 60);
                if (Math.Abs(qtdeMinutos) == 60) { totalHoras += Math.Sign(qtdeMinutos); qtdeMinutos = 0; }
                // hh and mm print magnitudes only, so the sign comes from horaMinutoSignalChar; a
                // fraction that rounds to 60 minutes carries into the hours.
                return horaMinutoSignalChar + TimeSpan.FromHours((double)totalHoras).ToString(@"hh") +  ":" + TimeSpan.FromMinutes(qtdeMinutos).ToString(@"mm");
            }
		}

		public Color textColor { get; private set; }

        public string dayOfWeek => App.currentCultureInfo.DateTimeFormat.GetDayName(date.DayOfWeek); //ex: Segunda-feira, Terça-feira,...

        public List<TimesheetDayDetailsInfo> daysInfo { get; private set; }

        private void addPunchInfo(RPCBuffer pBuffer, ref uint pPunchCount)
        {
            string description;
            // Labels come from the parity of the buffer's recNo, not from how many punches were
            // added. An even record opens a new pair, and an odd record reuses its number, so
            // records 0 and 1 become Entry 1 and Exit 1.
            if (pBuffer.recNo % 2 == 0)
                description = $@"{BeldaLor.Helpers.LocalizationExtension.getDisplayString("TimesheetEntry")} {++pPunchCount}";
            else
                description = $@"{BeldaLor.Helpers.LocalizationExtension.getDisplayString("TimesheetExit")} {pPunchCount}";

            // The tddPunch type makes valueFmt read these ticks as a clock time.
            daysInfo.Add(new TimesheetDayDetailsInfo(TimesheetDayDetailsType.tddPunch, description, pBuffer.fieldAsDateTime[2].Ticks));
        }

        public void fillDayDetailsInfoListFromRpcBuffer(RPCBuffer pBuffer)
        {
            // The list is built only once, so later calls do nothing; a null buffer leaves
            // daysInfo null.
            if (pBuffer == null || daysInfo != null)
                return;

            daysInfo = new List<TimesheetDayDetailsInfo>();

            pBuffer.first();
            uint punchCount = 0;

            while (!pBuffer.eof)
            {
                // Only rows whose first field is 0 become punches, but recNo still counts every
                // row, which affects the entry/exit labels.
                if (pBuffer.fieldAsInt[0] == 0)
                    addPunchInfo(pBuffer, ref punchCount);

                pBuffer.next();
            }
        }

        public string dateForAccessibility => dateFmt + ", " + dayOfWeek;
        public string dayTotalFmtForAccessibility => App.GetHoraMinutoForAccessibility("", dayTotalFmt);

        public TimesheetEventInfo(int pIdPunch, DateTime pDate, double pQtnEvent)
		{
            this.idPunch = pIdPunch;
			this.date = pDate;
			this.dayTotal = pQtnEvent;
			// Negative totals are shown in red and all others in green, zero included.
			this.textColor = Color.FromHex(pQtnEvent < 0 ? "#B44D46" : "#54751A");
		}
    }
}
