/// <summary>
/// Base for loggers that ProblemLoggerController starts, updates and finishes; overrides of OnStart
/// and OnFinish must call base to keep InProgress in step.
/// </summary>
public abstract class ProblemLogger
{
    public bool InProgress { get; private set; }

    public abstract bool ShouldBeStarted { get; }
    public abstract bool ShouldBeFinished { get; }

    public abstract string Name { get; }

    public virtual void OnStart()
    {
        InProgress = true;
    }
    public virtual void Update()
    {
        
    }
    public virtual string OnFinish()
    {
        InProgress = false;
        return string.Empty;
    }
}
