/*
 * A Quartz job whose Execute does nothing and completes immediately.
 */
using Quartz;

namespace com.selvivik.rest
{
    public class SimpleWSJob : IJob
    {

        public async System.Threading.Tasks.Task Execute(IJobExecutionContext context)
        {
        }
    }

}
