using Quartz;

namespace com.selvivik.rest
{
    /// <summary>
    /// Quartz can schedule this job, but running it has no effect.
    /// </summary>
    public class SimpleWSJob : IJob
    {

        public void Execute(IJobExecutionContext context)
        {
        }
    }

}
