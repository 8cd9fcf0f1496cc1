/*
 * Plain data models for onboarding: groups, information items, their details, attached files and
 * team members. Information and InformationTeamMember derive from ObservableObject so bound views
 * hear about changes. Information's unread flag is computed from its status and type rather than
 * stored, so the status setter also announces that flag.
 */
using PelneRix.Models;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.OnBoarding
{
  public class InformationGroup
  {
    public int idInformationGroup { get; set; }
    public string name { get; set; }
    public string icon { get; set; }
  }

  public class Information : ObservableObject
  {
    public int idInformation { get; set; }
    public int idInformationGroup { get; set; }
    public OnBoardingInfoType idInformationType { get; set; }
    public string name { get; set; }

    private OnBoardingStatusType _onBoardingStatus = OnBoardingStatusType.osPending;
    public OnBoardingStatusType onBoardingStatus
    {
      get { return _onBoardingStatus; }
      set
      {
        this.setProperty(ref _onBoardingStatus, value);
        // isUnread has no setter of its own, so it is announced here on every status change;
        // without this a bound unread marker would keep showing the old state.
        notifyPropertyChanged("isUnread");
      }
    }
    /// <summary>
    /// Only default-type items can be unread. For example, odDefault with osPending is unread,
    /// odDefault with osFinished is not, and any other info type is never unread whatever its
    /// status.
    /// </summary>
    public bool isUnread => onBoardingStatus != OnBoardingStatusType.osFinished && idInformationType == OnBoardingInfoType.odDefault;
  }

  public class InformationDetail
  {
    public OnBoardingInfoDetailsType infoDetailsType { get; set; }
    public string text { get; set; }
    public int idInformationDetail { get; set; }
    public HtmlWebViewSource webViewSource { get; set; }
  }

  public class InformationFile
  {
    public int idInformationFile { get; set; }
    public int idInformation { get; set; }
    public object fileContent { get; set; }
    public string name { get; set; }
  }

  public class InformationTeamMember: ObservableObject
  {
    public OnboardingTeamRecordType teamRecordType { get; set; }
    private string _photoBase64;
    public string photoBase64
    {
      get { return _photoBase64; }
      set 
      { 
        _photoBase64 = value;
        // The notification is raised directly on every assignment, with no comparison against the
        // old value.
        notifyPropertyChanged("photoBase64");
      }
    }
    public string name { get; set; }
    public string position { get; set; }
    public int employeeId { get; set; }
  }
}
