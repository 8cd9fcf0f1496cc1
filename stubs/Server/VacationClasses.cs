// Stand-in for the HR server's vacation request provider (not to be had): the generic provider
// SolicitacaoFeriasProvider (data.json "providers") plus the balance and period messages that
// VacationRequestRemote sends. Each period is a field group below 100000 (a start date and a number
// of days); a row keeps the employee's balance, its periods' statuses (STATUS1...) and its texts.
using System;
using System.Collections.Generic;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class VacationProvider : ProviderClass
    {
        private const int PENDING_SCHEDULE = 1;
        private const int WAITING_APPROVAL = 4;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            Dictionary<string, object> row = Current;
            if (row == null && new[] { ApplicationRPCMessages.AM_GET_SALDO, ApplicationRPCMessages.AM_GET_BALANCE_DETAILS, ApplicationRPCMessages.AM_GET_STATUS_PERIODS, ApplicationRPCMessages.AM_GET_PERIODS_IN_USE }.Contains(pMsg))
                throw new ServerError("No vacation record selected.");
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_GET_SALDO: // the values of the periods' fields, in field order -> R0[f days left]
                    List<object> values = new List<object>();
                    for (pIn.first(); !pIn.eof; pIn.next())
                        for (int i = 0; i < pIn.fieldCount; i++)
                            values.Add(pIn.fieldAsVariant[i]);
                    double asked = Definition.Fields.Take(values.Count).Select((f, i) => isDays(f) ? Convert.ToDouble(values[i] ?? 0) : 0).Sum();
                    if (asked > balance(row))
                    {
                        reply.writeStringField(true, tooMany(asked, balance(row)));
                        return (ApplicationRPCMessages.AM_GET_SALDO_ERROR, reply);
                    }
                    reply.writeFloatField(true, balance(row) - asked);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_BALANCE_DETAILS: // -> R*[s label, f days]
                    double requested = balance(row) - Convert.ToDouble(row["DIAS_RESTANTES"]);
                    foreach ((string label, double days) in new[] { ("Vacation days earned", balance(row)), ("Days requested", requested), ("Days left", balance(row) - requested) })
                    {
                        reply.writeStringField(true, label);
                        reply.writeFloatField(false, days);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_STATUS_PERIODS: // -> R*[i status, s status text, s period (its group caption)]
                    foreach (int g in groups())
                    {
                        int status = Convert.ToInt32(row.GetValueOrDefault("STATUS" + (g + 1)) ?? PENDING_SCHEDULE);
                        reply.writeIntField(true, status);
                        reply.writeStringField(false, statusText(status));
                        reply.writeStringField(false, Definition.Fields.First(f => f.GroupId == g).GroupCaption);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_PERIODS_IN_USE: // -> R0[i periods in use, s rest period, b central approval, s pending text]
                    reply.writeIntField(true, groups().Count(g => Convert.ToInt32(row.GetValueOrDefault("STATUS" + (g + 1)) ?? PENDING_SCHEDULE) != PENDING_SCHEDULE));
                    reply.writeStringField(false, row.GetValueOrDefault("periodDescription") as string ?? "");
                    reply.writeBoolField(false, Definition.Settings.GetValueOrDefault("centralApproval") is bool central && central);
                    reply.writeStringField(false, statusText(PENDING_SCHEDULE));
                    return (pMsg, reply);
            }
            return base.Exec(pMsg, pIn);
        }

        // The periods asked for (PERIODOS_SOLICITADOS) need a start and days, within the balance; they
        // then wait for approval, the others are freed.
        protected override string Validate(Dictionary<string, object> pRow)
        {
            string error = base.Validate(pRow);
            if (error != null)
                return error;
            int asked = Convert.ToInt32(pRow["PERIODOS_SOLICITADOS"] ?? 0);
            double days = 0;
            foreach (int g in groups().Where(g => g < asked))
            {
                ProviderField start = Definition.Fields.First(f => f.GroupId == g && f.Type == 10);
                ProviderField length = Definition.Fields.First(f => f.GroupId == g && isDays(f));
                if (date(pRow.GetValueOrDefault(start.Name)) == null)
                    return string.Format("Give the {0} of the {1}.", start.Caption.ToLower(), start.GroupCaption.ToLower());
                if (Convert.ToDouble(pRow.GetValueOrDefault(length.Name) ?? 0) <= 0)
                    return string.Format("Give the {0} of the {1}.", length.Caption.ToLower(), length.GroupCaption.ToLower());
                days += Convert.ToDouble(pRow[length.Name]);
            }
            if (days > balance(pRow))
                return tooMany(days, balance(pRow));
            foreach (int g in groups())
            {
                string status = "STATUS" + (g + 1);
                if (g < asked)
                    pRow[status] = Convert.ToInt32(pRow.GetValueOrDefault(status) ?? PENDING_SCHEDULE) == PENDING_SCHEDULE ? WAITING_APPROVAL : pRow[status];
                else
                {
                    pRow[status] = PENDING_SCHEDULE;
                    foreach (ProviderField f in Definition.Fields.Where(f => f.GroupId == g))
                        pRow[f.Name] = null;
                }
            }
            pRow["DIAS_RESTANTES"] = balance(pRow) - days;
            return null;
        }

        private static string tooMany(double pAsked, double pBalance)
        {
            return string.Format("You asked for {0} days, but your balance is {1} days.", pAsked, pBalance);
        }

        private static double balance(Dictionary<string, object> pRow)
        {
            return Convert.ToDouble(pRow["balance"]);
        }

        private static bool isDays(ProviderField pField)
        {
            return pField.GroupId < 100000 && pField.Type >= 1 && pField.Type <= 3;
        }

        private IEnumerable<int> groups()
        {
            return Definition.Fields.Where(f => f.GroupId < 100000).Select(f => f.GroupId).Distinct().OrderBy(g => g);
        }

        private string statusText(int pStatus)
        {
            List<object> texts = Definition.Settings.GetValueOrDefault("statusTexts") as List<object>;
            return texts != null && pStatus < texts.Count ? texts[pStatus] as string ?? "" : "";
        }
    }
}
