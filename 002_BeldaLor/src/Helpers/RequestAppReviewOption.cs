/*
 * Lists three answers to a review request; roReview is the default value 0.
 */
namespace BeldaLor.Helpers
{
    public enum RequestAppReviewOption
    {
        roReview,
        roAskLater,
        roDontAsk
    }
}
