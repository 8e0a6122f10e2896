/*
 * Declares how comparison queries are built from a data compare model and its source and target
 * column mappings, with a separate method for duplicate queries.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    public interface ICompareQueryGenerator
    {
		/// <summary>
		/// Unlike GenerateDuplicateQueries, this takes a duplicateExist flag from the caller.
		/// </summary>
		Queries GenerateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection,
			MappingColumnCollection targetMappingCollection,bool duplicateExist);
		Queries GenerateDuplicateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection,
			MappingColumnCollection targetMappingCollection);
    }
}
