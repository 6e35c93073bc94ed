/*
 * Holds one list: its id and name, participant fields, update details, item count, an error
 * message and the provider, connection and select-command settings used when the list is bound to
 * a data source. Rows are kept in data, and columns in header, keyed by column id, each with a
 * title and a type. addNewHeader keeps column titles unique. isListDatabinded decides from the
 * connection mode whether the list is bound, computing the answer once and caching it.
 */
using System;
using System.Collections.Generic;

namespace Selnotec.Workflow.Processes.Design
{
    public class wfglist
    {
        /// <summary>
        /// data and header are public fields the class never creates. They stay null until a caller
        /// assigns them, and addNewHeader needs header to be set.
        /// </summary>
        public List<Dictionary<string, Dictionary<string, string>>> data;
        public Dictionary<string, headerInfo> header;
        private string _dataBindProviderName;
        private string _dataBindConnectionString;
        private string _dataBindConnectionName;
        /// <summary>
        /// Nullable so that having no value means not yet worked out; isListDatabinded fills it on
        /// its first call.
        /// </summary>
        private bool? _isListDatabinded;
        private string _errorMessage;
        private string _dataBindSelectCommand;
        private string _dataBindConnectionMode;
        private int _participantID;
        private string _participantName;
        private int _id_list;
        private string _name;
        private string _lastUpdateUserName;
        private int _nb_items;
        private string _dateUpdate;
        private int _lastUpdateUserID;

        public int id_list
        {
            get { return _id_list; }
            set { _id_list = value; }
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int participantID
        {
            get { return _participantID; }
            set { _participantID = value; }
        }

        public string participantName
        {
            get { return _participantName; }
            set { _participantName = value; }
        }

        public string dateUpdate
        {
            get { return _dateUpdate; }
            set { _dateUpdate = value; }
        }

        public int lastUpdateUserID
        {
            get { return _lastUpdateUserID; }
            set { _lastUpdateUserID = value; }
        }

        public string lastUpdateUserName
        {
            get { return _lastUpdateUserName; }
            set { _lastUpdateUserName = value; }
        }

        public int nb_items
        {
            get { return _nb_items; }
            set { _nb_items = value; }
        }

        public string dataBindConnectionMode
        {
            get { return _dataBindConnectionMode; }
            set { _dataBindConnectionMode = value; }
        }

        public string dataBindConnectionName
        {
            get { return _dataBindConnectionName; }
            set { _dataBindConnectionName = value; }
        }

        public string dataBindConnectionString
        {
            get { return _dataBindConnectionString; }
            set { _dataBindConnectionString = value; }
        }

        public string dataBindProviderName
        {
            get { return _dataBindProviderName; }
            set { _dataBindProviderName = value; }
        }

        public string dataBindSelectCommand
        {
            get { return _dataBindSelectCommand; }
            set { _dataBindSelectCommand = value; }
        }

        public string errorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// Titles are compared with ==, so the check is case-sensitive and "Name" and "name" may
        /// both exist. A repeated title throws BusinessRuleException with
        /// NoTwoColumnsWithSameNameAllowed before anything is added. A repeated id passes this
        /// check and is rejected by Dictionary.Add with ArgumentException.
        /// </summary>
        public void addNewHeader(string id, string title, string type)
        {
            headerInfo newHeader = new headerInfo(title, type);
            foreach (headerInfo currentHeader in header.Values)
            {
                if (currentHeader.title == title) throw new BusinessRuleException(BusinessRules.NoTwoColumnsWithSameNameAllowed);
            }
            header.Add(id, newHeader);
        }

        /// <summary>
        /// The answer is worked out only on the first call, so setting dataBindConnectionMode
        /// afterwards does not change it. "ReadWrite" or "READ" give true because the mode is
        /// lower-cased before comparing, while null, "write" or any other text give false.
        /// </summary>
        public bool isListDatabinded()
        {
            if (!_isListDatabinded.HasValue)
            {
                if (this.dataBindConnectionMode == null)
                {
                    _isListDatabinded = false;
                }
                else
                {
                    if (!(dataBindConnectionMode.ToLower() == "readwrite" || dataBindConnectionMode.ToLower() == "read"))
                    {
                        _isListDatabinded = false;
                    }
                    else
                    {
                        _isListDatabinded = true;
                    }
                }
            }

            return _isListDatabinded.Value;
        }

        /// <summary>
        /// Column description stored as the value type of header, holding a title and a type that
        /// stay settable after construction.
        /// </summary>
        public class headerInfo
        {
            private string _title;
            private string _type;

            public headerInfo(string title, string type)
            {
                this._title = title;
                this._type = type;
            }

            public string title
            {
                get { return _title; }
                set { _title = value; }
            }

            public string type
            {
                get { return _type; }
                set { _type = value; }
            }
        }
    }
}
