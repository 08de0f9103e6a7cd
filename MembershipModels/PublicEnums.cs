/*
 * Ratings of enjoyment against language focus, and the direction a rating trends.
 */
namespace MembershipModels
{
    public enum EnjoymentRatingRange { None, PureEnjoyment, EnjoymentWithMinorLanguageFocus, TooMuchLanguageFocusInTheMix, InsufficientEnjoyment, PureLanguageFocus }
    public enum RatingTrend { TrendingUp, TrendingFlat, TrendingDown }
}
