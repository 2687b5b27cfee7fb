namespace NeverAlone.Profiling.InsightsAPI { }
