/*
 * A contract for an entity holding Tableau marks and filters as raw bytes, plus parameters.
 */
using System.Collections.Generic;

namespace Selvivik.Entities.Interfaces
{
    public interface ITableauEntity
    {
        byte[] MarksData { get; set; }

        List<TableauParameter> ParametersCollection { get; set; }

        byte[] FiltersData { get; set; }
    }
}
