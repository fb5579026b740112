namespace ISVLookup
{
    using System;
    using System.Web;
    using System.Web.UI;

    /// <summary>
    /// LookupSingle returns the necessary html grid markup
    /// in addition to supporting all the javascript functions of the grid.
    /// </summary>
    public class LookupSingle : Page
    {
        private Grid _grid;

        /// <summary>
        /// Every Get method below uses _grid, so they must only be called after Load has run, for
        /// example during rendering.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            _grid = new Grid(base.Server, base.Request);
        }   

        /// <summary>
        /// This method is used in asp.net to load messages from web.config
        /// that will be accessible from the client side script.
        /// </summary>
        public static string GetClientMessages()
        {
            return Grid.GetClientMessages();
        }

        /// <summary>
        /// Render the grid params as html.
        /// </summary>
        public string GetGridParams()
        {
            return _grid.GetGridParams();
        }

        /// <summary>
        /// Render the grid props as html.
        /// </summary>
        public string GetGridProps()
        {
            return _grid.GetGridProps();
        }

        /// <summary>
        /// Create the grid's body table.
        /// </summary>
        public string GetGridBodyTable()
        {
            return _grid.GetGridBodyTable();
        }

        /// <summary>
        /// Create the grid's column group colgroup element.
        /// </summary>
        public string GetGridColGroup()
        {
            return _grid.GetGridColGroup();
        }

        public string GetDataRowsColGroup()
        {
            return _grid.GetDataRowsColGroup();
        }

        public string GetGridHeader()
        {
            return _grid.GetGridHeader();
        }

        /// <summary>
        /// This method is used in asp.net to render the grid rows.
        /// </summary>
        public string GetDataRows()
        {
            return _grid.GetDataRows();
        }

        public string GetFooter()
        {
            return _grid.GetFooter();
        }

        public string GetPropertyAndNewButton()
        {
            return _grid.GetPropertyAndNewButton();
        }

        public string GetSearchButton()
        {
            return _grid.GetSearchButton();
        }

        public string GetGridStatusBar()
        {
            return _grid.GetGridStatusBar();
        }

        public string GetGridDataBody()
        {
            return _grid.GetGridDataBody();
        }

        public string GetGridBar()
        {
            return _grid.GetGridBar();
        }

        /// <summary>
        /// Gets the displayed message from the web.config file.
        /// </summary>
        public string GridMessage(string id)
        {
            return _grid.GridMessage(id);
        }

        /// <summary>
        /// Gets the displayed message from the web.config file.
        /// </summary>
        public static string Message(string id)
        {
            return Grid.Message(id);
        }

       	/// <summary>
       	/// Exposes the grid's entity type code for use in page markup.
       	/// </summary>
       	public int EntityTypeCode
		{
			get { return _grid.EntityTypeCode; }
		}

        /// <summary>
        /// Gets the create button script that uses Quick Create.
        /// </summary>
        public string GetCreateScript()
        {
            return _grid.GetCreateScript();
        }

        /// <summary>
        /// The Load handler is attached before base.OnInit so Page_Load is registered before the
        /// page lifecycle reaches Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();

            // Call the Page base class OnInit method.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            base.Load += new EventHandler(this.Page_Load);
        }
    }
}
