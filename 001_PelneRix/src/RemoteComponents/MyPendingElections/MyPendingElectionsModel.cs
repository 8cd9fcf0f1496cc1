/*
 * Plain data shapes for pending elections: a candidate record with a registration date, job
 * fields, photo bytes and a selection flag, and a voting-list entry whose dates are held as
 * strings. Neither type has behavior.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using System;

namespace PelneRix.RemoteComponents.MyPendingElections
{
    public class MyPendingElectionsModel
    {
        public int employeeId { get; set; }
        public string employeeName { get; set; }
        public string ComplementaryInformation { get; set; }
        public DateTime DateRegistration { get; set; }
        public string Occupation { get; set; }
        public string Responsibility { get; set; }
        public byte[] Photo { get; set; }
        public bool SelectedCandidate { get; set; }
    }

    /// <summary>
    /// Being a struct, each assignment copies all six values.
    /// </summary>
    public struct stListElectionsVoting
    {
        public int objectId { get; set; }
        public string optionTitle { get; set; }
        public string optionTitleElectionManagement { get; set; }
        public string expirationDateVoting { get; set; }
        public string votingStartDate { get; set; }
        public bool displaysEmptyElectionsMessage { get; set; }
    }
}
