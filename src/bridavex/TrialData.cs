namespace bridavex
{
    /// <summary>
    /// Trial file details read by CheckTrial. TrialState starts as Failed.
    /// </summary>
    public class TrialData
    {
        public TrialState TrialState { get; set; } = TrialState.Failed;

        public int TrialNumber { get; set; }

        public string TermUnit { get; set; } = string.Empty;

        public string TermDate { get; set; } = string.Empty;
    }
}
