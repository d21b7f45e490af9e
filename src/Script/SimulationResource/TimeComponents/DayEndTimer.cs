/// <summary>
/// Declares two parameterless void delegates, one for timer start and one for timer end.
/// </summary>
public delegate void TimerStart();
public delegate void TimerEnd();
