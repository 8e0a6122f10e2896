/*
 * Holds four strings about a page (an identifier, page filter text, a visual list and visual
 * filter text), each kept in a private field. Each getter returns its field unchanged, and no
 * setter validates, defaults or converts, so every property stays null until it is assigned.
 */
using Selvivik.Common;
using Selvivik.Common.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Windows.Media.Media3D;

namespace Selvivik.Data
{
    public class Page_Details
    {
        /// <summary>
        /// The constructor sets nothing, so callers must assign each property themselves.
        /// </summary>
        public Page_Details()
        {
        }

        private string _Page_Id;
        public string Page_Id
        {
            get { return _Page_Id; }
            set { _Page_Id = value; }
        }

        private string _Page_Filter_Text;
        public string Page_Filter_Text
        {
            get { return _Page_Filter_Text; }
            set { _Page_Filter_Text = value; }
        }

        private string _Page_Visual_List;
        public string Page_Visual_List
        {
            get { return _Page_Visual_List; }
            set { _Page_Visual_List = value; }
        }

        private string _Visual_Filter_Text;
        public string Visual_Filter_Text
        {
            get { return _Visual_Filter_Text; }
            set { _Visual_Filter_Text = value; }
        }
    }
}
