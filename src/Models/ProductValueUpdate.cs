namespace WebApplication1.Models
{
    /// <summary>
    /// One result row of a pathology test as the entry page posts it back (the grid rows of
    /// ProductModel): the visit, the booked test, the feature and its value. For a widal-type test
    /// (widalreprot 1) the five dilution readings come in FeatureName, MinValue, MaxValue, Unit and
    /// Duration; otherwise ActualValue holds the result and Duration its status.
    /// </summary>
    public class ProductValueUpdate
    {
        public string Recptid { get; set; }
        public string Rectestopdsid { get; set; }
        public int TestId { get; set; }
        public string FeatureId { get; set; }
        public string ActualValue { get; set; }
        public string Duration { get; set; }
        public string FeatureName { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public string Unit { get; set; }
        public string Descriptioncomment { get; set; }
        public int widalreprot { get; set; }
    }
}
