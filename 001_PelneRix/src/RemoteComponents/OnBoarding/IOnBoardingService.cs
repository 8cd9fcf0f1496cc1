/*
 * Declares an onboarding component and the enums it uses. Information groups, items, details and
 * team members are held in lists. Async calls load those lists, set an employee's status on an
 * item, and fetch a file or a video link.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.OnBoarding
{
    /// <summary>
    /// Numbered implicitly: text 0, video 1, file 2.
    /// </summary>
    public enum OnBoardingInfoDetailsType
    {
        oddText,
        oddVideo,
        oddFile
    }

    public enum OnBoardingInfoType
    {
        odDefault,
        odTeam
    }

    /// <summary>
    /// osPending is set to 1, so osRead is 2, osFinished is 3, and 0 matches no member.
    /// </summary>
    public enum OnBoardingStatusType
    {
        osPending = 1,
        osRead,
        osFinished
    }

    /// <summary>
    /// Implicitly numbered 0 to 2: superior, team mate, own team member.
    /// </summary>
    public enum OnboardingTeamRecordType
    {
        otrSuperior,
        otrTeamMate,
        otrMyTeamMember
    }

    public interface IOnBoardingService : IRemoteBaseComponentService
    {
        List<InformationGroup> informationGroupsList { get; }
        List<Information> informationList { get; }
        List<InformationDetail> informationDetailsList { get; }
        List<InformationTeamMember> informationTeamMembersList { get; }
        Task<(bool success, string message)> getInformationsList(int pIdInformationGroup);
        Task<(bool success, string message)> getInformationDetailsList(int pIdInformation);
        Task<(bool success, string message)> getInformationTeamMembersList();
        /// <summary>
        /// The status is passed as OnBoardingStatusType, so only values 1 to 3 name a member.
        /// </summary>
        Task<(bool successful, string message)> setEmployeeInformationStatus(int pIdInformation, OnBoardingStatusType pCdiStatus);

        /// <summary>
        /// Returns the file bytes together with content-type and content-disposition strings.
        /// </summary>
        Task<(bool success, string message, byte[] data, string contentType, string contentDisposition)> getFileStream(int pIdInformationFile);
        /// <summary>
        /// The video link comes back as a string in the third tuple element.
        /// </summary>
        Task<(bool success, string message, string video)> getVideoLink(string pFileName);
    }
}
