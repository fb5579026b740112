namespace ISVLookup
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Text;
    using System.Web;

    /// <summary>
    /// Query-string parameters for the grid, keyed case-insensitively through this class acting as
    /// the comparer, plus typed page and paging state.
    /// </summary>
    public class GridParams : IComparer
    {
        ListDictionary _queryParameters;

        public GridParams()
        {
            _queryParameters = new ListDictionary(this);
        }

        public GridParams(NameValueCollection queryString)
        {
            _queryParameters = new ListDictionary(this);
            if (queryString != null)
            {
                foreach (string key in queryString.Keys)
                {
                    // An item without a name, such as "?a=1&b", has no key to store.
                    if (key == null) continue;
                    // Add throws if the query string repeats a key in a different case, because
                    // the dictionary treats those keys as the same.
                    _queryParameters.Add(key, queryString[key]);
                    switch (key.ToLower())
                    {
                        case "pagenum":
                            // This also writes the clamped value back into the dictionary, under
                            // the original key text.
                            SetPageNumber(queryString[key]);
                            break;

                        case "recsperpage":
                            SetRecordsPerPage(queryString[key]);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a named parameter and its value to the lookup
        /// request query string.
        /// </summary>
        /// <param name="key">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public void AddNamedParameter(string key, string value)
        {
            if (_queryParameters.Contains(key))
            {
                _queryParameters[key] = value;
            }
            else
            {
                _queryParameters.Add(key, value);
            }
        }

        /// <summary>
        /// Gets the named parameter value.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <returns>Parameter value.</returns>
        public string GetNamedParameter(string name)
        {
            object value = _queryParameters[name];
            if (value != null)
                return (string)value;

            return string.Empty;
        }

        /// <summary>
        /// Gets or sets the standard lookup "class" named parameter.
        /// </summary>
        public string StandardLookupClass
        {
            get
			{
				object value = _queryParameters["class"];
				if (value != null)
				{
					return value.ToString();
				}

				return string.Empty;
			}
            set
			{
				_queryParameters["class"] = value;
			}
        }

        /// <summary>
        /// Gets or sets the custom lookup "customLookupClass" named parameter.
        /// </summary>
        public string CustomLookupClass
        {
            get
			{
				object value = _queryParameters["customLookupClass"];
				if (value != null)
				{
					return value.ToString();
				}

				return string.Empty;
			}
            set
			{
				_queryParameters["customLookupClass"] = value;
			}
        }

        /// <summary>
        /// Gets or sets the "autorefresh" named parameter.
        /// </summary>
        public bool AutoRefresh
        {
            get 
			{
				return ((string)_queryParameters["autorefresh"] == "1");
			}
            set 
			{
				_queryParameters["autorefresh"] = value ? "1" : "0";
			}
        }

        /// <summary>
        /// Gets or sets the lookup mode.
        /// </summary>
        public LookupMode LookupMode
        {
            get 
            {
                // Only "2" means Lookup; a missing or any other value reads as Assistant.
                return ((string)_queryParameters["Mode"] == "2") ? LookupMode.Lookup : LookupMode.Assistant;
            }
            set 
            {
                _queryParameters["Mode"] = (value == LookupMode.Assistant) ? "0" : "2";
            }
        }

        string	_entityName;

        /// <summary>
        /// Gets or sets the name of the entity for the grid source rows.
        /// </summary>
        public string EntityName { get { return _entityName; } set { _entityName = value; } }

        int _entityTypeCode;

        /// <summary>
        /// Gets or sets the entity type code for the grid source rows.
        /// </summary>
        public int EntityTypeCode {get {return _entityTypeCode;} set {_entityTypeCode = value;} }

        int _recordsPerPage = 50;

        /// <summary>
        /// Gets or sets the maximum number of records to retrive from the data source
        /// in each page.
        /// </summary>
        public int RecordsPerPage
        {
			get { return _recordsPerPage; }
			// Values below 1 reset to the default of 50 instead of being rejected.
			set {_recordsPerPage = value < 1 ? 50 : value; }
        }

        /// <summary>
        /// Sets the maximum number of records to retrieve from the data source
        /// in each page.
        /// </summary>
        public void SetRecordsPerPage(string value)
        {
			// Text that cannot be parsed leaves the current value unchanged.
			try {RecordsPerPage = Int32.Parse(value);} catch {}
        }

        private int _pageNumber = 1;

        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        public int PageNumber
        {
            get {return _pageNumber;}
            set 
			{
				// Values below 1 are raised to 1, and the clamped value is mirrored into the
				// parameters as "pageNum".
				_pageNumber = value < 1 ? 1 : value;
				_queryParameters["pageNum"] = _pageNumber.ToString() ;
			}
        }

        /// <summary>
        /// Sets the current page number in the query string
        /// form so that it can be passed as an integer.
        /// </summary>
        public void SetPageNumber(string value)
        {
			try {PageNumber = Int32.Parse(value);} catch {}
        }

        private string _pagingCookie = string.Empty;

        /// <summary>
        /// Gets or sets the paging cookie used when retrieving paging data from the server.
        /// </summary>
        public string PagingCookie
        {
            get { return _pagingCookie; }
            set { _pagingCookie = value; }
        }

        private bool _hasMoreRecords;

        /// <summary>
        /// Gets or sets a value that indicates if there are more records to retrieve
        /// from the data source.
        /// </summary>
        public bool HasMoreRecords
        {
            get { return _hasMoreRecords; }
            set { _hasMoreRecords = value; }
        }

        /// <summary>
        /// Gets the html for grid params; used on the aspx client pages.
        /// </summary>
        public string GetGridParamsHtml()
        {
            StringBuilder result = new StringBuilder();
            
            result.Append(@"<div style=""display: none;"" id=""divGridParams"">");

            foreach(string key in _queryParameters.Keys)
            {
				// pageNum is skipped here and written once after the loop from PageNumber, so the
				// clamped value is always emitted even if a key in a different case was stored.
				if (Compare(key, "pageNum") != 0)
				{
					// Keys and values are attribute-encoded because they can come straight from
					// the request query string.
					result.AppendFormat(@"<div id=""{0}"" value=""{1}""></div>", HttpUtility.HtmlAttributeEncode(key), HttpUtility.HtmlAttributeEncode(Convert.ToString(_queryParameters[key])));
				}
			}

			result.AppendFormat(@"<div id=""pageNum"" value=""{0}""></div>", PageNumber);
			result.Append("</div>");
            
            return result.ToString();
        }

        public int Compare(object x, object y)
        {
            return string.Compare((string)x, (string)y, true);
        }
    }
}
