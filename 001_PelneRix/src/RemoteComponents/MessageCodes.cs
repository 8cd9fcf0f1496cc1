namespace PelneRix.RemoteComponents
{
    // Message codes that the components send and the server answers with. Their values were not in
    // the first commit; the server stand-in reads them from here.
    public enum MessageType : uint
    {
        initialize = 0x70000000,
        configuration = 0x71060001,
        get = 0x71060002,
        save = 0x71060003,
        remove = 0x71060004
    }

    public enum ValidOperation : uint
    {
        opInsert = 0x70000000,
        opAuthorize = 0x71060011,
        opQueryEvents = 0x71060012,
        opQueryDetail = 0x71060013,
        opQueryBlankFields = 0x71060014,
        opQueryImportant = 0x71060015,
        opQueryFiscalValue = 0x71060016,
        opQueryExport = 0x71060017
    }

    public static class RemoteMessageName
    {
        public const uint execSignal = 0x70000000;
        public const uint getMuralAvisos = 0x71060021;
        public const uint setParametros = 0x71060022;
        public const uint getColunas = 0x71060023;
        public const uint getOnboardingQty = 0x71060024;
        public const uint setMarcarLeituraMural = 0x71060025;
        public const uint timesheetPortletValue = 0x71060026;
        public const uint getCandidatasVotacao = 0x71060027;
        public const uint setUndoVote = 0x71060028;
        public const uint setConfirmVote = 0x71060029;
    }
}
