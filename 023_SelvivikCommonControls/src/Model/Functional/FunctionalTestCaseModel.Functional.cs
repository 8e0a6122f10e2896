using Selvivik.ArchitectedInterfaces;

namespace Selvivik.CommonControls.Model.Functional
{
    public partial class FunctionalTestCaseModel
    {
        /// <summary>
        /// The case's result: null while it has none yet.
        /// </summary>
        public bool? IsSuccess { get; set; }

        /// <summary>
        /// The case's position on its page; new cases are ordered by it.
        /// </summary>
        public int FunctionalPagePosition { get; set; }

        /// <summary>
        /// True for a chart selector case; a selector is not put first in the list.
        /// </summary>
        public bool IsChartSelector { get; set; }

        /// <summary>
        /// The case's row; added cases are ordered by it.
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// True for a case that stands for its parent only.
        /// </summary>
        public bool OnlyParent { get; set; }

        /// <summary>
        /// The kind of data the case works on.
        /// </summary>
        public DataOption Type { get; set; }
    }
}
