/*
 * A Quartz job that writes its job name to the console, blocks its worker thread for six seconds,
 * then writes the name again.
 */
using Quartz;
using Quartz.Impl;
using System;

namespace Selvivik.Lib
{
    public class MyJob : IJob
    {
        public async System.Threading.Tasks.Task Execute(IJobExecutionContext context)
        {
           
                
           Console.WriteLine("Before: " + ((JobDetailImpl)context.JobDetail).Name);

            System.Threading.Thread.Sleep(6000);

            Console.WriteLine("After:" + ((JobDetailImpl)context.JobDetail).Name);
           
        }
    }
}
