/*
 * Builds one job object per DataOption value, each given a new Guid from Guid.NewGuid. Several
 * options share a job class, so callers that need the distinction rely on fields set here.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using System;

namespace Selvivik.CommonControls.Model
{
    public class DataJobFactory
    {
        public static JobBase CreateJob(DataOption jobType)
        {
            // Stays null when jobType matches no case, since the switch has no default, so callers
            // get null back rather than an exception.
            JobBase job = null;

            switch (jobType)
            {
                case DataOption.PDF_SOURCE:
                    job = new PDFJob(Guid.NewGuid());
                    break;
                case DataOption.COLUMN_METADATA:
                    job = new DataColumnJob(Guid.NewGuid());
                    break;
                case DataOption.TABLE_METADATA:
                case DataOption.Metadata:
                    // TABLE_METADATA and Metadata both build a MetaDataJob, so the requested
                    // option is copied into Type to tell them apart.
                    job = new MetaDataJob(Guid.NewGuid()) {Type = jobType};
                    break;
                case DataOption.Snapshot:
                    job = new SnapshotJob(Guid.NewGuid());
                    break;
                case DataOption.Parameters:
                    job = new ParametersJob(Guid.NewGuid());
                    break;
                case DataOption.Filters:
                    job = new FiltersJob(Guid.NewGuid());
                    break;
                case DataOption.Marks:
                    job = new MarksJob(Guid.NewGuid());
                    break;
                // A worksheet's job is a data job: the GET task's run reads its worksheets' jobs as DataJob.
                case DataOption.Worksheet:
                case DataOption.Worksheets:
                case DataOption.Data:
                    job = new DataJob(Guid.NewGuid());
                    break;
            }

            return job;
        }
    }
}
