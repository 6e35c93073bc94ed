/*
 * Holds one list definition: descriptive metadata, column headers keyed by id, row data and
 * optional data-binding settings. AddNewHeader refuses a header whose title is already used.
 * IsListDataBound decides from DataBindConnectionMode alone and stores its answer in a private
 * field, so the mode should be set before its first call.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;

using System.Data.Common;
using System.Data.SqlClient;



namespace Selnotec.Workflow.Processes.Design
{
    public class WfgList
    {
        public int IdList {get; set;}
        public string Name {get; set;}
        public int ParticipantId{get; set;}
        public string ParticipantName {get; set;}
        public string DateUpdate {get; set;}
        public int LastUpdateUserId {get; set;}
        public string LastUpdateUserName { get; set; }
        public int NbItems {get; set;}
        /// <summary>
        /// Maps a column id to its title and type; it must be assigned before AddNewHeader runs,
        /// since that method reads and adds to it.
        /// </summary>
        public Dictionary<string, HeaderInfo> Header;
        public List<Dictionary<string, Dictionary<string, string>>> Data;
        public string DataBindConnectionMode { get; set; }
        public string DataBindConnectionName {get; set;}
        public string DataBindConnectionString {get; set;}
        public string DataBindProviderName {get; set;}
        public string DataBindSelectCommand {get; set;}
        public string ErrorMessage {get; set;}
        /// <summary>
        /// Null until IsListDataBound first runs; afterwards it holds that answer, and later
        /// changes to DataBindConnectionMode are not seen.
        /// </summary>
        private bool? isListDataBound;

        public WfgList()
        {

        }
        public class HeaderInfo
        {
            public string Title { get; set; }
            public string Type { get; set; }

            public  HeaderInfo(string title, string type)
            {
                Title = title;
                Type = type;
            }
        }

        public void AddNewHeader(string id, string title, string type)
        {
            HeaderInfo xxx = new HeaderInfo(title, type);
            // Titles are compared case-sensitively, so "Name" and "name" may coexist; a repeated
            // title throws before anything is added.
            foreach (HeaderInfo h in Header.Values)
                if (h.Title == title)
                    throw new ListsManager.BusinessRuleException(ListsManager.BusinessRules.NoTwoColumnsWithSameNameAllowed);

            // Dictionary.Add throws ArgumentException when the id is already present.
            Header.Add(id, xxx);
        }


        // functions to define if a list is data-bound or not... 
      
        public bool IsListDataBound()
        {
            // test cache 
            if (isListDataBound != null)
                return (isListDataBound.Value);

            // if not in cache
            if (DataBindConnectionMode != null)
            {
                // Case is ignored, so "Select" or "STRING" mark the list bound, while any other
                // value, such as "table", gives false.
                if (DataBindConnectionMode.ToLower () != "select" && DataBindConnectionMode.ToLower () != "string")
                    isListDataBound = false;            // definition is not valid
                else
                    isListDataBound = true;             // definition is valid
            }
            else
                isListDataBound = false;
        
            // return result
            return ((bool)isListDataBound);
        }
    }
}
