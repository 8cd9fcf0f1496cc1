/*
 * Describes a training offer or class for the employee. The class id and name serialize under the
 * short JSON names "i" and "n". The computed flags decide the display color and which actions
 * (subscribe, cancel, mark presence) are offered. Visibility depends only on a positive training
 * id.
 */
using Newtonsoft.Json;
using System;

namespace PelneRix.RemoteComponents.OnBoarding.Training
{
    public class Training
    {
        #region registered training
        [JsonProperty("i")]
        public int idClassTraining { get; set; }
        public int idTraining { get; set; }
        [JsonProperty("n")]
        public string trainingName { get; set; }
        public string trainingDescription { get; set; }
        public bool isDesired { get; set; }
        public bool isVisible
        {
            get { return idTraining > 0; }
        }
        public bool isSubscribed { get; set; }
        public DateTime startDateTraining { get; set; }
        public string startDateTrainingFormated { get; set; }
        public DateTime endDateTraining { get; set; }
        public string endDateTrainingFormated { get; set; }
        public string dssLocal { get; set; }
        public string duration { get; set; }
        public int status { get; set; }
        public string justification { get; set; }
        public bool isIdeal { get; set; }
        public int idStatus { get; set; }
        public string descStatus { get; set; }
        public string getColor
        {
            get
            {
               // Visible rows get one of two colors depending on subscription. A row without a
               // positive training id gets the third color whether or not it is subscribed.
               if (isVisible && !isSubscribed)
                    return "#668F20"; //verde
                if (isVisible && isSubscribed)
                    return "#44C9A0"; //azul
                else
                    return "#B73B3B"; //vermelho
            }
        }
        public string customStatus { get; set; }

        public bool isEnableForMarkPresence
        {
            get
            {
                // Requires an actual class (a positive idClassTraining), not just a training.
                // isEnableForCancel omits that test because cancelParticipation falls back to the
                // training id. Example: idTraining 5, idClassTraining 0, subscribed, idStatus 0
                // allows cancel but not presence.
                return idClassTraining > 0 && isSubscribed && idStatus == 0;
            }
        }
        public bool isEnableForCancel
        {
            get
            {
                return isSubscribed && idStatus == 0;
            }
        }
        public bool isEnableForSignUp
        {
            get
            {
                return idTraining > 0 && !isSubscribed ;
            }
        }
        #endregion
    }
}
