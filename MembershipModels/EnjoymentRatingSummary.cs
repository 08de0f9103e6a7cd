/*
 * Derives enjoyment feedback from a list of block entries. Ratings below 0.11 count as no rating.
 * FindEnjoymentRating walks from the end of the list backwards and counts only real ratings. The
 * other methods build on it: GetRange sorts a rating into a band, RequestUserEnjoymentRatingNow
 * flags ratings in the three upper bands, and GetRatingTrend fits a least-squares slope over
 * recent ratings. The list is kept by reference, so later changes to it are seen by every call
 * except LastEnjoymentRating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MembershipModels;

namespace MembershipModels
{
    public class EnjoymentRatingSummary
    {
        #region Fields

        private List<BlockEntry> _entries;

        private const int _defaultFeedbackRequestInterval = 7;

        #endregion Fields

        #region Constructor

        public EnjoymentRatingSummary(List<BlockEntry> entries)
        {
            _entries = entries;
            // Computed once here as the newest real rating, so later changes to the list do not
            // update it.
            LastEnjoymentRating = FindEnjoymentRating(0);
            FeedbackRequestInterval = _defaultFeedbackRequestInterval;
        }

        #endregion

        #region Properties

        public double LastEnjoymentRating { get; private set; }

        public int FeedbackRequestInterval { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Each point has x equal to how many ratings ago it was, so 0 is the newest; a positive
        /// slope means older ratings are larger than newer ones.
        /// </summary>
        public RatingTrend GetRatingTrend(int ratingsCount)
        {
            var enjoymentRatings = new List<PointFloat>();
            for (var i = 0; i < ratingsCount; i++)
            {
                var rating = FindEnjoymentRating(i);
                // FindEnjoymentRating returns 0 when fewer ratings exist, so this check keeps out
                // positions that have no rating.
                if (rating >= MinimumSignificantEnjoymentRating)
                {
                    var point = new PointFloat(i, (float)rating);
                    enjoymentRatings.Add(point);
                }
            }
            // At least three points are needed. For example, (0,.5), (1,.4) and (2,.3) give a
            // slope of -0.2/2 = -0.1, which is TrendingDown.
            if (enjoymentRatings.Count > 2)
            {
                var slope = SlopeOfPoints(enjoymentRatings);
                if (slope > 0) return RatingTrend.TrendingUp;
                if (slope < 0) return RatingTrend.TrendingDown;
            }
            return RatingTrend.TrendingFlat;
        }

        /// <summary>
        /// Ordinary least-squares slope, the sum of (x-x̄)(y-ȳ) divided by the sum of (x-x̄)²;
        /// GetRatingTrend always passes distinct x values.
        /// </summary>
        public static float SlopeOfPoints(List<PointFloat> points)
        {
            float xBar = points.Average(p => p.X);
            float yBar = points.Average(p => p.Y);

            float numerator = points.Sum(p => (p.X - xBar) * (p.Y - yBar));
            float denominator = (float)(points.Sum(p => Math.Pow(p.X - xBar, 2.0)));

            return numerator / denominator;
        }

        /// <summary>
        /// Walks from newest to oldest and looks only at activities up to Nonfiction in enum order,
        /// or VideoHighlight. It returns false as soon as one of them is rated. It returns true
        /// after FeedbackRequestInterval unrated ones, or after two when the list has fewer entries
        /// than that interval. For example, a list of 5 entries whose two newest qualifying entries
        /// are unrated gives true.
        /// </summary>
        public bool UserHasntBeenAskedForRatingInAWhile()
        {
            var activityCount = 0;
            var maxStep = FeedbackRequestInterval;
            var index = _entries.Count;
            while (index-- > 0)
            {
                var activity = _entries[index].Activity;
                if (activity <= ImmersionActivity.Nonfiction || activity == ImmersionActivity.VideoHighlight)
                {
                    activityCount++;
                    if (_entries[index].EnjoymentRating >= MinimumSignificantEnjoymentRating) return false;
                    if (_entries.Count < maxStep && activityCount == 2) return true;
                    if (activityCount >= maxStep) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the chosen rating falls in the three upper bands. For the newest rating, it is
        /// suppressed when the three ratings before it are also in those bands: .7, .5, .9, .6
        /// gives false. Missing older ratings read as 0, which leaves the result unchanged.
        /// </summary>
        public bool RequestUserEnjoymentRatingNow(int numberRatingsAgo = 0)
        {
            var result = RequestEnjoymentRating(numberRatingsAgo);
            if (result && numberRatingsAgo == 0)
            {
                var last2 = RequestEnjoymentRating(numberRatingsAgo + 1);
                var last3 = RequestEnjoymentRating(numberRatingsAgo + 2);
                var last4 = RequestEnjoymentRating(numberRatingsAgo + 3);
                if (last2 && last3 && last4) result = false;
            }
            return result;
        }

        public const double MinimumSignificantEnjoymentRating = .11;

        /// <summary>
        /// Only ratings of 0.11 or more are counted. With ratings 0.5, 0, 0.2 from oldest to
        /// newest, 0 ago gives 0.2, 1 ago gives 0.5 and 2 ago gives 0.0.
        /// </summary>
        private double FindEnjoymentRating(int numberRatingsAgo)
        {
            var step = 0;
            var index = _entries.Count;
            while (index-- > 0)
            {
                if (_entries[index].EnjoymentRating >= MinimumSignificantEnjoymentRating)
                {
                    if (step == numberRatingsAgo) return _entries[index].EnjoymentRating;
                    step++;
                }
            }
            return 0.0;
        }

        private bool RequestEnjoymentRating(int numberRatingsAgo)
        {
            var rating = FindEnjoymentRating(numberRatingsAgo);
            if (rating < MinimumSignificantEnjoymentRating) return false;
            var range = GetRange(rating);
            if (range == EnjoymentRatingRange.TooMuchLanguageFocusInTheMix
                || range == EnjoymentRatingRange.InsufficientEnjoyment
                || range == EnjoymentRatingRange.PureLanguageFocus)
                return true;
            return false;
        }

        /// <summary>
        /// Bands run .11–.17, up to .34, up to .64, up to .81, then above. For example, .64 is
        /// TooMuchLanguageFocusInTheMix and .65 is InsufficientEnjoyment.
        /// </summary>
        public static EnjoymentRatingRange GetRange(double rating)
        {
            if (rating < MinimumSignificantEnjoymentRating) return EnjoymentRatingRange.None;
            if (rating <= 0.17) return EnjoymentRatingRange.PureEnjoyment;
            if (rating <= 0.34) return EnjoymentRatingRange.EnjoymentWithMinorLanguageFocus;
            if (rating <= 0.64) return EnjoymentRatingRange.TooMuchLanguageFocusInTheMix;
            if (rating <= 0.81) return EnjoymentRatingRange.InsufficientEnjoyment;
            return EnjoymentRatingRange.PureLanguageFocus;
        }

        #endregion
    }

    /// <summary>
    /// The ": this()" call initializes the struct so that its auto-properties can be assigned in
    /// the constructor.
    /// </summary>
    public struct PointFloat
    {
        public PointFloat(float x, float y)
            :this()
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }
}
