// Stand-in for the HR server's medical certificates (not to be had): the generic provider
// AtestadosMobileProvider (data.json "providers") plus the photo messages MedicalCertificateRemote
// sends, and the grid AtestadosMobileGrid that lists the employee's certificates. A new certificate's
// photo comes before the certificate (its key is still 0): it is kept for the insert that follows.
using System;
using System.Collections.Generic;
using System.Linq;
using PelneRix.Buffer;

namespace BeldaLor.Server
{
    public class MedicalCertificateProvider : ProviderClass
    {
        private const uint GET_PHOTO = 0x71050170, SAVE_PHOTO = 0x71050182;
        private string _newPhoto;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case GET_PHOTO: // [i key] -> [B i32 header size, header, image]
                    byte[] image = Convert.FromBase64String(row(pIn.fieldAsInt[0])?.GetValueOrDefault("PHOTO") as string ?? _newPhoto ?? "");
                    reply.writeByteArrayField(true, image.Length == 0 ? image : BitConverter.GetBytes(0).Concat(image).ToArray());
                    return (pMsg, reply);
                case SAVE_PHOTO: // [i key, s base64 image]
                    Dictionary<string, object> certificate = row(pIn.fieldAsInt[0]);
                    if (certificate == null)
                        _newPhoto = pIn.fieldAsString[1];
                    else
                        certificate["PHOTO"] = pIn.fieldAsString[1];
                    return (pMsg, reply);
            }
            return base.Exec(pMsg, pIn);
        }

        protected override string Validate(Dictionary<string, object> pRow)
        {
            if (pRow.GetValueOrDefault("PHOTO") == null)
                pRow["PHOTO"] = _newPhoto;
            pRow["STATUS"] = pRow.GetValueOrDefault("STATUS") ?? 1;
            return base.Validate(pRow);
        }

        private Dictionary<string, object> row(int pKey)
        {
            return pKey <= 0 ? null : Definition.Rows.Find(r => Equals(r["LWF_CdiLancamentoWF"], pKey) && Equals(r["CON_CdiContratado"], Session.User.EmployeeId));
        }
    }

    // The employee's certificates, newest first; one still pending (status 1) may be changed or deleted.
    public class MedicalCertificateGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("LWF_CdiLancamentoWF", INT), ("DtdAtestado", DATETIME), ("DssMedicoNome", TEXT), ("Habilitado", INT) };

        protected override IEnumerable<object[]> Rows()
        {
            return Data.Providers["AtestadosMobileProvider"].Rows.Where(r => Equals(r["CON_CdiContratado"], Session.User.EmployeeId))
                .Select(r => new object[] { r["LWF_CdiLancamentoWF"], r["DtdAtestado"] is DateTime d ? d : DateTime.Parse((string)r["DtdAtestado"], System.Globalization.CultureInfo.InvariantCulture), r["DssMedicoNome"], Equals(r.GetValueOrDefault("STATUS"), 1) ? 1 : 0 })
                .OrderByDescending(r => (DateTime)r[1]);
        }
    }
}
