using System.Collections.Generic;
using Selvivik.CommonControls.Model;

namespace Selvivik.Entities
{
    public partial class TestPlan
    {
        /// <summary>The plan this plan was made from in the plan tree (its parent); null for a root plan.</summary>
        public TestPlan BenchmarkTestPlan
        {
            get { return Parent; }
        }

        /// <summary>The plan's id (Id).</summary>
        public int ID
        {
            get { return Id; }
        }

        /// <summary>The id of the plan's parent in the plan tree; 0 for a root plan.</summary>
        public int ParentID
        {
            get { return Parent == null ? 0 : Parent.Id; }
        }

        private List<Connection> _connections;

        /// <summary>The database connections the plan's test cases read through.</summary>
        public List<Connection> Connections
        {
            get { return _connections ?? (_connections = new List<Connection>()); }
        }
    }
}
