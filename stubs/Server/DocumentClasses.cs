// Stand-in for the HR server's digital document classes (not to be had): the grid of the employee's
// documents to sign (DocumentosDigitalizadosContratadoGrid) and of those still pending, which the
// home page counts (DocumentosDigitalizadosContratadoPendentesGrid), the signing of one document
// (DocumentosDigitalizadosAssinarContratado) and the employee's stored signature image
// (DocumentosDigitalizadosContratadoService), over data.json's "digitalDocuments". A document's
// PDF is made from its text with PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;

namespace BeldaLor.Server
{
    public class ServerDocument
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public string Type { get; set; }
        public string FileName { get; set; }
        public DateTime Created { get; set; }
        // The grid's signature status: 1 pending, 4 signed.
        public int Status { get; set; }
        public List<string> Text { get; set; } = new List<string>();
        // What the app sent when it signed: SignatureContentType (1 text, 2 image), the text or the
        // image, and where the phone was.
        public DateTime SignedOn { get; set; }
        public int SignatureType { get; set; }
        public string SignatureText { get; set; } = "";
        public byte[] SignatureImage { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
    }

    public class ServerSignatureImage
    {
        public int EmployeeId { get; set; }
        public byte[] Image { get; set; }
        public DateTime Stored { get; set; }
    }

    public class DigitalDocumentData
    {
        // The status names the list groups by, by status.
        public Dictionary<int, string> Statuses { get; set; } = new Dictionary<int, string>();
        // The ways of signing the signature page leaves out (its image, drawing and typed-name tabs).
        public bool HideImage { get; set; }
        public bool HideText { get; set; }
        public bool HideApp { get; set; }
        public List<ServerDocument> Documents { get; set; } = new List<ServerDocument>();
        public List<ServerSignatureImage> Signatures { get; set; } = new List<ServerSignatureImage>();
    }

    // Shared by the three classes: the session's employee, and the employee lookup
    // (AM_DETALHE_CONTRATADO [i emp, i 1] -> [i code, s msg, b hasImage, B image, s base64, i pending, dt stored]).
    public abstract class DocumentClass : ServerClass
    {
        protected const uint AM_DETALHE_CONTRATADO = 0x7103744D;
        public const int PENDING = 1;
        protected const int SIGNED = 4;

        protected DigitalDocumentData Documents => Data.DigitalDocuments;

        protected int employee(int pEmployeeId)
        {
            if (pEmployeeId != Session.User.EmployeeId)
                throw new ServerError("No access to the documents of employee " + pEmployeeId);
            return pEmployeeId;
        }

        protected static RPCBuffer result(int pCode, string pMessage)
        {
            RPCBuffer answer = new RPCBuffer();
            answer.writeIntField(true, pCode);
            answer.writeStringField(false, pMessage);
            return answer;
        }

        protected RPCBuffer employeeDetail(RPCBuffer pIn)
        {
            int employeeId = employee(pIn.fieldAsInt[0]);
            ServerSignatureImage signature = Documents.Signatures.Find(s => s.EmployeeId == employeeId);
            byte[] image = signature?.Image ?? new byte[0];
            RPCBuffer answer = result(1, "");
            answer.writeBoolField(false, image.Length > 0);
            answer.writeByteArrayField(false, image);
            answer.writeStringField(false, Convert.ToBase64String(image));
            answer.writeIntField(false, Documents.Documents.Count(d => d.EmployeeId == employeeId && d.Status == PENDING));
            answer.writeDateTimeField(false, signature?.Stored ?? DateTime.MinValue);
            return answer;
        }
    }

    // The list of the employee's documents, a page at a time (§4.1), and which ways of signing the
    // app offers.
    public class DocumentGrid : ServerGrid
    {
        private const uint GET_SIGNATURE_OPTIONS = 0x7105020B;

        private DigitalDocumentData Documents => Data.DigitalDocuments;

        protected override (string name, int type)[] Columns => new[]
        {
            ("CCH_CdiConDocumento", INT), ("TDU_D1sTipoDocumento", TEXT), ("JLL_CdiStatusAssinaturaDigDoc", INT),
            ("JLI_D1sStatusAssinaturaDigDoc", TEXT), ("CCH_DtdStatusDocAssinado", DATETIME)
        };

        protected override IEnumerable<object[]> Rows()
        {
            return Documents.Documents.Where(d => d.EmployeeId == Session.User.EmployeeId).OrderBy(d => d.Status).ThenBy(d => d.Id)
                .Select(d => new object[] { d.Id, d.Type, d.Status, Documents.Statuses.TryGetValue(d.Status, out string status) ? status : "", d.SignedOn });
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != GET_SIGNATURE_OPTIONS) // [s user, s pushId] -> [b hideImage, b hideText, b hideApp]
                return base.Exec(pMsg, pIn);
            RPCBuffer answer = new RPCBuffer();
            answer.writeBoolField(true, Documents.HideImage);
            answer.writeBoolField(false, Documents.HideText);
            answer.writeBoolField(false, Documents.HideApp);
            return (pMsg, answer);
        }
    }

    // The employee's documents still to sign: the home board's Signatures tile counts them.
    public class PendingDocumentGrid : DocumentGrid
    {
        protected override IEnumerable<object[]> Rows() => base.Rows().Where(r => (int)r[2] == DocumentClass.PENDING);
    }

    // One document: its PDF, and its signature (MessageType.get / save).
    public class DocumentSigning : DocumentClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case (uint)MessageType.initialize:
                    return (pMsg, new RPCBuffer());
                case AM_DETALHE_CONTRATADO:
                    return (pMsg, employeeDetail(pIn));
                case (uint)MessageType.get: // [i doc, i 2] -> [i doc, i code, s msg, s description, dt created, dt status, i status, s file, B pdf, i signatures]
                {
                    ServerDocument d = document(pIn.fieldAsInt[0]);
                    RPCBuffer answer = new RPCBuffer();
                    answer.writeIntField(true, pIn.fieldAsInt[0]);
                    if (d == null)
                    {
                        answer.writeIntField(false, 0);
                        answer.writeStringField(false, "No document " + pIn.fieldAsInt[0]);
                        return (pMsg, answer);
                    }
                    answer.writeIntField(false, 1);
                    answer.writeStringField(false, "");
                    answer.writeStringField(false, d.Type);
                    answer.writeDateTimeField(false, d.Created);
                    answer.writeDateTimeField(false, d.Status == SIGNED ? d.SignedOn : d.Created);
                    answer.writeIntField(false, d.Status);
                    answer.writeStringField(false, d.FileName);
                    answer.writeByteArrayField(false, pdf(d));
                    answer.writeIntField(false, d.Status == SIGNED ? 1 : 0);
                    return (pMsg, answer);
                }
                case (uint)MessageType.save: // [i doc, i 2, i emp, i type, s text, B image, s, f lon, f lat, s] -> [i code, s msg]
                {
                    ServerDocument d = document(pIn.fieldAsInt[0]);
                    employee(pIn.fieldAsInt[2]);
                    if (d == null)
                        return (pMsg, result(0, "No document " + pIn.fieldAsInt[0]));
                    if (d.Status == SIGNED)
                        return (pMsg, result(0, "The document " + d.Type + " is already signed."));
                    if (pIn.fieldAsInt[3] == 2 && (pIn.fieldAsByteArray[5]?.Length ?? 0) == 0)
                        return (pMsg, result(0, "There is no signature image to sign with."));
                    d.SignatureType = pIn.fieldAsInt[3];
                    d.SignatureText = pIn.fieldAsString[4];
                    d.SignatureImage = pIn.fieldAsByteArray[5];
                    d.Longitude = pIn.fieldAsFloat[7];
                    d.Latitude = pIn.fieldAsFloat[8];
                    d.SignedOn = DateTime.Now;
                    d.Status = SIGNED;
                    return (pMsg, result(1, ""));
                }
            }
            return Unknown(pMsg);
        }

        private ServerDocument document(int pId) => Documents.Documents.Find(d => d.Id == pId && d.EmployeeId == Session.User.EmployeeId);

        // The document on one A4 page: its type, its text and, once signed, who signed it and when.
        private byte[] pdf(ServerDocument pDocument)
        {
            PdfDocument document = new PdfDocument();
            document.Info.Title = pDocument.Type;
            PdfPage page = document.AddPage();
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XFont font = new XFont("DejaVu Sans", 10);
            double y = 50;
            gfx.DrawString(pDocument.Type, new XFont("DejaVu Sans", 14, XFontStyle.Bold), XBrushes.Black, new XPoint(50, y));
            y += 30;
            foreach (string line in pDocument.Text.Prepend(Session.User.FullName + " (" + pDocument.EmployeeId + ")"))
            {
                gfx.DrawString(line, font, XBrushes.Black, new XPoint(50, y));
                y += 16;
            }
            if (pDocument.Status == SIGNED)
                gfx.DrawString("Signed " + (pDocument.SignatureType == 2 ? "with an image" : "by " + pDocument.SignatureText) + " on " + pDocument.SignedOn.ToString("yyyy-MM-dd HH:mm"), font, XBrushes.Black, new XPoint(50, y + 16));
            MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }

    // The employee's stored signature image: read, replaced, removed.
    public class SignatureImageService : DocumentClass
    {
        private const uint AM_SAVE_ASSINATURA = 0x71050182;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case (uint)MessageType.initialize:
                    return (pMsg, new RPCBuffer());
                case AM_DETALHE_CONTRATADO:
                    return (pMsg, employeeDetail(pIn));
                case AM_SAVE_ASSINATURA: // [i 2, i emp, B image, s] -> [i code, s msg]
                {
                    int employeeId = employee(pIn.fieldAsInt[1]);
                    byte[] image = pIn.fieldAsByteArray[2];
                    if (image == null || image.Length == 0)
                        return (pMsg, result(0, "No signature image was sent."));
                    Documents.Signatures.RemoveAll(s => s.EmployeeId == employeeId);
                    Documents.Signatures.Add(new ServerSignatureImage { EmployeeId = employeeId, Image = image, Stored = DateTime.Now });
                    return (pMsg, result(1, ""));
                }
                case (uint)MessageType.remove: // [i emp] -> [i code, s msg]
                {
                    int employeeId = employee(pIn.fieldAsInt[0]);
                    return (pMsg, Documents.Signatures.RemoveAll(s => s.EmployeeId == employeeId) > 0 ? result(1, "") : result(0, "There is no stored signature."));
                }
            }
            return Unknown(pMsg);
        }
    }
}
