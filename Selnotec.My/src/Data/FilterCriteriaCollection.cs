using System.Collections;
using System.Collections.Generic;

namespace Selnotec.My.Data
{
    /// <summary>
    /// The criteria of a query filter, in the order they were added, reachable by name or position.
    /// </summary>
    public class FilterCriteriaCollection : IEnumerable
    {
        private readonly List<FilterCriteria> criterias = new List<FilterCriteria>();

        #region Properties
        /// <summary>
        /// The first criterion with this name, or null when there is none.
        /// </summary>
        public FilterCriteria this[string name]
        {
            get { return this.criterias.Find(criteria => criteria.Name == name); }
        }

        public FilterCriteria this[int index]
        {
            get { return this.criterias[index]; }
        }

        public int Count
        {
            get { return this.criterias.Count; }
        }
        #endregion

        #region Methods
        public void Add(FilterCriteria filterCriteria)
        {
            this.criterias.Add(filterCriteria);
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        /// <summary>
        /// Removes every criterion with this name.
        /// </summary>
        public void Remove(string name)
        {
            this.criterias.RemoveAll(criteria => criteria.Name == name);
        }

        public void Clear()
        {
            this.criterias.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return this.criterias.GetEnumerator();
        }
        #endregion
    }
}
